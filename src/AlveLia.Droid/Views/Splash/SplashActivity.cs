/*
 * Launcher activity that shows the splash layout while MvvmCross starts the app. It also opens
 * when a USB accessory matching the filter resource is attached. Each lifecycle override writes
 * the same "Start" entry to the log and passes the call on to the base class.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using AlveLia.Core.Models;

namespace AlveLia.Droid.Views.Splash
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack. Listing orientation and screen size
    /// changes means rotation reaches the activity instead of recreating it.
    /// </summary>
    [Activity(NoHistory = true, MainLauncher = true, Theme = "@style/AppTheme.Splash", LaunchMode = LaunchMode.SingleTask, Exported = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.UserLandscape)]
    [IntentFilter(new[] { Android.Hardware.Usb.UsbManager.ActionUsbAccessoryAttached })]
    [MetaData(Android.Hardware.Usb.UsbManager.ActionUsbAccessoryAttached,
        Resource = "@xml/usb_accessory_filter")]
    public class SplashActivity : MvxSplashScreenActivity
    {
        public SplashActivity()
            : base(Resource.Layout.activity_splash)
        {
            LogModel.WriteLog("Start");
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnPause()
        {
            LogModel.WriteLog("Start");
            base.OnPause();
        }

        protected override void OnStop()
        {
            LogModel.WriteLog("Start");
            base.OnStop();
        }

        protected override void OnResume()
        {
            LogModel.WriteLog("Start");
            base.OnResume();
        }
        protected override void OnStart()
        {
            LogModel.WriteLog("Start");
            base.OnStart();
        }
        protected override void OnDestroy()
        {
            LogModel.WriteLog("Start");
            base.OnDestroy();
        }
    }
}
