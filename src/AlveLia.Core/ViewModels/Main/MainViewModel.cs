/*
 * Home screen that enables the printing modes only while the USB link is up. Every read of the
 * connection properties queries IUsbService, so Refresh only raises change notifications. It runs
 * on each USB message and each time the view is about to appear. The mode commands go through
 * IfConnected, which checks the link when tapped and shows a not-connected dialog instead of
 * acting if the link is down.
 */
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Core.ViewModels.Help;
using AlveLia.Core.ViewModels.Print;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Main
{
    /// <summary>
    /// メイン画面: 接続、印刷モード、FAQ、使い方、PDFを開く
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        public MainViewModel()
        {
            On<UsbMessage>(m => Refresh());
        }

        /// <summary>
        /// 接続エラーの種類(未接続はTcpDisconnect)
        /// </summary>
        public ConnectErrorType ConnectErrorType => Get<IUsbService>().IsConnected() ? ConnectErrorType.None : ConnectErrorType.TcpDisconnect;

        /// <summary>
        /// True exactly when IUsbService reported a connection, because the ConnectErrorType getter
        /// returns only None or TcpDisconnect.
        /// </summary>
        public bool IsConnected => ConnectErrorType == ConnectErrorType.None;

        public IMvxCommand ConnectCommand => new MvxCommand(() => Nav.Navigate<WaitBindViewModel>());
        public IMvxCommand ScanPrintCommand => IfConnected(() => StartMode(RequestValue.PrinterMode.ScanPrint));
        public IMvxCommand TwoColorCommand => IfConnected(() => Nav.Navigate<TwoColorMenuViewModel>());
        public IMvxCommand DuplexCommand => IfConnected(() => Nav.Navigate<DuplexmenuViewModel>());
        public IMvxCommand DigitizeCommand => IfConnected(() => StartMode(RequestValue.PrinterMode.Digitize));
        public IMvxCommand FaqCommand => new MvxCommand(() => Nav.Navigate<HtmlHelpViewModel>());

        /// <summary>
        /// 使い方マニュアル(端末の言語)
        /// </summary>
        public IMvxCommand HowToUseCommand => new MvxCommand(() => Get<IFileService>().OpenDocumentHowToUse(Get<ILocalizeService>().GetCurrentLocale()));

        /// <summary>
        /// PDFを選んで開く(結果はMainFragment.OnActivityResult)
        /// </summary>
        public IMvxCommand OpenPdfCommand => new MvxCommand(() =>
        {
            // Permission is requested before the picker opens; neither call returns a result here.
            Get<IPermissionService>().RequestStoragePermission();
            Get<IFileService>().ShowFileSelectDialog();
        });

        public override void ViewAppearing() => Refresh();

        void Refresh()
        {
            RaisePropertyChanged(nameof(ConnectErrorType));
            RaisePropertyChanged(nameof(IsConnected));
        }

        // 未接続なら挿入確認ダイアログ
        static IMvxCommand IfConnected(System.Action action) => new MvxCommand(() =>
        {
            // The link is checked when the command runs, not when it is built, so a link lost
            // after the screen appeared still leads to the dialog.
            if (Get<IUsbService>().IsConnected())
            {
                action();
            }
            else
            {
                Get<IDialogService>().ShowButtonDialog(Resources.NotConnectedTitle, Resources.NotConnectedMessage, null, Resources.Ok, DialogModel.DialogType.ErrorNotConnected);
            }
        });
    }
}
