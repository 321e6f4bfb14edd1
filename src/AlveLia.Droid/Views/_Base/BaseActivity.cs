/*
 * Base for activities that keep the screen on, inflate the layout a subclass names, and use that
 * layout's mainToolbar as the support action bar.
 */
using Android.Util;
using Android.Views;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using AlveLia.Droid.Views.Main;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
namespace AlveLia.Droid.Views
{
    public abstract class BaseActivity<TViewModel> : MvxActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected abstract int ActivityLayoutId { get; }
        protected Toolbar Toolbar { get; private set; }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            // The layout must be set before the toolbar lookup, or FindViewById would search an
            // empty window.
            SetContentView(ActivityLayoutId);

            Toolbar = FindViewById<Toolbar>(Resource.Id.mainToolbar);
            SetSupportActionBar(Toolbar);
        }
    }
}
