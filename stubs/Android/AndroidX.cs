// Stands in for AndroidX AppCompat (action bar, drawer toggle, AlertDialog), Core, DocumentFile, Lifecycle and Acr.UserDialogs.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHost;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly Toolbar tb;
        bool up;
        internal ActionBar(Toolbar toolbar) { tb = toolbar; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            if (showHomeAsUp == up) return;
            up = showHomeAsUp;
            tb.NavigationIcon = up ? new Drawable { Name = "abc_ic_ab_back_material" } : null;
        }
    }

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(Toolbar toolbar)
        {
            Bar = toolbar;
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
            if (toolbar != null) toolbar.Title = Title;
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        readonly Toolbar tb;
        /// <summary>
        /// The activity, drawer layout and description strings are ignored, and the toolbar's
        /// navigation icon gets no click handler. So, unlike AndroidX, tapping the indicator here
        /// doesn't open or close the drawer.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { tb = toolbar; }
        public bool DrawerIndicatorEnabled { get; set; } = true;
        public void SyncState() { if (DrawerIndicatorEnabled) tb.NavigationIcon = new Drawable { Name = "drawer_indicator" }; }
        public void OnConfigurationChanged(Configuration newConfig) => SyncState();
        /// <summary>
        /// The drawer events do nothing here; in AndroidX they move the indicator's arrow as the
        /// drawer slides, opens and closes.
        /// </summary>
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }

    public class AlertDialog : Dialog
    {
        AlertDialog(Context context) : base(context) { }
        public ListView ListView { get; private set; }

        // title, message, list, custom view, buttons, one under the other
        public class Builder
        {
            readonly AlertDialog d;
            readonly LinearLayout root, buttons;
            /// <summary>
            /// themeResId is ignored, so every dialog is built alike, while AndroidX applies the
            /// given theme.
            /// </summary>
            public Builder(Context context, int themeResId = 0)
            {
                d = new AlertDialog(context);
                root = new LinearLayout(context) { Orientation = Orientation.Vertical };
                buttons = new LinearLayout(context);
            }
            Context C => d.Context;
            Builder Add(View v) { root.AddView(v); return this; }
            public Builder SetTitle(string title) => title == null ? this : Add(new TextView(C) { Text = title, Name = "alertTitle" });
            public Builder SetMessage(string message) => Add(new TextView(C) { Text = message, Name = "message" });
            public Builder SetView(View view) => Add(view);
            public Builder SetCancelable(bool cancelable) { d.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Btn(text, handler, "positive", -1);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Btn(text, handler, "negative", -2);

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                var l = d.ListView = new ListView(C) { Owner = d, OnChoose = handler };
                foreach (var i in items) l.Add(i);
                l.CheckedItemPosition = checkedItem;
                return Add(l);
            }

            Builder Btn(string text, EventHandler<DialogClickEventArgs> handler, string name, int which)
            {
                var b = new Button(C) { Text = text, Name = name };
                b.Click += (s, e) => { handler?.Invoke(d, new DialogClickEventArgs(which)); d.Dismiss(); };
                buttons.AddView(b);
                return this;
            }

            public AlertDialog Create()
            {
                if (buttons.ChildCount > 0 && buttons.Parent == null) root.AddView(buttons);
                d.Content = root;
                return d;
            }

            public AlertDialog Show() { var x = Create(); x.Show(); return x; }
        }
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : IJavaObject { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.GetColor(id);
    }

    public class FileProvider : Java.Lang.Object
    {
        // the manifest's provider of that authority; its paths resource names the file by the longest root that holds it
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            XNamespace a = LayoutInflater.A;
            var provider = XDocument.Load(System.IO.Path.Combine(Device.Current.Dir, "Properties", "AndroidManifest.xml")).Descendants("provider")
                .FirstOrDefault(p => (string)p.Attribute(a + "authorities") == authority)
                ?? throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var paths = (string)provider.Elements("meta-data").First(m => (string)m.Attribute(a + "name") == "android.support.FILE_PROVIDER_PATHS").Attribute(a + "resource");
            // Only root-path entries are read, while AndroidX also maps files-path, cache-path,
            // external-path and the other path tags to their folders.
            var root = XDocument.Load(Device.Current.Res.FilePath(paths[1..])).Root.Elements("root-path")
                .Select(e => (name: (string)e.Attribute("name"), path: System.IO.Path.GetFullPath((string)e.Attribute("path"), "/").TrimEnd('/') + "/"))
                .Where(r => file.AbsolutePath.StartsWith(r.path)).OrderByDescending(r => r.path.Length).FirstOrDefault();
            // The file's path is appended unescaped, where AndroidX percent-encodes the root name
            // and the path's segments.
            return root.name == null ? throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + file.AbsolutePath)
                : Android.Net.Uri.Parse("content://" + authority + "/" + root.name + "/" + file.AbsolutePath[root.path.Length..]);
        }
    }
}

namespace AndroidX.Core.Content.PM
{
    public static class PackageInfoCompat
    {
        public static long GetLongVersionCode(PackageInfo info) => info.LongVersionCode;
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Style : Java.Lang.Object { }
        /// <summary>
        /// BigText drops its text here, while AndroidX shows it as the expanded body.
        /// </summary>
        public class BigTextStyle : Style { public BigTextStyle BigText(string cs) => this; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new();
            public Builder(Context context, string channelId) { n.Channel = channelId; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            /// <summary>
            /// Icons, style, content intent and auto-cancel are dropped here, so only channel,
            /// title and text reach the notification; AndroidX keeps them and opens the content
            /// intent on tap.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Notification Build() => n;
        }
    }
}

namespace AndroidX.DocumentFile.Provider
{
    // a folder behind a tree URI (content://.../tree/<vol>:<rel>) or a file
    public class DocumentFile : Java.Lang.Object
    {
        readonly string path, tree;
        DocumentFile(string path, Android.Net.Uri uri, string tree) { this.path = path; Uri = uri; this.tree = tree; }
        public Android.Net.Uri Uri { get; }
        public string Name => System.IO.Path.GetFileName(path);
        public bool IsFile => File.Exists(path);
        public static DocumentFile FromTreeUri(Context context, Android.Net.Uri treeUri) => new(treeUri.LocalPath, treeUri, treeUri.ToString());
        public static DocumentFile FromFile(Java.IO.File file) => new(file.Path, Android.Net.Uri.FromFile(file), null);

        /// <summary>
        /// Entries come sorted by path, an order AndroidX doesn't promise. A missing folder throws
        /// here, while AndroidX gives an empty array.
        /// </summary>
        public DocumentFile[] ListFiles() => Directory.EnumerateFileSystemEntries(path).OrderBy(p => p).Select(p => tree == null
            ? FromFile(new Java.IO.File(p))
            : new DocumentFile(p, Android.Net.Uri.Parse(tree + "/document/" + System.Uri.EscapeDataString(DocId(p))), tree)).ToArray();

        static string DocId(string p) => p.StartsWith("/storage/emulated/0/") ? "primary:" + p[20..] : string.Join(":", p[9..].Split('/', 2));
    }
}

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
        public static void Init(Activity activity) => Instance = new UserDialogsImpl(activity);
    }

    public class UserDialogsImpl : IUserDialogs
    {
        readonly Activity activity;
        public UserDialogsImpl(Activity activity) { this.activity = activity; }

        // answered by the person at the device (AnswerDialog)
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<bool>();
            Device.Current.Post(() => new AndroidX.AppCompat.App.AlertDialog.Builder(activity)
                .SetTitle(title).SetMessage(message).SetCancelable(false)
                .SetPositiveButton(okText ?? "OK", (s, e) => tcs.TrySetResult(true))
                .SetNegativeButton(cancelText ?? "Cancel", (s, e) => tcs.TrySetResult(false))
                .Show());
            return tcs.Task;
        }
    }
}

namespace Acr.UserDialogs.Infrastructure
{
    public class ActivityLifecycleCallbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public virtual void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }
        public virtual void OnActivityStarted(Activity activity) { }
        public virtual void OnActivityResumed(Activity activity) { }
        public virtual void OnActivityPaused(Activity activity) { }
        public virtual void OnActivityStopped(Activity activity) { }
        public virtual void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public virtual void OnActivityDestroyed(Activity activity) { }
    }
}
