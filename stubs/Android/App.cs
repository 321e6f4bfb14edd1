// Stands in for Android.App: activities with their lifecycle, Application, dialogs, pending intents, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidHost;
using AndroidX.AppCompat.Widget;

namespace Android.App;

public enum Result { Canceled = 0, Ok = -1 }

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public bool MainLauncher, NoHistory, Exported;
    public string Theme;
    public LaunchMode LaunchMode;
    public ConfigChanges ConfigurationChanges;
    public ScreenOrientation ScreenOrientation;
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
    public bool Debuggable, ResizeableActivity, LargeHeap;
    public string Label, Icon, RoundIcon;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { } }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class MetaDataAttribute : Attribute { public MetaDataAttribute(string name) { } public string Resource; }

public class Application : Context
{
    public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
    public static Context Context { get; internal set; }
    internal readonly List<IActivityLifecycleCallbacks> Callbacks = new();
    public virtual void OnCreate() { }
    public virtual void OnConfigurationChanged(Configuration newConfig) { }
    public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

    public interface IActivityLifecycleCallbacks : IJavaObject
    {
        void OnActivityCreated(Activity activity, Bundle savedInstanceState);
        void OnActivityStarted(Activity activity);
        void OnActivityResumed(Activity activity);
        void OnActivityPaused(Activity activity);
        void OnActivityStopped(Activity activity);
        void OnActivitySaveInstanceState(Activity activity, Bundle outState);
        void OnActivityDestroyed(Activity activity);
    }
}

public class Service : Context { }

public class Activity : Context
{
    public Activity() { Window = new Window(this); }
    string title;
    LayoutInflater inflater;
    internal Toolbar Bar;
    internal IMenu Options;
    internal int State; // 0 none, 1 created, 2 started, 3 resumed

    public Intent Intent { get; set; }
    public Window Window { get; }
    public LayoutInflater LayoutInflater => inflater ??= new LayoutInflater(this);
    public MenuInflater MenuInflater { get; } = new();
    public bool IsFinishing { get; private set; }
    public View CurrentFocus => Device.Current.Focus is View f && f.RootView == Window.DecorView ? f : null;

    public string Title
    {
        get => title ?? Device.Current.Label;
        set { title = value; if (Bar != null) Bar.Title = value; }
    }

    public void SetTitle(int titleId) => Title = GetString(titleId);
    public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
    public void SetContentView(View view) { var d = (ViewGroup)Window.DecorView; d.RemoveAllViews(); d.AddView(view); }
    public View FindViewById(int id) => Window.DecorView.FindViewById(id);
    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    public void Finish() { IsFinishing = true; Device.Current.Finish(this); }

    void Cb(Action<Application.IActivityLifecycleCallbacks> a)
    {
        foreach (var c in (Application.Context as Application)?.Callbacks.ToList() ?? new()) a(c);
    }

    // the base OnXxx call the lifecycle callbacks, as on Android
    protected virtual void OnCreate(Bundle savedInstanceState) => Cb(c => c.OnActivityCreated(this, savedInstanceState));
    protected virtual void OnStart() => Cb(c => c.OnActivityStarted(this));
    protected virtual void OnResume() => Cb(c => c.OnActivityResumed(this));
    protected virtual void OnPause() => Cb(c => c.OnActivityPaused(this));
    protected virtual void OnStop() => Cb(c => c.OnActivityStopped(this));
    protected virtual void OnDestroy() => Cb(c => c.OnActivityDestroyed(this));
    public virtual void OnBackPressed() => Finish();
    /// <summary>
    /// The base passes the event to no view and returns false, while Android's hands it to the
    /// window's view tree and returns whether a view consumed it.
    /// </summary>
    public virtual bool DispatchTouchEvent(MotionEvent ev) => false;
    public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
    public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    public virtual void OnConfigurationChanged(Configuration newConfig) { }

    internal virtual void Drive() { }

    // steps the state, fragments along
    internal void MoveTo(int target)
    {
        while (State < target)
        {
            var s = ++State;
            if (s == 1) OnCreate(null); else if (s == 2) OnStart(); else OnResume();
            Drive();
            if (s == 3 && Options == null && Bar != null) OnCreateOptionsMenu(Options = new MenuList());
        }
        while (State > target)
        {
            var s = --State;
            Drive();
            if (s == 2) OnPause(); else if (s == 1) OnStop(); else OnDestroy();
        }
    }
}

public class Dialog : Java.Lang.Object
{
    public Dialog(Context context) { Context = context; }
    Win win;
    internal View Content;
    internal bool Cancelable = true;
    public Context Context { get; }
    public bool IsShowing => win != null;
    public event EventHandler ShowEvent, DismissEvent;
    public void SetCancelable(bool flag) => Cancelable = flag;
    public View FindViewById(int id) => Content.FindViewById(id);

    public void Show()
    {
        if (win != null) return;
        int h = Math.Min(Content.Measure(), Device.H - 40);
        win = Device.Current.Show(Content, new Rect(340, (Device.H - h) / 2, 940, (Device.H + h) / 2), this);
        Device.Current.Post(() => ShowEvent?.Invoke(this, EventArgs.Empty));
    }

    public void Dismiss()
    {
        if (win == null) return;
        Device.Current.Close(win);
        win = null;
        Device.Current.Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
    }
}

[Flags] public enum PendingIntentFlags { UpdateCurrent = 0x8000000, OneShot = 0x40000000 }

public class PendingIntent : Java.Lang.Object
{
    internal Intent Intent;
    /// <summary>
    /// requestCode and flags are ignored and each call makes a new object. Android instead hands
    /// back the same PendingIntent for a matching intent and request code, and applies
    /// UpdateCurrent or OneShot.
    /// </summary>
    public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new() { Intent = intent };
    public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new() { Intent = intent };
}

public enum NotificationImportance { Default = 3 }

public class NotificationChannel : Java.Lang.Object
{
    /// <summary>
    /// The name and importance are dropped and EnableVibration does nothing, while Android keeps
    /// them as the channel's settings.
    /// </summary>
    public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
    public string Id { get; }
    public void EnableVibration(bool vibration) { }
}

public class Notification : Java.Lang.Object
{
    internal string Channel, Title, Text;
    public override string ToString() => Title + ": " + Text;
}

public class NotificationManager : Java.Lang.Object
{
    static Device Device => Device.Current;
    public NotificationChannel GetNotificationChannel(string channelId) => Device.Channels.GetValueOrDefault(channelId);
    public void CreateNotificationChannel(NotificationChannel channel) => Device.Channels[channel.Id] = channel;
    // no channel, no notification (API 26+)
    public void Notify(string tag, int id, Notification notification)
    {
        if (!Device.Channels.ContainsKey(notification.Channel)) return;
        Device.Notes[tag + "/" + id] = notification.ToString();
        Device.Notifications.Add(notification.ToString());
    }
    public void Cancel(string tag, int id) => Device.Notes.Remove(tag + "/" + id);
}
