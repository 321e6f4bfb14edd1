// Stands in for MvvmCross commands (MvxCommand, MvxAsyncCommand and their generic forms).
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands;

public interface IMvxCommand : ICommand
{
    void Execute();
    bool CanExecute();
    void RaiseCanExecuteChanged();
}

public interface IMvxCommand<T> : IMvxCommand
{
    void Execute(T parameter);
}

public class MvxCommand<T> : IMvxCommand<T>
{
    readonly Action<T> _execute;
    readonly Func<T, bool> _canExecute;

    public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

    public void Execute(T parameter)
    {
        if (CanExecute(parameter))
            _execute(parameter);
    }

    public bool CanExecute() => CanExecute(default(T));
    public void Execute() => Execute(default(T));
    bool ICommand.CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);
    void ICommand.Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);
    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public class MvxCommand : MvxCommand<object>
{
    public MvxCommand(Action execute, Func<bool> canExecute = null)
        : base(_ => execute(), canExecute == null ? null : _ => canExecute()) { }
}

public class MvxAsyncCommand : MvxCommand
{
    /// <summary>
    /// Unlike MvvmCross's MvxAsyncCommand, this does not track a running task, so CanExecute stays
    /// true while it runs and overlapping executions are not blocked.
    /// </summary>
    public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        : base(async () => await execute(), canExecute) { }
}

public class MvxAsyncCommand<T> : MvxCommand<T>
{
    public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        : base(async p => await execute(p), canExecute) { }
}
