// Stands in for MvvmCross view models, MvxApplication and its app start, the view model loader and view type finder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels;

public interface IMvxViewModel
{
    void ViewCreated();
    void ViewAppearing();
    void ViewAppeared();
    void ViewDisappearing();
    void ViewDisappeared();
    void ViewDestroy(bool viewFinishing = true);
    void Prepare();
    Task Initialize();
}

public interface IMvxViewModel<TParameter> : IMvxViewModel
{
    void Prepare(TParameter parameter);
}

public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The event is raised on the calling thread, unlike MvvmCross, which by default marshals it to
    /// the UI thread.
    /// </summary>
    public void RaisePropertyChanged([CallerMemberName] string whichProperty = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));

    protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(storage, value))
            return false;
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }
}

public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
{
    public virtual void ViewCreated() { }
    public virtual void ViewAppearing() { }
    public virtual void ViewAppeared() { }
    public virtual void ViewDisappearing() { }
    public virtual void ViewDisappeared() { }
    public virtual void ViewDestroy(bool viewFinishing = true) { }
    public virtual void Prepare() { }
    public virtual Task Initialize() => Task.CompletedTask;
}

public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
{
    public abstract void Prepare(TParameter parameter);
}

public class MvxNullViewModel : MvxViewModel { }

public class MvxApplication
{
    public virtual void Initialize() { }

    protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        => Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>(this, Mvx.IoCProvider.Resolve<IMvxNavigationService>()));
}

public interface IMvxAppStart
{
    void Start();
}

public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
{
    readonly IMvxNavigationService _navigationService;

    /// <summary>
    /// The application argument is ignored and Start only navigates, unlike MvvmCross's
    /// MvxAppStart, which first runs the application's startup.
    /// </summary>
    public MvxAppStart(MvxApplication application, IMvxNavigationService navigationService) => _navigationService = navigationService;

    public void Start() => _navigationService.Navigate<TViewModel>();
}

public interface IMvxViewModelLoader
{
    IMvxViewModel LoadViewModel(Type viewModelType, Action<IMvxViewModel> prepare);
}

public class MvxViewModelLoader : IMvxViewModelLoader
{
    public IMvxViewModel LoadViewModel(Type viewModelType, Action<IMvxViewModel> prepare)
    {
        var vm = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
        vm.Prepare();
        prepare?.Invoke(vm);
        // The task is dropped, while MvvmCross keeps it on the view model's InitializeTask, so
        // here a fault in Initialize goes unobserved.
        vm.Initialize();
        return vm;
    }
}

public class MvxViewModelViewTypeFinder
{
    readonly IEnumerable<Assembly> _assemblies;
    readonly Type[] _viewBases;

    public MvxViewModelViewTypeFinder(IEnumerable<Assembly> assemblies, Type[] viewBases)
    {
        _assemblies = assemblies;
        _viewBases = viewBases;
    }

    public Type FindTypeOrNull(Type viewModelType) => _assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => !t.IsAbstract && ViewModelOf(t) == viewModelType);

    Type ViewModelOf(Type t)
    {
        for (; t != null; t = t.BaseType)
            if (t.IsGenericType && _viewBases.Contains(t.GetGenericTypeDefinition()))
                return t.GetGenericArguments()[0];
        return null;
    }
}
