// Stands in for MvvmCross's Android application, MvxActivity, MvxSplashScreenActivity and the view presenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views;

public interface IMvxView
{
    object DataContext { get; set; }
}

public abstract class MvxAndroidApplication : Application, IMvxAndroidCurrentTopActivity
{
    bool _setUp;

    protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer) => Instance = this;

    public static MvxAndroidApplication Instance { get; private set; }

    // live activity views, the one resumed last, view models waiting for their activity
    internal List<Activity> Activities { get; } = new();
    public Activity Activity { get; internal set; }
    internal Dictionary<Type, IMvxViewModel> Pending { get; } = new();

    protected abstract void RunSetup();

    internal bool EnsureSetup()
    {
        if (_setUp)
            return false;
        _setUp = true;
        RunSetup();
        return true;
    }

    internal void Destroyed(Activity activity)
    {
        Activities.Remove(activity);
        if (Activity == activity)
            Activity = Activities.LastOrDefault();
    }
}

public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
    where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
    where TApplication : MvxApplication
{
    protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer) { }

    protected override void RunSetup() => new TMvxAndroidSetup().Initialize();
}

public abstract class MvxActivity<TViewModel> : AppCompatActivity, IMvxView where TViewModel : class, IMvxViewModel
{
    public MvxTaskBasedBindingContext BindingContext { get; } = new();

    public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    public TViewModel ViewModel { get => (TViewModel)DataContext; set => DataContext = value; }

    protected override void OnCreate(Bundle bundle)
    {
        var app = MvxAndroidApplication.Instance;
        ViewModel ??= (TViewModel)(app.Pending.Remove(GetType(), out var vm) ? vm : Mvx.IoCProvider.IoCConstruct(typeof(TViewModel)));
        app.Activities.Add(this);
        base.OnCreate(bundle);
        ViewModel.ViewCreated();
    }

    public override void SetContentView(int layoutResID) => SetContentView(BindingContext.BindingInflate(LayoutInflater, layoutResID, null, false));

    protected override void OnResume()
    {
        base.OnResume();
        MvxAndroidApplication.Instance.Activity = this;
        ViewModel.ViewAppearing();
        ViewModel.ViewAppeared();
    }

    protected override void OnPause()
    {
        ViewModel.ViewDisappearing();
        base.OnPause();
        ViewModel.ViewDisappeared();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MvxAndroidApplication.Instance.Destroyed(this);
        BindingContext.Dispose();
        ViewModel.ViewDestroy(IsFinishing);
    }
}

public abstract class MvxSplashScreenActivity : MvxActivity<MvxNullViewModel>
{
    readonly int _resourceId;

    protected MvxSplashScreenActivity(int resourceId) => _resourceId = resourceId;

    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
        SetContentView(_resourceId);
        new Handler(Looper.MainLooper).Post(() =>
        {
            if (MvxAndroidApplication.Instance.EnsureSetup())
                Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
            Finish();
        });
    }
}

public class MvxAndroidViewPresenter : IMvxViewPresenter
{
    readonly MvxViewModelViewTypeFinder _finder;

    public MvxAndroidViewPresenter(MvxViewModelViewTypeFinder finder) => _finder = finder;

    public void Show(IMvxViewModel viewModel)
    {
        var app = MvxAndroidApplication.Instance;
        var type = _finder.FindTypeOrNull(viewModel.GetType()) ?? throw new InvalidOperationException("Mvx: no view for " + viewModel);
        var attribute = type.GetCustomAttribute<MvxFragmentPresentationAttribute>();
        // Only MvxFragmentPresentationAttribute is checked here, and every other view type is
        // started as an activity. The MvvmCross presenter also acts on its other presentation
        // attributes, which this stub ignores.
        if (attribute == null)
        {
            // The view model waits in Pending under the activity type until OnCreate takes it out.
            // A second Show of the same type before that activity is created replaces the first.
            // MvvmCross instead carries a view model request in the intent's extras.
            app.Pending[type] = viewModel;
            var context = app.Activity ?? Application.Context;
            context.StartActivity(new Intent(context, type));
            return;
        }
        var host = (FragmentActivity)app.Activities.LastOrDefault(a => ((IMvxView)a).DataContext?.GetType() == attribute.ActivityHostViewModelType)
            ?? throw new InvalidOperationException("Mvx: no host for " + type);
        var fragment = (Fragment)Activator.CreateInstance(type);
        ((IMvxView)fragment).DataContext = viewModel;
        if (attribute.PopBackStackImmediateFlag >= 0)
            host.SupportFragmentManager.PopBackStackImmediate(type.FullName, (int)attribute.PopBackStackImmediateFlag);
        var transaction = host.SupportFragmentManager.BeginTransaction().Replace(attribute.FragmentContentId, fragment, type.FullName);
        if (attribute.AddToBackStack)
            transaction.AddToBackStack(type.FullName);
        transaction.Commit();
    }

    public void Close(IMvxViewModel viewModel)
    {
        var app = MvxAndroidApplication.Instance;
        var activity = app.Activities.FirstOrDefault(a => ((IMvxView)a).DataContext == viewModel);
        if (activity != null)
            activity.Finish();
        else
            ((FragmentActivity)app.Activity).SupportFragmentManager.PopBackStackImmediate(_finder.FindTypeOrNull(viewModel.GetType()).FullName, 1);
    }
}
