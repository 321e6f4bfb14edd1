/*
 * Agreeing to the licence navigates to the main container screen.
 */
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Main
{
    /// <summary>
    /// 使用許諾: 同意でメイン画面へ
    /// </summary>
    public class EulaViewModel : BaseViewModel
    {
        public IMvxCommand AgreeCommand => new MvxCommand(() => Nav.Navigate<MainContainerViewModel>());
    }
}
