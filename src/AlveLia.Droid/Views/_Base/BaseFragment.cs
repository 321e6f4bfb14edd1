/*
 * Shared base for fragments hosted by MainContainerActivity. It inflates the subclass layout with
 * MvvmCross bindings and offers helpers that reach back into that activity. SetActionBarStyle
 * drives the host's drawer and home buttons and restyles the shared mainToolbar, clearing any
 * earlier icon tint first. Other helpers tune cached image views, convert pixels to dp, and log
 * the fragment back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FFImageLoading.Cache;
using FFImageLoading.Cross;
using FFImageLoading.Work;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using AlveLia.Core.Models;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views
{
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected abstract int FragmentLayoutId { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // BindingInflate wires the layout to the view model's bindings. attachToRoot is false
            // because the fragment manager adds the returned view to the container itself.
            var view = this.BindingInflate(FragmentLayoutId, container, false);
            return view;
        }
        /// <summary>
        /// Uses the activity on top of the stack rather than this fragment's own host; the cast
        /// throws InvalidCastException when that activity is not a MainContainerActivity.
        /// </summary>
        public FragmentManager GetFragmentManager()
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            return ((MainContainerActivity)currentActivity.Activity).SupportFragmentManager;
        }
        /// <summary>
        /// Copies the given loading and caching options onto the image view. The defaults load with
        /// high priority, no delay, all cache levels and no fade.
        /// </summary>
        public void InitSvgImageView(MvxCachedImageView view, int loadingDelay = 0
            , LoadingPriority loadingPriority = LoadingPriority.High, CacheType cacheType = CacheType.All
            , bool fadeAnimationEnabled = false, bool fadeAnimationForCachedImages = false)
        {
            view.LoadingDelay = loadingDelay;
            view.LoadingPriority = loadingPriority;
            view.CacheType = cacheType;
            view.FadeAnimationEnabled = fadeAnimationEnabled;
            view.FadeAnimationForCachedImages = fadeAnimationForCachedImages;
        }

        /// <summary>
        /// Selects the toolbar colors and navigation icon in SetActionBarStyle. Home, and any value
        /// without its own case, falls to the default branch, which restores the drawer indicator.
        /// </summary>
        public enum ActionBarStyleType
        {
            Home = 0,
            BlueBack = 1,
            WhiteBack = 2,
            CloseIcon = 3
        }
        public void SetActionBarStyle(bool isVisibleNaviIcon, bool isVisibleHomeIcon, ActionBarStyleType type)
        {
            ((MainContainerActivity)Activity).SetVisibleToolDrawerMenu(isVisibleNaviIcon);
            ((MainContainerActivity)Activity).SetVisibleToolBarHomeButton(isVisibleHomeIcon);

            // Only the toolbar styling is guarded. An exception here is logged and may leave the
            // toolbar partly styled, while failures in the two calls above still propagate.
            try
            {
                var toolbar = Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mainToolbar);
                
                toolbar.NavigationIcon?.ClearColorFilter();

                switch (type)
                {
                    case ActionBarStyleType.BlueBack:
                        toolbar.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.app_primary)));
                        toolbar.SetTitleTextColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.color_FFFFFF)));
                        if (isVisibleNaviIcon)
                        {
                            toolbar.SetNavigationIcon(Resource.Drawable.ic_back_right_24dp);
                        }
                        break;
                    case ActionBarStyleType.WhiteBack:
                        toolbar.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.color_FFFFFF)));
                        toolbar.SetTitleTextColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.color_333740)));
                        if (isVisibleNaviIcon)
                        {
                            toolbar.SetNavigationIcon(Resource.Drawable.ic_back_right_24dp);
                            // On the white bar, the back icon is tinted dark with SrcAtop so it
                            // stays visible. ClearColorFilter above removes this tint on the next
                            // call.
                            var colorFilter = new PorterDuffColorFilter(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.color_333740)), PorterDuff.Mode.SrcAtop);
                            toolbar.NavigationIcon.SetColorFilter(colorFilter);
                            colorFilter.Dispose();
                        }
                        break;
                    case ActionBarStyleType.CloseIcon:
                        toolbar.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.app_primary)));
                        toolbar.SetTitleTextColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.color_FFFFFF)));
                        // Unlike the back styles, the close icon is set whether or not
                        // isVisibleNaviIcon is true.
                        toolbar.SetNavigationIcon(Resource.Drawable.ic_close_24dp);
                        break;
                    default:
                        ((MainContainerActivity)Activity).DrawerToggle.DrawerIndicatorEnabled = true;
                        ((MainContainerActivity)Activity).DrawerToggle.SyncState();
                        toolbar.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.app_primary)));
                        toolbar.SetTitleTextColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.color_FFFFFF)));
                        break;
                }
            }
            catch (Exception ex)
            {
                LogModel.WriteLog("Error " + ex.ToString());
            }
        }
        /// <summary>
        /// Converts as pixel * 160 / dpi, truncated toward zero. For example, 480 px at 320 dpi
        /// gives 240, and 100 px at 480 dpi gives 33.33, returned as 33.
        /// </summary>
        public int PixelToDp(double pixel)
        {
            var dp = pixel * 160 / (int)Resources.DisplayMetrics.DensityDpi;
            return (int)dp;
        }

        public void DumpFragmentStack()
        {
            var fm = GetFragmentManager();
            int backStackEntryCount = fm.BackStackEntryCount;
            LogModel.WriteLog($"Fragment Stack");
            // Entries are logged from index 0, the oldest on the back stack, up to the most
            // recent.
            for (int i = 0; i < backStackEntryCount; i++)
            {
                var fragName = fm.GetBackStackEntryAt(i).Name;
                LogModel.WriteLog($"  id={i} IBackStackEntry.Name={fragName}");
            }
        }

    }
}
