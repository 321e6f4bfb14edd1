/*
 * Waiting screen shown while connecting to the device. It reuses the print-mode title stored on
 * MainContainerActivity by ScanFragment or WaitFragment, with the blue action bar style and both
 * style flags off.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// Try to connect to the multifunction device
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class WaitbindFragment : BaseFragment<WaitBindViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_waitbind;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The cast requires MainContainerActivity as the host, and the title is whatever the
            // last print screen stored.
            Activity.Title = ((MainContainerActivity)Activity).PrintModeDisplayTitle;

            // Actionbarスタイルをセットする
            SetActionBarStyle(false, false, ActionBarStyleType.BlueBack);
        }
    }
}
