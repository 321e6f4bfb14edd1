// Stands in for MvvmCross's MvxFragment (view model, BindingInflate, lifecycle).
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.Fragments;

public abstract class MvxFragment<TViewModel> : Fragment, IMvxView where TViewModel : class, IMvxViewModel
{
    public MvxTaskBasedBindingContext BindingContext { get; } = new();

    public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    public TViewModel ViewModel { get => (TViewModel)DataContext; set => DataContext = value; }

    public View BindingInflate(int layoutId, ViewGroup root, bool attachToRoot = true)
        => BindingContext.BindingInflate(Activity.LayoutInflater, layoutId, root, attachToRoot);

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel.ViewCreated();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Both appearing calls run here in OnResume and both disappearing calls in OnPause,
        // whereas MvvmCross's fragment splits them across OnStart/OnResume and OnPause/OnStop.
        ViewModel.ViewAppearing();
        ViewModel.ViewAppeared();
    }

    public override void OnPause()
    {
        ViewModel.ViewDisappearing();
        base.OnPause();
        ViewModel.ViewDisappeared();
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();
        BindingContext.Dispose();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        ViewModel.ViewDestroy();
    }
}
