/*
 * Print mode sub-menus: the two-color menu starts either two-color or digitize mode, and the
 * duplex menu starts duplex mode, all through the shared StartMode.
 */
using AlveLia.Core.GalsavoProtocol;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// 2色印刷メニュー: 2色かデジタイズを選ぶ
    /// </summary>
    public class TwoColorMenuViewModel : BaseViewModel
    {
        public IMvxCommand TwoColorCommand => new MvxCommand(() => StartMode(RequestValue.PrinterMode.TwoColor));
        public IMvxCommand DigitizeCommand => new MvxCommand(() => StartMode(RequestValue.PrinterMode.Digitize));
    }

    /// <summary>
    /// 両面印刷メニュー
    /// </summary>
    public class DuplexmenuViewModel : BaseViewModel
    {
        public IMvxCommand StartCommand => new MvxCommand(() => StartMode(RequestValue.PrinterMode.Duplex));
    }
}
