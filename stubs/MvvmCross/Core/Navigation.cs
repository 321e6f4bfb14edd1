// Stands in for MvvmCross navigation: the navigation service and the presenter it hands view models to.
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation;

public interface IMvxNavigationService
{
    Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
    Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
    Task<bool> Close(IMvxViewModel viewModel);
}

public interface IMvxViewPresenter
{
    void Show(IMvxViewModel viewModel);
    void Close(IMvxViewModel viewModel);
}

public class MvxNavigationService : IMvxNavigationService
{
    readonly IMvxViewPresenter _presenter;
    readonly IMvxViewModelLoader _loader;

    public MvxNavigationService(IMvxViewPresenter presenter, IMvxViewModelLoader loader)
    {
        _presenter = presenter;
        _loader = loader;
    }

    public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        => OnMain(() => _presenter.Show(_loader.LoadViewModel(typeof(TViewModel), null)));

    public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        => OnMain(() => _presenter.Show(_loader.LoadViewModel(typeof(TViewModel), vm => ((TViewModel)vm).Prepare(param))));

    public Task<bool> Close(IMvxViewModel viewModel) => OnMain(() => _presenter.Close(viewModel));

    // on the main thread; done when the view is shown
    static Task<bool> OnMain(Action action)
    {
        var done = new TaskCompletionSource<bool>();
        MvxMainThread.Run(() =>
        {
            action();
            // The result is always true here, whereas MvvmCross's service can give false when a
            // navigation is cancelled.
            done.SetResult(true);
        });
        return done.Task;
    }
}
