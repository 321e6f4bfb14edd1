/*
 * License display screen in the main container. On each view creation it sets a fixed title from a
 * string resource and applies the white-back action bar style, with the first style flag on and
 * the second off.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Menu;

namespace AlveLia.Droid.Views.Menu
{
    /// <summary>
    /// ライセンス表示画面になります。
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class LicenceFragment : BaseFragment<LicenceViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_licence;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Activity.SetTitle(Resource.String.TaStr0157);

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, false, ActionBarStyleType.WhiteBack);
        }
    }
}
