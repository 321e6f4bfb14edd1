/*
 * Loading screen that shows a title from the view model and keeps it current. While its view
 * exists, it listens on the messenger for UpdateTitleMessage, has the view model recompute the
 * title for the new printer mode, and copies the result to both the activity and the stored
 * print-mode title that later print screens read.
 */
using Android.App;
using Android.OS;
using Android.Views;
using FFImageLoading.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Messenger;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Core.Models;
using AlveLia.Core.Messages;
using MvvmCross;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// Please wait loading screen
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class WaitFragment : BaseFragment<WaitViewModel>
    {
        /// <summary>
        /// Kept so the subscription can be disposed in OnDestroyView, and null whenever no view
        /// exists.
        /// </summary>
        MvxSubscriptionToken? subscriptionUpdateTitle;

        protected override int FragmentLayoutId => Resource.Layout.activity_wait;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Activity.Title = ViewModel.DisplayTitle;
            ((MainContainerActivity)Activity).PrintModeDisplayTitle = ViewModel.DisplayTitle;

            // Actionbarスタイルをセットする
            SetActionBarStyle(false, false, ActionBarStyleType.BlueBack);

            // メッセージを受信する
            subscriptionUpdateTitle = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<UpdateTitleMessage>(m =>
            {
                LogModel.WriteLog("画面タイトル更新メッセージ受信");
                // The handler runs on the main thread, so setting Activity.Title here is allowed.
                // The view model must recompute DisplayTitle before it is copied to the activity
                // and the stored title.
                ViewModel.UpdateDisplayTitle(m.PrinterMode);
                Activity.Title = ViewModel.DisplayTitle;
                ((MainContainerActivity)Activity).PrintModeDisplayTitle = ViewModel.DisplayTitle;
            });
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // 購読解除
            subscriptionUpdateTitle?.Dispose();
            subscriptionUpdateTitle = null;
        }
    }
}
