/*
 * Download screen shown in the main container. It sets its title from a string resource and copies
 * that same title onto MainContainerActivity, where DataCompleteFragment later reads it back as
 * its own title.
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
    /// <summary>
    /// ダウンロード画面Activity
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class DownloadFragment : BaseFragment<DownloadViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_download;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The title must be set before the next line runs, because the copy stored for the
            // completion screen reads Activity.Title.
            Activity.SetTitle(Resource.String.TaStr0154);
            ((MainContainerActivity)Activity).BackupRestoreDisplayTitle = Activity.Title;

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, false, ActionBarStyleType.WhiteBack);
        }
    }
}
