// Stands in for Android.Text, Android.Webkit, AndroidX Toolbar/DrawerLayout, Material NavigationView/Snackbar, PhotoView and FFImageLoading.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.Text
{
    public enum SpanTypes { InclusiveExclusive = 17, ExclusiveExclusive = 33 }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string s;
        internal readonly List<(object span, int start, int end)> Spans = new();
        public SpannableString(string source) { s = source; }
        public void SetSpan(object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
        public override string ToString() => s;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs { }
}

namespace Android.Text.Style
{
    public enum SpanAlign { Bottom = 0 }
    public class ImageSpan : Java.Lang.Object
    {
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment) { Drawable = drawable; }
        public Drawable Drawable { get; }
    }
}

namespace Android.Text.Method
{
    public class ScrollingMovementMethod : Java.Lang.Object { }
}

namespace Android.Webkit
{
    public interface IWebResourceRequest { }
    public class WebViewClient : Java.Lang.Object { public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false; }
    public class WebChromeClient : Java.Lang.Object { }
    public class WebSettings : Java.Lang.Object { public bool JavaScriptEnabled { get; set; } }

    // keeps the URL it loads
    public class WebView : ViewGroup
    {
        public WebView(Context c, IAttributeSet a = null) : base(c, a) { }
        public WebSettings Settings { get; } = new();
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
        /// <summary>
        /// Both client setters ignore their argument, so ShouldOverrideUrlLoading is never called
        /// and LoadUrl only records the URL; Android's WebView hands loads to its WebViewClient.
        /// </summary>
        public void SetWebViewClient(WebViewClient client) { }
        public void SetWebChromeClient(WebChromeClient client) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatTextView : Android.Widget.TextView { public AppCompatTextView(Context c, IAttributeSet a = null) : base(c, a) { } }
    public class SwitchCompat : Android.Widget.CompoundButton { public SwitchCompat(Context c, IAttributeSet a = null) : base(c, a) { } }

    // the title lives in a child AppCompatTextView made when set
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context c, IAttributeSet a = null) : base(c, a) { }
        AppCompatTextView title;
        internal AppCompatTextView TitleView => title;
        Color titleColor = Color.White;
        public Drawable NavigationIcon { get; set; }
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        internal void ClickNavigation() => NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));

        public string Title
        {
            get => title?.Text;
            set
            {
                if (title == null) { title = new AppCompatTextView(Context); title.SetTextColor(titleColor); AddView(title); }
                title.Text = value;
            }
        }

        public void SetNavigationIcon(int resId) => NavigationIcon = Context.GetDrawable(resId);
        public void SetTitleTextColor(Color color) { titleColor = color; title?.SetTextColor(color); }

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view) { View = view; }
            public View View { get; }
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context c, IAttributeSet a = null) : base(c, a) { }
        readonly List<IDrawerListener> listeners = new();
        bool open;
        internal View Drawer => Children.Find(k => k.Gravity != null && (k.Gravity.Contains("start") || k.Gravity.Contains("left")));
        /// <summary>
        /// Every gravity argument is ignored here, and listeners hear only opened and closed, never
        /// the slide or state changes that Android's DrawerLayout also reports.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => open;
        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
        public void OpenDrawer(int gravity) { if (open) return; open = true; foreach (var l in listeners) l.OnDrawerOpened(Drawer); }
        public void CloseDrawers() { if (!open) return; open = false; foreach (var l in listeners) l.OnDrawerClosed(Drawer); }
        internal override bool Shows(View child) => open || child != Drawer;
        /// <summary>
        /// The drawer is 320 wide whatever its layout width, which Android's DrawerLayout uses
        /// instead.
        /// </summary>
        internal override Rect ChildBox(View c) { var r = Box; return c == Drawer ? new Rect(r.Left, r.Top, r.Left + 320, r.Bottom) : r; }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat { public const int Start = 8388611, End = 8388613; }
}

namespace Google.Android.Material
{
    public static class Resource
    {
        public static class Id { public const int snackbar_text = 0x01020501, snackbar_action = 0x01020502; }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context c, IAttributeSet a = null) : base(c, a) { }
        IOnNavigationItemSelectedListener listener;
        public IMenu Menu { get; } = new MenuList();
        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener l) => listener = l;
        internal bool Select(IMenuItem item) => listener?.OnNavigationItemSelected(item) ?? false;
        public interface IOnNavigationItemSelectedListener { bool OnNavigationItemSelected(IMenuItem menuItem); }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0;
        readonly Button action;
        internal int Duration;
        Snackbar(View anchor, string text, int duration)
        {
            Duration = duration;
            var l = new LinearLayout(anchor.Context);
            l.AddView(new TextView(anchor.Context) { Id = Material.Resource.Id.snackbar_text, Name = "snackbar_text", Text = text });
            l.AddView(action = new Button(anchor.Context) { Id = Material.Resource.Id.snackbar_action, Name = "snackbar_action", Visibility = ViewStates.Gone });
            View = l;
        }
        public View View { get; }
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);
        public Snackbar SetActionTextColor(int color) { action.SetTextColor(new Color(color)); return this; }
        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            action.Text = text;
            action.Visibility = ViewStates.Visible;
            action.Click += (s, e) => { clickHandler(action); Device.Current.Close(win); };
            return this;
        }
        Win win;
        public void Show() => win = Device.Current.ShowSnackbar(this);
    }
}

namespace ImageViews.Photo
{
    public class PhotoTapEventArgs : EventArgs
    {
        public PhotoTapEventArgs(View view, float x, float y) { View = view; X = x; Y = y; }
        public View View { get; }
        public float X { get; }
        public float Y { get; }
    }
    public class ScaleChangedEventArgs : EventArgs { public float ScaleFactor { get; init; } }

    public class PhotoView : Android.Widget.ImageView
    {
        public PhotoView(Context c, IAttributeSet a = null) : base(c, a) { }
        public event EventHandler<PhotoTapEventArgs> PhotoTap;
        public event EventHandler<ScaleChangedEventArgs> ScaleChange;
        // the zoom is the supplementary matrix: handed out as copies, a display matrix replaces it, a new image resets it
        SkiaSharp.SKMatrix supp = SkiaSharp.SKMatrix.Identity;
        public float Scale => supp.ScaleX;
        public Matrix DisplayMatrix { get => new Matrix { M = supp }; set { supp = value.M; ImageMatrix = new Matrix { M = supp }; } }
        public Matrix SuppMatrix => new Matrix { M = supp };
        public override void SetImageDrawable(Drawable drawable) { base.SetImageDrawable(drawable); DisplayMatrix = new Matrix(); }
        internal void Tap(float x, float y) => PhotoTap?.Invoke(this, new PhotoTapEventArgs(this, x, y));
        internal void Pinch(float scale)
        {
            float from = Scale;
            DisplayMatrix = new Matrix { M = SkiaSharp.SKMatrix.CreateScale(scale, scale) };
            ScaleChange?.Invoke(this, new ScaleChangedEventArgs { ScaleFactor = scale / from });
        }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new();
        /// <summary>
        /// Nothing is cached in this stub, so this does nothing.
        /// </summary>
        public void InvalidateMemoryCache() { }
    }
}

namespace FFImageLoading.Work
{
    public enum LoadingPriority { Lowest = -8, Low = -5, Normal = 0, High = 5, Highest = 8 }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : Android.Widget.ImageView { public ImageViewAsync(Context c, IAttributeSet a = null) : base(c, a) { } }
}

namespace FFImageLoading.Cross
{
    using FFImageLoading.Cache;
    using FFImageLoading.Work;

    public class MvxCachedImageView : FFImageLoading.Views.ImageViewAsync
    {
        public MvxCachedImageView(Context c, IAttributeSet a = null) : base(c, a) { }
        string path;
        public int LoadingDelay { get; set; }
        public LoadingPriority LoadingPriority { get; set; }
        public CacheType CacheType { get; set; }
        public bool FadeAnimationEnabled { get; set; }
        public bool FadeAnimationForCachedImages { get; set; }
        public string ImagePath { get => path; set { path = value; Reload(); } }

        // "res:name" is a drawable, a relative path is under Assets/, else a file
        public void Reload()
        {
            // The image is loaded at once whenever the path is set, and LoadingDelay,
            // LoadingPriority, CacheType and the fade flags are ignored, where FFImageLoading
            // loads in the background and honors them.
            var res = Device.Current.Res;
            var f = path == null ? null : path.StartsWith("res:") ? res.FilePath("drawable/" + System.IO.Path.GetFileNameWithoutExtension(path[4..]))
                : System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(Device.Current.Dir, "Assets", path);
            SetImageDrawable(File.Exists(f) ? Android.Content.Res.Resources.FromFile(f) : null);
        }
    }
}
