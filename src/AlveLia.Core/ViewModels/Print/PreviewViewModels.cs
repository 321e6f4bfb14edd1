/*
 * Preview screens shown between scanning and the print settings. The duplex preview shows front
 * and back. While no back page exists, next sets Setting.Paper to 2 and opens the scan screen
 * again. Once both pages exist, next goes to the print settings.
 */
using AlveLia.Core.Models;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// プレビュー: 次へで印刷設定
    /// </summary>
    public class PreviewViewModel : BaseViewModel
    {
        public PreviewData Data => Setting.Front;
        public IMvxCommand NextCommand => new MvxCommand(() => Nav.Navigate<PrintContainerViewModel>());
    }

    /// <summary>
    /// 2色プレビュー
    /// </summary>
    public class TwoColorPreviewViewModel : PreviewViewModel
    {
    }

    /// <summary>
    /// 両面プレビュー: 表のあと裏をスキャン、両面そろったら印刷設定
    /// </summary>
    public class DuplexPreviewViewModel : BaseViewModel
    {
        public PreviewData Front => Setting.Front;
        public PreviewData Back => Setting.Back;
        /// <summary>
        /// Null when no front page is set.
        /// </summary>
        public string DrumColorString1 => Front?.ColorName1;
        public string DrumColorString2 => Front?.ColorName2;

        /// <summary>
        /// 裏面をスキャンする
        /// </summary>
        public bool IsNeedBack => Back == null;

        public IMvxCommand NextCommand => new MvxCommand(() =>
        {
            if (IsNeedBack)
            {
                Setting.Paper = 2;
                Nav.Navigate<ScanViewModel>();
            }
            else
            {
                Nav.Navigate<PrintContainerViewModel>();
            }
        });
    }
}
