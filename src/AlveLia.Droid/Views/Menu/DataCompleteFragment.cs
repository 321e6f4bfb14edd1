/*
 * Completion screen shown in the main container. Its title is not a resource: it is the
 * backup/restore title kept on MainContainerActivity, which DownloadFragment records, so that
 * screen must have run earlier for the title to be meaningful.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Menu;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Menu
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class DataCompleteFragment : BaseFragment<DataCompleteViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_datacomplete;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The cast assumes the hosting activity is MainContainerActivity and throws otherwise.
            Activity.Title = ((MainContainerActivity)Activity).BackupRestoreDisplayTitle;

            // Actionbarスタイルをセットする
            SetActionBarStyle(false, false, ActionBarStyleType.WhiteBack);
        }
    }
}
