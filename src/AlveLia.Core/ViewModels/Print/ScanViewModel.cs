/*
 * Scans the current paper for the chosen mode on a thread-pool task, stores the scanned data in
 * the shared print setting, then moves to the preview screen for that mode. A volatile flag makes
 * a second command do nothing while a scan is running. The flag is cleared as soon as the scan
 * sequence returns, whether it succeeded or not, so after the failure toast the user can scan
 * again.
 */
using System.Threading.Tasks;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// スキャン画面: スキャンしてモードのプレビューへ
    /// </summary>
    public class ScanViewModel : BaseViewModel
    {
        volatile bool isScanning;

        public string DisplayTitle => ScanPrintSetting.Title(Setting.Mode);

        /// <summary>
        /// 表面のスキャン
        /// </summary>
        public bool IsFirstPaper() => Setting.Paper == 1;

        public IMvxCommand ScanCommand => new MvxCommand(() =>
        {
            if (isScanning)
            {
                return;
            }
            isScanning = true;
            Task.Run(() =>
            {
                var code = GalsavoApi.ScanSequence(Setting.Mode, Setting.Paper, out var data);
                isScanning = false;
                if (code != StatusCode.Success)
                {
                    Toast(Resources.Failed);
                    return;
                }
                Setting.SetScan(data);
                // Every mode other than the three named here goes to the duplex preview.
                switch (Setting.Mode)
                {
                    case RequestValue.PrinterMode.ScanPrint:
                        Nav.Navigate<PreviewViewModel>();
                        break;
                    case RequestValue.PrinterMode.TwoColor:
                        Nav.Navigate<TwoColorPreviewViewModel>();
                        break;
                    case RequestValue.PrinterMode.Digitize:
                        Nav.Navigate<DigitizePreviewViewModel>();
                        break;
                    default:
                        Nav.Navigate<DuplexPreviewViewModel>();
                        break;
                }
            });
        });
    }
}
