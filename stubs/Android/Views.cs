// Stands in for Android.Views: View/ViewGroup with a naive on-demand layout, LayoutInflater over Resources/layout (ViewCreated hook), menus, touch events, Window, InputMethodManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidHost;
using Google.Android.Material.Navigation;

namespace Android.Views;

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
public enum LayerType { None, Software, Hardware }
public enum MotionEventActions { Down = 0, Up = 1 }
[Flags] public enum WindowManagerFlags { KeepScreenOn = 128 }
[Flags] public enum GravityFlags { Left = 3, Top = 48, Center = 17 }

public class View : Java.Lang.Object
{
    public View(Context context, IAttributeSet attrs = null) { Context = context; }
    public const int NoId = -1;
    public Context Context { get; }
    public int Id { get; set; } = NoId;
    public ViewStates Visibility { get; set; }
    public virtual bool Enabled { get; set; } = true;
    public float Alpha { get; set; } = 1;
    public object Tag { get; set; }
    public string ContentDescription { get; set; }
    public Drawable Background { get; set; }
    public ViewGroup Parent { get; internal set; }
    public event EventHandler Click;

    public virtual bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }
    public virtual View FindViewById(int id) => Id == id ? this : null;
    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
    public void SetBackgroundResource(int resid) => Background = Context.GetDrawable(resid);
    /// <summary>
    /// Empty body: the layer type and paint are ignored, whereas Android applies them to drawing.
    /// </summary>
    public void SetLayerType(LayerType type, Paint paint) { }
    public object WindowToken => this;
    public bool IsFocused => Device.Current.Focus == this;
    /// <summary>
    /// Always takes focus and returns true, even for a hidden, disabled or non-focusable view,
    /// where Android returns false.
    /// </summary>
    public bool RequestFocus() { Device.Current.Focus = this; return true; }
    public void ClearFocus() { if (IsFocused) Device.Current.Focus = null; }
    public View RootView => Parent?.RootView ?? this;
    public bool IsShown => Visibility == ViewStates.Visible && (Parent == null ? RootRect != null : Parent.IsShown && Parent.Shows(this));

    public bool GetGlobalVisibleRect(Rect r) { var b = Box; r.Set(b.Left, b.Top, b.Right, b.Bottom); return IsShown; }
    /// <summary>
    /// Always the whole box from 0,0; Android clips it to the part actually visible.
    /// </summary>
    public bool GetLocalVisibleRect(Rect r) { r.Set(0, 0, Box.Width(), Box.Height()); return IsShown; }
    public void GetLocationOnScreen(int[] location) { location[0] = Box.Left; location[1] = Box.Top; }
    /// <summary>
    /// Fixed to the full 1280x800 screen; Android leaves out the system bars and soft keyboard.
    /// </summary>
    public void GetWindowVisibleDisplayFrame(Rect r) => r.Set(0, 0, Device.W, Device.H);

    // naive layout: screen rectangles computed on demand
    internal int LayoutWidth = -1, LayoutHeight = -2;
    internal float Weight;
    internal string Gravity, Name;
    internal Rect RootRect;
    internal Rect Box => Parent == null ? RootRect ?? new Rect(0, 0, Device.W, Device.H) : Parent.ChildBox(this);
    internal int Measure() => LayoutHeight >= 0 ? LayoutHeight : Content();
    internal virtual int Content() => 48;
}

public class ViewGroup : View
{
    public ViewGroup(Context c, IAttributeSet a = null) : base(c, a) { }
    internal readonly List<View> Children = new();
    public int ChildCount => Children.Count;
    /// <summary>
    /// An index at or past the end gives null as on Android, but a negative index throws here
    /// instead of giving null.
    /// </summary>
    public View GetChildAt(int index) => index < Children.Count ? Children[index] : null;
    /// <summary>
    /// No check for an existing parent: Android throws IllegalStateException, while here the child
    /// is re-parented and also stays in its old parent's list.
    /// </summary>
    public void AddView(View child) { Children.Add(child); child.Parent = this; }
    public void RemoveView(View child) { Children.Remove(child); child.Parent = null; }
    public void RemoveAllViews() { foreach (var k in Children.ToList()) RemoveView(k); }

    public override View FindViewById(int id)
    {
        if (Id == id) return this;
        foreach (var k in Children)
            if (k.FindViewById(id) is View v) return v;
        return null;
    }

    internal IEnumerable<View> Visible => Children.Where(k => k.Visibility != ViewStates.Gone);
    internal virtual bool Shows(View child) => true;
    internal override int Content() => Visible.Select(k => k.Measure()).DefaultIfEmpty().Max();
    internal virtual Rect ChildBox(View c)
    {
        var r = Box;
        return new Rect(r.Left, r.Top, r.Right, c.LayoutHeight == -1 ? r.Bottom : r.Top + c.Measure());
    }

    public class LayoutParams : Java.Lang.Object
    {
        public const int MatchParent = -1, WrapContent = -2;
    }
}

public class MotionEvent : Java.Lang.Object
{
    float x, y;
    public MotionEventActions Action { get; private set; }
    public float GetX() => x;
    public float GetY() => y;
    /// <summary>
    /// downTime, eventTime and metaState are dropped; only action and position are kept.
    /// </summary>
    public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
        new MotionEvent { Action = action, x = x, y = y };
}

public class Window : Java.Lang.Object
{
    internal Window(Context c) { DecorView = new FrameLayout(c) { RootRect = new Rect(0, 0, Device.W, Device.H) }; }
    public View DecorView { get; }
    internal WindowManagerFlags Flags;
    public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
}

public interface IMenuItem
{
    int ItemId { get; }
    string Title { get; }
    bool IsVisible { get; }
    bool IsEnabled { get; }
    IMenuItem SetTitle(string title);
    IMenuItem SetVisible(bool visible);
    IMenuItem SetEnabled(bool enabled);
}

public interface IMenu
{
    IMenuItem GetItem(int index);
    IMenuItem FindItem(int id);
    int Size();
}

class MenuItem : Java.Lang.Object, IMenuItem
{
    public int ItemId { get; init; }
    public string Title { get; private set; }
    public bool IsVisible { get; private set; } = true;
    public bool IsEnabled { get; private set; } = true;
    public IMenuItem SetTitle(string title) { Title = title; return this; }
    public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
}

class MenuList : Java.Lang.Object, IMenu
{
    internal readonly List<IMenuItem> Items = new();
    public IMenuItem GetItem(int index) => Items[index];
    public IMenuItem FindItem(int id) => Items.Find(i => i.ItemId == id);
    public int Size() => Items.Count;
}

public class MenuInflater : Java.Lang.Object
{
    // items of Resources/menu/*.xml (also inside groups)
    public void Inflate(int menuRes, IMenu menu)
    {
        var res = Device.Current.Res;
        XNamespace a = LayoutInflater.A;
        // Only id, title, visible and enabled are read; icons and showAsAction are ignored, and
        // group attributes such as visible do not reach their items as on Android.
        foreach (var e in res.Xml("menu", menuRes).Descendants("item"))
            ((MenuList)menu).Items.Add(new MenuItem { ItemId = res.Id("id", ((string)e.Attribute(a + "id")).Split('/')[1]) }
                .SetTitle(res.Str((string)e.Attribute(a + "title")))
                .SetVisible((string)e.Attribute(a + "visible") != "false")
                .SetEnabled((string)e.Attribute(a + "enabled") != "false"));
    }
}

public class LayoutInflater : Java.Lang.Object
{
    internal const string A = "http://schemas.android.com/apk/res/android", Auto = "http://schemas.android.com/apk/res-auto";
    static Dictionary<string, Type> types = new();
    readonly Context ctx;
    internal LayoutInflater(Context context) { ctx = context; }
    public static LayoutInflater From(Context context) => new LayoutInflater(context);

    /// <summary>Called for each view built from XML (stands in for LayoutInflater.Factory2).</summary>
    public Action<View, IAttributeSet> ViewCreated { get; set; }

    public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

    public View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        var x = Device.Current.Res.Xml("layout", resource);
        if (x.Name.LocalName == "merge")
        {
            // A merge is filled into root even when attachToRoot is false, where Android throws an
            // InflateException.
            Children(x, root);
            return root;
        }
        var v = Build(x);
        if (!attachToRoot || root == null) return v;
        root.AddView(v);
        return root;
    }

    View Build(XElement e)
    {
        var res = Device.Current.Res;
        var a = new Attrs(e);
        string S(string n) => a.GetAttributeValue(A, n);
        int Size(string s) => s is "match_parent" or "fill_parent" ? -1 : s == "wrap_content" ? -2 : (int)res.Dim(s);
        bool include = e.Name.LocalName == "include";
        var t = include ? null : ViewType(e.Name.LocalName);
        var v = include ? Inflate(res.Id("layout", ((string)e.Attribute("layout")).Split('/')[1]), null, false)
            : (View)(t.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) is ConstructorInfo c
                ? c.Invoke(new object[] { ctx, a }) : Activator.CreateInstance(t, ctx));
        if (S("id") is string id) v.Id = res.Id("id", id.Split('/')[1]);
        if (S("layout_width") is string w) v.LayoutWidth = Size(w);
        if (S("layout_height") is string h) v.LayoutHeight = Size(h);
        if (S("layout_weight") is string wt) v.Weight = float.Parse(wt);
        if (S("layout_gravity") is string g) v.Gravity = g;
        if (include) return v;
        if (S("visibility") is string vis) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        if (S("enabled") == "false") v.Enabled = false;
        if (S("background") is string bg) v.Background = res.DrawableOf(bg);
        if (v is TextView tv)
        {
            if (S("text") is string tx) tv.Text = res.Str(tx);
            if (S("hint") is string hi) tv.Hint = res.Str(hi);
        }
        if (v is CompoundButton cb && S("checked") == "true") cb.Checked = true;
        if (v is ImageView iv && S("src") is string src) iv.SetImageDrawable(res.DrawableOf(src));
        if (v is LinearLayout ll && S("orientation") is string o) ll.Orientation = o == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        if (v is NavigationView nv && a.GetAttributeValue(Auto, "menu") is string m) new MenuInflater().Inflate(res.Id("menu", m.Split('/')[1]), nv.Menu);
        if (v is ViewGroup vg) Children(e, vg);
        ViewCreated?.Invoke(v, a);
        return v;
    }

    static XElement Layout(XElement include) => Device.Current.Res.Xml("layout", Device.Current.Res.Id("layout", ((string)include.Attribute("layout")).Split('/')[1]));

    // an included <merge> puts its children into the parent
    void Children(XElement e, ViewGroup g)
    {
        foreach (var k in e.Elements().Where(k => k.Name.LocalName != "requestFocus"))
            if (k.Name.LocalName == "include" && Layout(k).Name.LocalName == "merge") Children(Layout(k), g);
            else g.AddView(Build(k));
    }

    // element -> type: dotted names by full type name (any case, "com." optional), else Android.Widget/Views/Webkit
    static Type ViewType(string n)
    {
        var asm = typeof(View).Assembly;
        if (!n.Contains('.'))
            return asm.GetType("Android.Widget." + n) ?? asm.GetType("Android.Views." + n) ?? asm.GetType("Android.Webkit." + n)
                ?? throw new InvalidOperationException("Error inflating class " + n);
        n = n.ToLowerInvariant();
        for (int pass = 0; pass < 2; pass++)
        {
            if (types.TryGetValue(n, out var t) || n.StartsWith("com.") && types.TryGetValue(n[4..], out t)) return t;
            types = AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic).SelectMany(x => x.GetExportedTypes())
                .GroupBy(x => x.FullName.ToLowerInvariant()).ToDictionary(x => x.Key, x => x.First());
        }
        throw new InvalidOperationException("Error inflating class " + n);
    }

    sealed class Attrs : IAttributeSet
    {
        readonly List<XAttribute> l;
        public Attrs(XElement e) { l = e.Attributes().Where(x => !x.IsNamespaceDeclaration).ToList(); }
        public int AttributeCount => l.Count;
        public string GetAttributeName(int index) => l[index].Name.LocalName;
        public string GetAttributeValue(int index) => l[index].Value;
        public string GetAttributeValue(string namespaceUri, string name) =>
            l.FirstOrDefault(x => x.Name.LocalName == name && x.Name.NamespaceName == (namespaceUri ?? ""))?.Value;
    }
}
