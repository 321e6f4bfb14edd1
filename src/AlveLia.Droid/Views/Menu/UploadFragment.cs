/*
 * Upload screen fragment, shown in the main container and added to the back stack. After its view
 * is created it sets the title and stores that title in
 * MainContainerActivity.BackupRestoreDisplayTitle, where WaitdataFragment reads it. It then
 * applies the white back action bar style.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Menu;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Droid.Views.Main;
using static Android.Views.ViewGroup;
using Android.Text;
using MvvmCross.Binding.Bindings;
using Java.IO;

namespace AlveLia.Droid.Views.Menu
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class UploadFragment : BaseFragment<UploadViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_upload;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.SetTitle(Resource.String.TaStr0029);
            ((MainContainerActivity)Activity).BackupRestoreDisplayTitle = Activity.Title;
            SetActionBarStyle(true, false, ActionBarStyleType.WhiteBack);
        }
    }
}
