// The device side (no Android counterpart): a fresh tablet that launches the app on these stand-ins, plays the person at it and prints its screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Navigation;
using ImageViews.Photo;
using SkiaSharp;

namespace AndroidHost;

// a window over the screen (dialog, popup, snackbar)
internal sealed class Win
{
    public View Root;
    public object Owner;
    public long Until;
    public bool Live => Until == 0 || Until > Environment.TickCount64;
}

public class Device
{
    public const int W = 1280, H = 800;
    public static Device Current { get; private set; }
    readonly string card;
    UsbManager usb;
    (UsbAccessory a, PendingIntent p)? usbPrompt;
    (object from, int code)? pending;
    string external;
    bool background;

    internal string Dir, Package, Label, VersionName, CacheDir;
    internal long VersionCode;
    internal string[] FilesDirs;
    internal Resources Res;
    internal Type Launcher;
    internal View Focus;
    internal bool Keyboard;
    internal UsbAccessory Accessory;
    internal readonly List<Activity> Stack = new();
    internal readonly List<Win> Wins = new();
    internal readonly List<(BroadcastReceiver r, IntentFilter f)> Receivers = new();
    internal readonly Dictionary<string, NotificationChannel> Channels = new();
    internal readonly Dictionary<string, string> Notes = new();
    internal readonly List<string> Locks = new();
    internal readonly List<Toast> ShownToasts = new();

    public List<string> Toasts { get; } = new();
    public List<string> Notifications { get; } = new();
    public List<string> StartedIntents { get; } = new();
    public List<string> Errors { get; } = new();
    public bool Killed { get; private set; }
    public Activity TopActivity => Stack.LastOrDefault();

    /// <summary>A fresh tablet: Shift_JIS, one main thread.</summary>
    public Device(string packageStorageCard = "1234-5678")
    {
        card = packageStorageCard;
        Current = this;
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Java.Util.Locale.Default = new Java.Util.Locale("en", "US");
        Looper.MainLooper = new Looper();
    }

    /// <summary>Creates the [Application], starts the MainLauncher activity; the package's folders start empty.</summary>
    public void Launch(Assembly app)
    {
        Dir = System.IO.Path.GetDirectoryName(app.Location);
        var m = XDocument.Load(System.IO.Path.Combine(Dir, "Properties", "AndroidManifest.xml")).Root;
        XNamespace a = LayoutInflater.A;
        Package = (string)m.Attribute("package");
        VersionName = (string)m.Attribute(a + "versionName");
        VersionCode = long.Parse((string)m.Attribute(a + "versionCode") ?? "1");
        Res = new Resources(app, Dir);
        FilesDirs = new[] { $"/storage/emulated/0/Android/data/{Package}/files", $"/storage/{card}/Android/data/{Package}/files" };
        CacheDir = $"/data/user/0/{Package}/cache";
        foreach (var d in FilesDirs.Append(CacheDir))
        {
            var root = System.IO.Path.GetDirectoryName(d);
            if (Directory.Exists(root)) Directory.Delete(root, true);
            Directory.CreateDirectory(d);
        }
        var types = app.GetTypes();
        var appType = types.First(t => t.IsDefined(typeof(ApplicationAttribute)));
        Label = Res.Str(appType.GetCustomAttribute<ApplicationAttribute>().Label);
        Launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        OnMain(() =>
        {
            var ap = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = ap;
            ap.OnCreate();
            Start(new Intent(ap, Launcher), null, -1);
        });
        Idle();
    }

    /// <summary>Waits until the main queue has been quiet 500 ms (10 s at most).</summary>
    public void Idle()
    {
        long end = Environment.TickCount64 + 10000;
        while (Environment.TickCount64 < end)
        {
            Thread.Sleep(20);
            if (Looper.MainLooper.Quiet() && ThreadPool.PendingWorkItemCount == 0) return;
        }
    }

    public void OnMain(Action a)
    {
        if (Looper.MyLooper() != null) { a(); return; }
        ExceptionDispatchInfo err = null;
        using var done = new ManualResetEventSlim();
        Post(() => { try { a(); } catch (Exception e) { err = ExceptionDispatchInfo.Capture(e); } done.Set(); });
        done.Wait();
        err?.Throw();
    }

    public T OnMain<T>(Func<T> f) { T r = default; OnMain(() => { r = f(); }); return r; }

    // ---- the person at the device ----
    public View Find(string idName) => OnMain(() => Search(v => Name(v) == idName));
    View Need(string idName) => Find(idName) ?? throw new InvalidOperationException("no visible view " + idName);
    public void Tap(string idName) => Press(Need(idName));
    public void TapText(string text) => Press(OnMain(() => Search(v => v is TextView t && t.Text == text)) ?? throw new InvalidOperationException("no visible text " + text));
    public void Touch(int x, int y) => Act(() => TopActivity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0)));
    public void TouchImage(string idName, float x, float y) => Act(() => ((PhotoView)Need(idName)).Tap(x, y));
    public void Zoom(string idName, float scale) => Act(() => ((PhotoView)Need(idName)).Pinch(scale));
    public void Type(string text) => Act(() => ((EditText)Focus ?? throw new InvalidOperationException("no focused field")).Text = text);
    public void AnswerUsbPrompt(bool grant) => Act(() => AnswerUsb(grant));
    public void AttachPrinter(string manufacturer, string model, Func<Stream> open) => Act(() => Accessory = new UsbAccessory(manufacturer, model, open));
    public void PowerDisconnect() => Act(() => Broadcast(new Intent("android.intent.action.ACTION_POWER_DISCONNECTED")));
    public void ReturnActivityResult(bool ok, string dataUri) => Act(() => Return(ok, dataUri));
    public void SendToBackground() => Act(() => { background = true; TopActivity?.MoveTo(1); });
    public void BringToForeground() => Act(() => { background = false; if (external != null) Return(false, null); else TopActivity?.MoveTo(3); });

    void Act(Action a) { OnMain(a); Idle(); }

    void Press(View v) => Act(() =>
    {
        // outside an open drawer the scrim only closes it
        for (var p = v.Parent; p != null; p = p.Parent)
            if (p is DrawerLayout dl && dl.IsDrawerOpen(0) && !Walk(dl.Drawer).Contains(v)) { dl.CloseDrawers(); return; }
        var b = v.Box;
        if (v.RootView == TopActivity.Window.DecorView)
            TopActivity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, (b.Left + b.Right) / 2, (b.Top + b.Bottom) / 2, 0));
        if (!v.Enabled) return;
        if (v is EditText) v.RequestFocus();
        // the touch goes to the nearest view that handles clicks
        for (var c = v; c != null && !c.PerformClick() && c is not CompoundButton; c = c.Parent) { }
    });

    public void PickMenuItem(string idName) => Act(() =>
    {
        int id = Res.Id("id", idName);
        if (Search(v => v is NavigationView n && n.Menu.FindItem(id)?.IsVisible == true) is NavigationView nv)
        {
            if (nv.Menu.FindItem(id).IsEnabled) nv.Select(nv.Menu.FindItem(id));
            return;
        }
        var o = TopActivity.Options?.FindItem(id);
        if (o?.IsVisible != true || Wins.Any(w => w.Owner is Dialog)) throw new InvalidOperationException("no menu item " + idName);
        if (o.IsEnabled) TopActivity.OnOptionsItemSelected(o);
    });

    public void NavigationButton() => Act(() =>
    {
        var t = TopActivity?.Bar;
        if (t?.NavigationIcon == null || !t.IsShown || Wins.Any(w => w.Owner is Dialog)) throw new InvalidOperationException("no navigation button");
        t.ClickNavigation();
    });

    public void Back() => Act(() =>
    {
        if (usbPrompt != null) AnswerUsb(false);
        else if (external != null) Return(false, null);
        else if (Wins.LastOrDefault(w => w.Owner is Dialog)?.Owner is Dialog d) { if (d.Cancelable) d.Dismiss(); }
        else TopActivity?.OnBackPressed();
    });

    public void AnswerDialog(string button) => Act(() =>
    {
        var d = Wins.LastOrDefault(w => w.Owner is Dialog) ?? throw new InvalidOperationException("no dialog");
        var b = Walk(d.Root).FirstOrDefault(v => v.IsShown && (Name(v) == button || v is Button x && x.Text == button));
        (b ?? throw new InvalidOperationException("no button " + button)).PerformClick();
    });

    public void ChooseItem(int index) => Act(() =>
        ((AndroidX.AppCompat.App.AlertDialog)Wins.Last(w => w.Owner is AndroidX.AppCompat.App.AlertDialog).Owner).ListView.GetChildAt(index).PerformClick());

    public void DetachPrinter() => Act(() =>
    {
        var a = Accessory;
        Accessory = null;
        a.Granted = false;
        if (usbPrompt?.a == a) usbPrompt = null;
        a.Opened.ForEach(s => s.Dispose());
        Broadcast(new Intent(UsbManager.ActionUsbAccessoryDetached).PutExtra(UsbManager.ExtraAccessory, a));
    });

    public void SaveBitmap(string idName, string pngPath) => OnMain(() =>
    {
        var d = ((ImageView)Need(idName)).Drawable;
        var b = (d as BitmapDrawable)?.Bitmap;
        if (b == null)
        {
            b = Bitmap.CreateBitmap(d.IntrinsicWidth, d.IntrinsicHeight, Bitmap.Config.Argb8888);
            d.SetBounds(0, 0, b.Width, b.Height);
            d.Draw(new Canvas(b));
        }
        using var png = SKImage.FromBitmap(b.S).Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(pngPath, png.ToArray());
    });

    // ---- the screen ----
    public string Screen() => OnMain(() =>
    {
        var s = new StringBuilder();
        void L(string x) => s.AppendLine(x);
        var a = TopActivity;
        if (Killed) L("app killed");
        if (a == null) L("home screen");
        else
        {
            L($"{a.GetType().Name} \"{a.Title}\"" + (background ? " (in background)" : "") + (external != null ? " (behind " + external + ")" : ""));
            if (a.Bar is var t && t != null)
                L($"toolbar \"{t.Title}\" bg {(t.Background as ColorDrawable)?.Color.ToString() ?? "none"} text {new Color(t.TitleView?.CurrentTextColor ?? 0)} size {t.TitleView?.TextSize} nav {t.NavigationIcon?.Name ?? "none"}"
                    + (t.NavigationIcon?.Filter != null ? " tinted" : "")
                    + " actions [" + Items(a.Options) + "]");
            if (a is FragmentActivity f && f.SupportFragmentManager.BackStackEntryCount is int n && n > 0)
                L("back stack: " + string.Join(" > ", Enumerable.Range(0, n).Select(i => f.SupportFragmentManager.GetBackStackEntryAt(i).Name?.Split('.')[^1])));
            if (Walk(a.Window.DecorView).OfType<DrawerLayout>().FirstOrDefault() is DrawerLayout dl) L("drawer " + (dl.IsDrawerOpen(0) ? "open" : "closed"));
            Tree(s, a.Window.DecorView, 1);
        }
        foreach (var w in Wins.Where(w => w.Live))
        {
            L(w.Owner is Dialog ? "dialog:" : w.Owner is PopupWindow ? "popup:" : "snackbar:");
            Tree(s, w.Root, 1);
        }
        foreach (var x in ShownToasts.Where(x => x.Until > Environment.TickCount64)) L($"toast \"{x.Text}\"");
        foreach (var x in Notes.Values) L("notification " + x);
        foreach (var x in StartedIntents) L("intent " + x);
        if (usbPrompt is var (ua, _)) L($"usb prompt: allow {Label} to access {ua.Model}?");
        if (Locks.Count > 0) L("wake lock " + string.Join(", ", Locks));
        if (Keyboard) L("keyboard shown");
        foreach (var e in Errors) L("error " + e.Split('\n')[0]);
        return s.ToString();
    });

    static string Items(IMenu m) => m == null ? "" : string.Join(", ", Enumerable.Range(0, m.Size()).Select(m.GetItem).Where(i => i.IsVisible).Select(i => i.Title + (i.IsEnabled ? "" : " (disabled)")));

    void Tree(StringBuilder s, View v, int d)
    {
        if (!v.IsShown) return;
        var name = Name(v);
        var img = (v as ImageView)?.Drawable;
        string line = v switch
        {
            CompoundButton c => (c.Text == "" ? "" : $"\"{c.Text}\" ") + (c.Checked ? "[x]" : "[ ]"),
            TextView t when t.Text != "" => "\"" + t.Text.Replace("\n", "\\n") + "\"",
            ImageView i when img != null => $"image {img.Name} {img.IntrinsicWidth}x{img.IntrinsicHeight}".Replace("  ", " ") + (i.ImageMatrix.M.ScaleX != 1 ? $" zoom {i.ImageMatrix.M.ScaleX}" : ""),
            WebView w => w.Url,
            NavigationView n => "[" + Items(n.Menu) + "]",
            _ => null
        };
        bool show = name != null || line != null;
        if (show)
            s.AppendLine(new string(' ', 2 * d) + v.GetType().Name + (name != null ? "#" + name : "") + (line != null ? " " + line : "")
                + (v.Enabled ? "" : " disabled") + (v.IsFocused ? " focused" : ""));
        if (v is ViewGroup g)
            foreach (var k in g.Children) Tree(s, k, show ? d + 1 : d);
    }

    // ---- for the stand-ins ----
    internal void Post(Action a) => Looper.MainLooper.Post(a, 0);
    internal void Crash(Exception e) { Errors.Add(e.ToString()); Console.Error.WriteLine("main thread: " + e); }

    /// <summary>
    /// Only four names are known and any other gives null; PowerService, InputMethodService and
    /// NotificationService return a new object on each call, whereas Android hands back the same
    /// manager.
    /// </summary>
    internal object Service(string name) => name switch
    {
        Context.UsbService => usb ??= new UsbManager(),
        Context.PowerService => new PowerManager(),
        Context.InputMethodService => new InputMethodManager(),
        Context.NotificationService => new NotificationManager(),
        _ => null
    };

    string Name(View v) => v.Name ?? (v.Id != View.NoId ? Res.Name(v.Id) : null);
    static IEnumerable<View> Walk(View v) => v is ViewGroup g ? g.Children.ToList().SelectMany(Walk).Prepend(v) : new[] { v };

    // a dialog keeps touches from the activity below
    View Search(Func<View, bool> match)
    {
        if (TopActivity?.State != 3) return null;
        var roots = Wins.Where(w => w.Live).Select(w => w.Root).Reverse().ToList();
        if (!Wins.Any(w => w.Owner is Dialog)) roots.Add(TopActivity.Window.DecorView);
        return roots.SelectMany(Walk).FirstOrDefault(v => v.IsShown && match(v));
    }

    internal Win Show(View root, Rect r, object owner, long until = 0)
    {
        root.RootRect = r;
        var w = new Win { Root = root, Owner = owner, Until = until };
        Wins.Add(w);
        return w;
    }

    internal void Close(Win w)
    {
        if (w == null) return;
        Wins.Remove(w);
        w.Root.RootRect = null;
    }

    internal Win ShowSnackbar(Google.Android.Material.Snackbar.Snackbar b)
    {
        Wins.Where(w => w.Owner is Google.Android.Material.Snackbar.Snackbar).ToList().ForEach(Close);
        // Duration 0 is Snackbar.LengthLong and lasts 2750 ms as on Android; every other value,
        // including LengthIndefinite, vanishes after 1500 ms, whereas Android keeps an indefinite
        // snackbar until it is dismissed.
        return Show(b.View, new Rect(0, H - 48, W, H), b, Environment.TickCount64 + (b.Duration == 0 ? 2750 : 1500));
    }

    internal void ShowToast(Toast t)
    {
        t.Until = Environment.TickCount64 + (t.Length == ToastLength.Long ? 3500 : 2000);
        ShownToasts.Add(t);
        Toasts.Add(t.Text);
    }

    // activities start after the current message, as on Android
    internal void Start(Intent i, object from, int code) => Post(() =>
    {
        var top = TopActivity;
        // An intent without a component is never resolved to an app: it is only recorded as the
        // external app in front, whereas Android starts a matching activity or throws
        // ActivityNotFoundException.
        if (i.Component == null)
        {
            StartedIntents.Add(external = i.ToString());
            if (from != null) pending = (from, code);
            top?.MoveTo(1);
            return;
        }
        top?.MoveTo(2);
        var a = (Activity)Activator.CreateInstance(i.Component);
        a.Intent = i;
        Stack.Add(a);
        a.MoveTo(3);
        if (top == null) return;
        top.MoveTo(1);
        if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) { top.MoveTo(0); Stack.Remove(top); }
    });

    internal void Finish(Activity a) => Post(() =>
    {
        if (!Stack.Contains(a)) return;
        bool top = a == TopActivity;
        a.MoveTo(0);
        Stack.Remove(a);
        if (top && !background && external == null) TopActivity?.MoveTo(3);
    });

    internal void Kill()
    {
        Stack.Clear();
        Wins.Clear();
        Receivers.Clear();
        Accessory?.Opened.ForEach(s => s.Dispose());
        Killed = true;
    }

    internal void Broadcast(Intent i)
    {
        // Receivers are matched by action alone; the categories, data and permission checks
        // Android applies to a filter are skipped.
        foreach (var (r, f) in Receivers.Where(e => e.f.Actions.Contains(i.Action)).ToList())
            Post(() => r.OnReceive(Application.Context, i));
    }

    internal void AskUsb(UsbAccessory a, PendingIntent pi)
    {
        usbPrompt = (a, pi);
        if (a.Granted) AnswerUsb(true);
    }

    void AnswerUsb(bool grant)
    {
        var (a, pi) = usbPrompt ?? throw new InvalidOperationException("no USB prompt");
        usbPrompt = null;
        a.Granted = grant;
        Broadcast(new Intent(pi.Intent.Action).PutExtra(UsbManager.ExtraAccessory, a).PutExtra(UsbManager.ExtraPermissionGranted, grant));
    }

    // back from another app: start, result, resume
    void Return(bool ok, string uri)
    {
        var p = pending;
        pending = null;
        external = null;
        var top = TopActivity;
        top?.MoveTo(2);
        var data = uri == null ? null : new Intent { Data = Android.Net.Uri.Parse(uri) };
        // Only a Fragment caller receives the result; an Activity that started the request gets no
        // OnActivityResult, unlike Android. The codes -1 and 0 are Android's RESULT_OK and
        // RESULT_CANCELED.
        if (p?.from is Fragment f) f.OnActivityResult(p.Value.code, ok ? -1 : 0, data);
        top?.MoveTo(3);
    }
}
