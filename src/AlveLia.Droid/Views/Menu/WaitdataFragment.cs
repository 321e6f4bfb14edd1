/*
 * Waiting screen fragment, shown in the main container. It reuses the title that UploadFragment
 * stored in MainContainerActivity and applies the white back action bar style.
 */
using Android.OS;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Menu;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Menu
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class WaitdataFragment : BaseFragment<WaitDataViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_waitdata;

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = ((MainContainerActivity)Activity).BackupRestoreDisplayTitle;
            // Compared with UploadFragment, only the first SetActionBarStyle argument differs:
            // false here instead of true.
            SetActionBarStyle(false, false, ActionBarStyleType.WhiteBack);
        }
    }
}
