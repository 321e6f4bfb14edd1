using Android.OS;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Menu;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Droid.Views.Main;
using static AlveLia.Droid.Views.Helpers.Converter.ActionBarTitleConverter;

namespace AlveLia.Droid.Views.Menu
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.ContentFrame1, AddToBackStack = true)]
    public class WaitdataFragment : BaseFragment<WaitDataViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_waitdata;

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = ((MainContainerActivity)Activity).BackupRestoreDisplayTitle;
            SetActionBarStyle(false, false, ActionBarStyleType.WhiteBack);
        }
    }
}
