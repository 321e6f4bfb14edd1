/*
 * Shows the change-master help page inside the main container, plus a full-screen accessory popup
 * driven by messenger messages. OnViewCreated inflates the popup layout once per view and
 * subscribes three main-thread handlers: two reload the page and popup SVG images, and one shows
 * or hides the popup. OnDestroy disposes the subscriptions and closes the popup, which also clears
 * the view model's static showing flag.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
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
    /// <summary>
    /// Shown in the mainContainer of MainContainerViewModel and added to the back stack; popping
    /// uses the Inclusive mode.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(MainContainerViewModel),
        Resource.Id.mainContainer,
        addToBackStack: true,
        popBackStackImmediateFlag: MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.Inclusive)]
    public class HelpDetailChangeMasterFragment : BaseFragment<HelpDetailChangeMasterViewModel>
    {
        /// <summary>
        /// Created lazily on the first show and reused for later shows, keeping the layout it was
        /// first given.
        /// </summary>
        PopupWindow AnnexPopupWindow;

        /// <summary>
        /// The tokens are kept in fields so the subscriptions stay active until they are disposed
        /// in OnDestroy.
        /// </summary>
        MvxSubscriptionToken subscriptionAnnexPopupToken;
        MvxSubscriptionToken subscriptionPlayImageReloadToken;
        MvxSubscriptionToken subscriptionAnnexPlayImageReloadToken;

        protected override int FragmentLayoutId => Resource.Layout.fragment_help_detail_change_master;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = Core.Properties.Resources.TaStr0174;
            SetActionBarStyle(true, false, ActionBarStyleType.CloseIcon);

            var playImageView = view.FindViewById<MvxCachedImageView>(Resource.Id.imagePlayImage);
            InitSvgImageView(playImageView);

            subscriptionPlayImageReloadToken =
                Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<HelpPlayImageReloadMessage>(m =>
                {
                    playImageView.Reload();
                });

            // 付属物ポップアップ
            var layout = this.BindingInflate(Resource.Layout.popup_help_change_master_annex, null);
            var annexPlayImageView = layout.FindViewById<MvxCachedImageView>(Resource.Id.imageAnnexPlayImage);
            InitSvgImageView(annexPlayImageView);

            subscriptionAnnexPlayImageReloadToken =
                Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<HelpAnnexPlayImageReloadMessage>(m =>
                {
                    annexPlayImageView.Reload();
                });

            subscriptionAnnexPopupToken =
                Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<HelpChangeMasterAnnexMessage>(m =>
            {
                ManageChangeMasterAnnex(layout, m.IsShowPopup);
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            LogModel.WriteLog("メッセージの後始末");
            // The subscriptions end first so that no message can reopen the popup after it is
            // closed below. The hide call passes a null layout, which only the show branch would
            // use.
            subscriptionAnnexPopupToken?.Dispose();
            subscriptionAnnexPopupToken = null;
            subscriptionPlayImageReloadToken?.Dispose();
            subscriptionPlayImageReloadToken = null;
            subscriptionAnnexPlayImageReloadToken?.Dispose();
            subscriptionAnnexPlayImageReloadToken = null;

            // 表示中の付属物ポップアップを閉じる
            ManageChangeMasterAnnex(null, false);
        }

        /// <summary>
        /// ポップアップの表示・非表示管理
        /// </summary>
        /// <param name="layout">ポップアップとしてinflateしたビュー</param>
        /// <param name="isShow">表示する場合true</param>
        private void ManageChangeMasterAnnex(View layout, bool isShow)
        {
            // ViewModelのフラグ更新
            HelpDetailChangeMasterViewModel.IsShowingMasterAnnex = isShow;

            //  ポップアップ表示
            if (isShow)
            {
                // A popup created by an earlier show keeps its first layout, so a different layout
                // argument is then ignored.
                if (this.AnnexPopupWindow == null)
                {
                    // Initializing a new popup window
                    this.AnnexPopupWindow = new PopupWindow()
                    {
                        ContentView = layout,
                        Width = ViewGroup.LayoutParams.MatchParent,
                        Height = ViewGroup.LayoutParams.MatchParent
                    };
                }

                // Uses the fragment's root view as the anchor; centered with zero offsets at
                // match-parent size, the popup covers the whole window.
                this.AnnexPopupWindow.ShowAtLocation(this.View, GravityFlags.Center, 0, 0);
                
            }
            else
            {
                //  非表示設定
                this.AnnexPopupWindow?.Dismiss();
            }
        }
    }
}
