/*
 * Shows a help detail page inside the main container, with an activity title, a close-icon action
 * bar and an SVG play image. The image reloads whenever a HelpPlayImageReloadMessage is published.
 * OnViewCreated creates the subscription and keeps its token in a field, and OnDestroy disposes
 * it, so the handler stays active for the fragment's lifetime.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using FFImageLoading.Cross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.ViewModels.Help;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;

namespace AlveLia.Droid.Views.Help
{
    [MvxFragmentPresentation(
        typeof(MainContainerViewModel),
        Resource.Id.mainContainer,
        addToBackStack: true,
        popBackStackImmediateFlag: MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.Inclusive)]
    public class HelpDetailChangeInkFragment : BaseFragment<HelpDetailChangeInkViewModel>
    {
        /// <summary>
        /// Keeping the token in a field keeps the messenger subscription alive; disposing it ends
        /// the subscription.
        /// </summary>
        MvxSubscriptionToken subscriptionPlayImageReloadToken;

        protected override int FragmentLayoutId => Resource.Layout.fragment_help_detail_change_ink;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = Core.Properties.Resources.TaStr0175;
            SetActionBarStyle(true, false, ActionBarStyleType.CloseIcon);

            // The lookup is scoped to this inflated view, and the reload handler below captures
            // that same image view instance.
            var playImageView = view.FindViewById<MvxCachedImageView>(Resource.Id.imagePlayImage);
            InitSvgImageView(playImageView);

            // SubscribeOnMainThread marshals each message to the UI thread, so Reload can touch
            // the view even if the message is published from a background thread.
            subscriptionPlayImageReloadToken =
                Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<HelpPlayImageReloadMessage>(m =>
                {
                    playImageView.Reload();
                });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            LogModel.WriteLog("メッセージの後始末");
            // The null-conditional covers the case where OnViewCreated never ran, and clearing the
            // field afterwards stops a second dispose.
            subscriptionPlayImageReloadToken?.Dispose();
            subscriptionPlayImageReloadToken = null;
        }
    }
}
