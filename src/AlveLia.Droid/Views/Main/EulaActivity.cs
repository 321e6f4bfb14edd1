/*
 * Hosts the EulaViewModel screen with the activity_eula layout and leaves all setup to the base
 * activity. The empty OnBackPressed override keeps the system back key from leaving this screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using AlveLia.Core.ViewModels;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Droid.Views.Print;
using static Android.Views.View;

namespace AlveLia.Droid.Views.Main
{
    public class EulaActivity : BaseActivity<EulaViewModel>
    {
        /// <summary>
        /// Layout resource that the base activity inflates for this screen.
        /// </summary>
        protected override int ActivityLayoutId => Resource.Layout.activity_eula;

        /// <summary>
        /// Activity初期化処理
        /// </summary>
        /// <param name="savedInstanceState">画面状況</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Back keyを無効
        /// </summary>
        public override void OnBackPressed()
        {
        }
    }
}
