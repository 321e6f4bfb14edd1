/*
 * Duplex printing menu shown in the main container. It is titled from the core project's resource
 * strings rather than Android string resources, and it uses the blue action bar style with both
 * style flags set.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.Properties;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class DuplexMenuFragment : BaseFragment<DuplexmenuViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_duplexmenu;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Core.Properties.Resources is a .NET resource class, so this title follows the core
            // project's localization rather than Android's resource lookup.
            Activity.Title = Core.Properties.Resources.TaStr0058;

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);
        }
    }
}
