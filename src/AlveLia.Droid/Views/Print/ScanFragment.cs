/*
 * Scan screen that takes its title from the view model. It also records that title on
 * MainContainerActivity as the print-mode title, which the duplex preview, two-colour preview and
 * bind-wait screens later read back as their own.
 */
using Android.App;
using Android.OS;
using Android.Views;
using FFImageLoading.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// Jump readthestation information screen
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class ScanFragment : BaseFragment<ScanViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_scan;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The title is stored so later print screens can show the same text without access to
            // this view model.
            Activity.Title = ViewModel.DisplayTitle;
            ((MainContainerActivity)Activity).PrintModeDisplayTitle = ViewModel.DisplayTitle;

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);
        }
    }
}
