// Stands in for Android.Content (Context, Intent, receivers), Content.PM, Content.Res (the app's Resources/ read by name), Android.Net.Uri and Android.Hardware.Usb.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using AndroidHost;
using SkiaSharp;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string UsbService = "usb", PowerService = "power", InputMethodService = "input_method", NotificationService = "notification";
        static Device Device => Device.Current;
        public string PackageName => Device.Package;
        public Resources Resources => Device.Res;
        public AssetManager Assets => new AssetManager();
        public ContentResolver ContentResolver => new ContentResolver();
        public PackageManager PackageManager => new PackageManager();
        public Looper MainLooper => Looper.MainLooper;
        public Context ApplicationContext => Android.App.Application.Context;
        public Java.IO.File CacheDir => new Java.IO.File(Device.CacheDir);
        /// <summary>
        /// type is ignored, so every type gets the same folders, while Android returns the
        /// subfolder named by type in each folder when type isn't null.
        /// </summary>
        public Java.IO.File[] GetExternalFilesDirs(string type) => Device.FilesDirs.Select(p => new Java.IO.File(p)).ToArray();
        public string GetString(int id) => Resources.GetString(id);
        public int GetColor(int id) => Resources.GetColor(id);
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);
        public object GetSystemService(string name) => Device.Service(name);
        public virtual void StartActivity(Intent intent) => Device.Start(intent, null, -1);
        /// <summary>
        /// This always gives null here; Android returns the last sticky broadcast matching the
        /// filter, if there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver r, IntentFilter f) { Device.Receivers.Add((r, f)); return null; }
        public void UnregisterReceiver(BroadcastReceiver r) => Device.Receivers.RemoveAll(e => e.r == r);
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, NewTask = 0x10000000, SingleTop = 0x20000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT", ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, System.Type type) { Component = type; }
        public string Action { get; set; }
        public System.Type Component { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        internal readonly Dictionary<string, object> Extras = new();
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags f) { Flags |= f; return this; }
        public Intent PutExtra(string name, object value) { Extras[name] = value; return this; }
        public bool GetBooleanExtra(string name, bool def) => Extras.GetValueOrDefault(name) as bool? ?? def;
        public object GetParcelableExtra(string name) => Extras.GetValueOrDefault(name);
        public override string ToString() => string.Join(" ", new[] { Action, DataString, Type }.Where(s => s != null));
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new();
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ActivityNotFoundException : Exception { }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// mode is ignored and the file is always opened read-only, while Android opens it as mode
        /// asks, for example for writing with "w".
        /// </summary>
        public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode) => new ParcelFileDescriptor(File.OpenRead(uri.LocalPath));
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTask = 2 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum ScreenOrientation { UserLandscape = 11 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        // from Properties/AndroidManifest.xml
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { PackageName = packageName, VersionName = Device.Current.VersionName, LongVersionCode = Device.Current.VersionCode };
        /// <summary>
        /// packageName is ignored and this app's launcher comes back for any name, while Android
        /// returns null for a package that isn't installed or has no launcher activity.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => new Intent(Intent.ActionMain) { Component = Device.Current.Launcher };
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object { }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(Device.Current.Dir, "Assets", fileName));
    }

    // the app's Resource class (name <-> id) and its Resources/ folder
    public class Resources : Java.Lang.Object
    {
        readonly Dictionary<int, string> names = new();
        readonly Dictionary<string, int> ids = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> vals = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> files = new(StringComparer.OrdinalIgnoreCase);

        internal Resources(Assembly app, string dir)
        {
            foreach (var t in app.GetTypes().Where(t => t.Name == "Resource"))
                foreach (var n in t.GetNestedTypes())
                {
                    var kind = n.Name switch { "Dimension" => "dimen", "Attribute" => "attr", _ => n.Name.ToLowerInvariant() };
                    foreach (var f in n.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    {
                        int id = (int)f.GetRawConstantValue();
                        ids.TryAdd(kind + "/" + f.Name, id);
                        if (kind == "id") names[id] = f.Name; else names.TryAdd(id, f.Name);
                    }
                }
            foreach (var f in Directory.EnumerateFiles(System.IO.Path.Combine(dir, "Resources"), "*", SearchOption.AllDirectories))
            {
                // Text after the first '-' is dropped, so qualified folders such as values-night
                // merge with the plain ones and the first file enumerated wins. Android instead
                // picks the folder that matches the device configuration.
                var folder = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(f)).Split('-')[0];
                if (folder == "values")
                    foreach (var e in XDocument.Load(f).Root.Elements())
                        vals.TryAdd(e.Name.LocalName + "/" + ((string)e.Attribute("name"))?.Replace('.', '_'), e.Value);
                else
                    files.TryAdd(folder + "/" + System.IO.Path.GetFileNameWithoutExtension(f).Replace('.', '_'), f);
            }
        }

        public DisplayMetrics DisplayMetrics { get; } = new();
        public string GetString(int id) => Str("@string/" + Name(id));
        public int GetColor(int id) => Col("@color/" + Name(id));
        public float GetDimension(int id) => Dim("@dimen/" + Name(id));
        public int GetIdentifier(string name, string defType, string defPackage) => Id(defType, name);
        public string GetResourceEntryName(int id) => names[id];
        public Drawable GetDrawable(int id) => Load(ids.Where(e => e.Value == id).Select(e => e.Key).First());

        internal string Name(int id) => names.GetValueOrDefault(id);
        internal int Id(string kind, string name) => ids.GetValueOrDefault(kind + "/" + name.Replace('.', '_'));
        internal string FilePath(string key) => files.GetValueOrDefault(key);
        internal XElement Xml(string kind, int id) => XDocument.Load(files[kind + "/" + Name(id)]).Root;

        // "@string/x" or the literal
        internal string Str(string v) => v == null ? null : v.StartsWith("@string/") ? Str(vals[v[1..]])
            : Regex.Replace(v, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);

        internal int Col(string v) => v.StartsWith("@color/") ? Col(vals[v[1..]])
            : (int)(uint)SKColor.Parse(v);

        /// <summary>
        /// The unit is dropped, so 16dp gives 16, while Android's getDimension scales dp and sp
        /// values to pixels by the display density.
        /// </summary>
        internal float Dim(string v) => v.StartsWith("@dimen/") ? Dim(vals[v[1..]]) : float.Parse(Regex.Match(v, @"-?[\d.]+").Value);

        // "@drawable/x" "@mipmap/x" "@color/x" "#rgb"
        internal Drawable DrawableOf(string v) => v.StartsWith("@drawable/") || v.StartsWith("@mipmap/") ? Load(v[1..])
            : new ColorDrawable(new Color(Col(v)));

        internal Drawable Load(string key)
        {
            // A key with no file falls back to the same name under mipmap and then to a blank
            // drawable, where Android throws Resources.NotFoundException.
            var d = FromFile(files.GetValueOrDefault(key) ?? files.GetValueOrDefault("mipmap/" + key.Split('/')[1]));
            d.Name = key.Split('/')[1];
            return d;
        }

        // no file: blank 48x48
        internal static Drawable FromFile(string f) => System.IO.Path.GetExtension(f ?? "").ToLowerInvariant() switch
        {
            ".svg" => new PictureDrawable(Caverock.AndroidSvg.SVG.Load(f).RenderToPicture()),
            ".png" or ".jpg" => new BitmapDrawable(new Bitmap(SKBitmap.Decode(f))),
            _ => new Drawable()
        };
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string s;
        Uri(string s) { this.s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);
        /// <summary>
        /// Only strings containing :// get a scheme, so mailto:x gives null here, while Android's
        /// Uri gives mailto.
        /// </summary>
        public string Scheme => s.Contains("://") ? s[..s.IndexOf(':')] : null;
        string Raw
        {
            get
            {
                var p = s;
                int i = p.IndexOf("://");
                if (i >= 0) { p = p[(i + 3)..]; int j = p.IndexOf('/'); p = j < 0 ? "" : p[j..]; }
                int q = p.IndexOfAny(new[] { '?', '#' });
                return q < 0 ? p : p[..q];
            }
        }
        public string Path => System.Uri.UnescapeDataString(Raw);
        public override string ToString() => s;

        // content://.../root/<path> (FileProvider) or .../<vol>:<rel> (documents) to the device path
        internal string LocalPath
        {
            get
            {
                if (Scheme != "content") return Path;
                if (Path.StartsWith("/root/")) return Path[5..];
                var id = System.Uri.UnescapeDataString(Raw.Split('/')[^1]);
                int c = id.IndexOf(':');
                var vol = id[..c];
                var root = vol == "primary" ? "/storage/emulated/0" : vol == "home" ? "/storage/emulated/0/Documents" : "/storage/" + vol;
                return c == id.Length - 1 ? root : root + "/" + id[(c + 1)..];
            }
        }
    }
}

namespace Android.Hardware.Usb
{
    public class UsbAccessory : Java.Lang.Object, IParcelable
    {
        internal UsbAccessory(string manufacturer, string model, Func<Stream> open) { Manufacturer = manufacturer; Model = model; Open = open; }
        public string Manufacturer { get; }
        public string Model { get; }
        internal readonly Func<Stream> Open;
        internal bool Granted;
        internal readonly List<Stream> Opened = new();
    }

    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbAccessoryAttached = "android.hardware.usb.action.USB_ACCESSORY_ATTACHED",
            ActionUsbAccessoryDetached = "android.hardware.usb.action.USB_ACCESSORY_DETACHED",
            ExtraAccessory = "accessory", ExtraPermissionGranted = "permission";
        public UsbAccessory[] GetAccessoryList() => Device.Current.Accessory is UsbAccessory a ? new[] { a } : null;
        public bool HasPermission(UsbAccessory accessory) => accessory.Granted;
        public void RequestPermission(UsbAccessory accessory, Android.App.PendingIntent pi) => Device.Current.AskUsb(accessory, pi);
        public ParcelFileDescriptor OpenAccessory(UsbAccessory accessory)
        {
            var s = accessory.Open();
            accessory.Opened.Add(s);
            return new ParcelFileDescriptor(s);
        }
    }
}
