/*
 * Hosts the toolbar, drawer and home area and reacts to app-wide messages. A home message or the
 * closing of the connect error dialog returns to MainViewModel. A USB disconnect informs
 * GalsavoApi and shows the connect error. When the view reappears after a background error was
 * flagged, it clears the notification and reopens the error screen if the printer still reports an
 * error.
 */
using Acr.UserDialogs;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Core.ViewModels.Menu;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Main
{
    /// <summary>
    /// メイン画面の入れ物(ツールバー、ドロワー、ホーム、接続エラー)
    /// </summary>
    public class MainContainerViewModel : BaseViewModel
    {
        public MainContainerViewModel()
        {
            On<HomeMessage>(m => GoHome());
            On<UsbMessage>(m =>
            {
                if (!m.IsConnected)
                {
                    GalsavoApi.Disconnected();
                    ShowConnectError();
                }
            });
            On<ConnectErrorDialogCloseMessage>(m => GoHome());
        }

        /// <summary>
        /// メイン画面とメニューを表示
        /// </summary>
        public IMvxCommand ShowMenuCommand => new MvxCommand(() =>
        {
            Nav.Navigate<MainViewModel>();
            Nav.Navigate<MenuViewModel>();
        });

        /// <summary>
        /// ホームへ(isAlertBox = 確認する)
        /// </summary>
        public IMvxCommand<bool> HomeCommand => new MvxAsyncCommand<bool>(async isAlertBox =>
        {
            // A false argument skips the dialog and goes home at once; true goes home only if the
            // user confirms.
            if (!isAlertBox || await UserDialogs.Instance.ConfirmAsync(Resources.HomeConfirm, Resources.TaStr0050, Resources.Ok, Resources.Cancel))
            {
                GoHome();
            }
        });

        /// <summary>
        /// バックグラウンド中のエラーを前面に戻ったときに表示
        /// </summary>
        public override void ViewAppeared()
        {
            if (!HelpViewModel.IsNeedNavigateByParam)
            {
                return;
            }
            // The flag is cleared first, so later appearances do nothing until a new background
            // error sets it again.
            HelpViewModel.IsNeedNavigateByParam = false;
            CancelNotify();
            if (AskState(out var s) != StatusCode.PrinterError || s.Error == null)
            {
                return;
            }
            Get<IErrorManagementService>().ShowErrorDisplay(s.Error);
        }

        void GoHome() => Nav.Navigate<MainViewModel>();
    }
}
