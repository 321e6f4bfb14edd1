/*
 * Home screen fragment, shown in the main container and added to the back stack. When its view is
 * created it sets the activity title to TaStr0050, which MainContainerActivity checks to make the
 * toolbar button toggle the drawer, and applies the home action bar style. It also takes the file
 * picker's result and passes the chosen document to the file service.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.Models;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Droid.Views.Print;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Droid.Services;
using Android.Graphics;
using AlveLia.Droid.Views.Menu;
using AlveLia.Core.ViewModels.Menu;
using AlveLia.Droid.Views.Helpers;
using AndroidX.AppCompat.Widget;

namespace AlveLia.Droid.Views.Main
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true, PopBackStackImmediateFlag = default(MvxPopBackStack))]
    public class MainFragment : BaseFragment<MainViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_main;

        /// <summary>
        /// Fragment初期化処理
        /// </summary>
        /// <param name="savedInstanceState">次に表示させる前Fragment情報</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            LogModel.WriteLog("Start");
            base.OnCreate(savedInstanceState);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = Core.Properties.Resources.TaStr0050;
            SetActionBarStyle(true, false, ActionBarStyleType.Home);
        }

        public override void OnActivityResult(int reqCode, int resCode, Intent data)
        {
            // Only the low 16 bits of the request code are compared, because requests started from
            // a fragment can return with extra bits above them. The document is opened only for an
            // OK result that carries data.
            int no = reqCode & 0xFFFF;
            if (no == FileService.REQUEST_CODE_SELECT_FILE && resCode == (int)Result.Ok && data != null)
            {
                Mvx.IoCProvider.Resolve<IFileService>().OpenDocument(data.DataString);
            }
        }
    }
}
