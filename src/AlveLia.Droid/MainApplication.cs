/*
 * Hosts the Android application object that starts the MvvmCross app with Setup and Core.App and
 * tracks activity lifecycle to tell whether the app is in the background. One LifecycleCallback is
 * created in the constructor and registered in OnCreate. From then on Android reports every
 * activity resume and pause to it, and it counts both and holds a wake lock from each pause until
 * the next resume. Two static helpers post toasts to the main thread so any thread can show a
 * message.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using AndroidX.Lifecycle;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using AlveLia.Core;
using AlveLia.Core.Models;
using Acr.UserDialogs;
using Acr.UserDialogs.Infrastructure;
using static Android.Provider.Settings;

namespace AlveLia.Droid
{
    /// <summary>
    /// LargeHeap asks Android for a bigger managed heap, and ResizeableActivity false opts the
    /// app's activities out of multi-window resizing.
    /// </summary>
    [Application(Debuggable = false,
                     Label = "@string/app_name",
                     Icon = "@drawable/ic_galsavo_panel_d",
                     RoundIcon = "@drawable/ic_galsavo_panel_d_round",
                     ResizeableActivity = false,
                     LargeHeap = true)]

    public class MainApplication : MvxAndroidApplication<Setup, Core.App>, ILifecycleObserver,IJavaObject
    {
        public LifecycleCallback LifecycleCallback { get; }
        public string CurrentFragment { get; set; } = "";
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Created here rather than in OnCreate so the property is set for the whole life of
            // the object and is the same instance that OnCreate registers.
            LifecycleCallback = new LifecycleCallback();
        }

        public override void OnCreate()
        {
            base.OnCreate();


            // From here on every activity's resume and pause updates the shared counters and wake
            // lock.
            RegisterActivityLifecycleCallbacks(LifecycleCallback);
        }


        public override void OnConfigurationChanged(Configuration newConfig)
        {
            LogModel.WriteLog("Start");
            base.OnConfigurationChanged(newConfig);

        }

        public static void ToastLong(string str)
        {
            // A Handler bound to the main looper lets callers on background threads use this,
            // because the toast is built and shown on the UI thread.
            Handler mainHandler = new Handler(Android.App.Application.Context.MainLooper);
            mainHandler.Post(() =>
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, str, Android.Widget.ToastLength.Long).Show();
            });
        }

        public static void ToastShort(string str)
        {
            // Same main-thread posting as ToastLong, only with the short duration.
            Handler mainHandler = new Handler(Android.App.Application.Context.MainLooper);
            mainHandler.Post(() =>
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, str, Android.Widget.ToastLength.Short).Show();
            });
        }


    }

    /// <summary>
    /// Counts activity resumes and pauses across the whole app and keeps the device awake while no
    /// activity is resumed.
    /// </summary>
    public class LifecycleCallback : ActivityLifecycleCallbacks
    {
        public int ResumedCount { get; set; } = 0;
        public int PausedCount { get; set; } = 0;
        PowerManager.WakeLock WakeLockObj { get; set; }
        public override void OnActivityResumed(Activity activity)
        {
            base.OnActivityResumed(activity);
            ResumedCount++;

            //Unlock
            if (WakeLockObj is not null)
            {
                // Releases the lock taken at the last pause and clears the field, so a second
                // resume with no pause between does not release it again.
                WakeLockObj.Release();
                WakeLockObj = null;
            }
        }
        public override void OnActivityPaused(Activity activity)
        {
            base.OnActivityPaused(activity);
            PausedCount++;

            PowerManager powerManager = (PowerManager)activity.GetSystemService(Context.PowerService);
            // A full wake lock keeps the screen and CPU on while the app is not in the foreground;
            // the tag only labels the lock.
            WakeLockObj = powerManager.NewWakeLock(WakeLockFlags.Full, "UserAppLockTag");
            WakeLockObj.Acquire();
        }
        public bool IsAppBackground()
        {
            // Equal counts mean every resumed activity has since paused, e.g. A resumes (1,0), A
            // pauses (1,1) gives true, and B then resuming (2,1) gives false.
            if (ResumedCount == PausedCount) return true;
            else return false;
        }
    }

}
