// Stands in for MvvmCross's MvxAndroidSetup (services, target bindings, converters, then the app).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core;

public class MvxAndroidSetup<TApplication> where TApplication : MvxApplication
{
    protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

    protected virtual void InitializeFirstChance()
    {
        var ioc = Mvx.IoCProvider;
        var finder = new MvxViewModelViewTypeFinder(AndroidViewAssemblies, new[] { typeof(MvxActivity<>), typeof(MvxFragment<>) });
        ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(new MvxAndroidViewPresenter(finder), new MvxViewModelLoader()));
        ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(MvxAndroidApplication.Instance);
        ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(new MvxTargetBindingFactoryRegistry());
        ioc.RegisterSingleton<IMvxValueConverterLookup>(new MvxValueConverterRegistry());
    }

    /// <summary>
    /// MvvmCross's base method registers the stock Android target bindings; this one adds none,
    /// which leaves only overrides and the registry's MvxViewTargetBinding fallback.
    /// </summary>
    protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }

    public void Initialize()
    {
        Mvx.IoCProvider = new MvxIoCProvider();
        InitializeFirstChance();
        FillTargetFactories(Mvx.IoCProvider.Resolve<IMvxTargetBindingFactoryRegistry>());
        ((MvxValueConverterRegistry)Mvx.IoCProvider.Resolve<IMvxValueConverterLookup>()).Fill(AndroidViewAssemblies.Append(typeof(TApplication).Assembly));
        Mvx.IoCProvider.IoCConstruct<TApplication>().Initialize();
    }
}
