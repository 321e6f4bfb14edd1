/*
 * Two-colour print menu shown in the main container. It is titled from a core resource string,
 * uses the blue action bar style with both flags on, and neither reads nor writes the stored
 * print-mode title.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.Properties;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// 2色印刷メニュー画面
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class TwocolorMenuFragment : BaseFragment<TwoColorMenuViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_twocolormenu;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The title is set directly rather than from PrintModeDisplayTitle, so this menu's
            // title does not change with the scan flow.
            Activity.Title = Core.Properties.Resources.TaStr0056;

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);

        }

    }
}
