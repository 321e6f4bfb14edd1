/*
 * Sets up the MvvmCross application so the first screen shown at startup is the license agreement
 * view model.
 */
using AlveLia.Core.ViewModels.Main;
using MvvmCross.ViewModels;

namespace AlveLia.Core
{
    /// <summary>
    /// アプリケーション: 使用許諾画面から始める
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            RegisterAppStart<EulaViewModel>();
        }
    }
}
