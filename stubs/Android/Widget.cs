// Stands in for Android.Widget: text views, buttons, image views, layouts, the dialog list, PopupWindow, Toast.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Widget;

public enum Orientation { Horizontal = 0, Vertical = 1 }
public enum ToastLength { Short = 0, Long = 1 }

public class TextView : View
{
    public TextView(Context c, IAttributeSet a = null) : base(c, a) { }
    string text = "";
    Java.Lang.ICharSequence formatted;
    Color color = Color.Black;
    public event EventHandler<TextChangedEventArgs> TextChanged;
    public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
    public string Hint { get; set; }
    public int CurrentTextColor => color.ToArgb();

    public string Text
    {
        get => text;
        set
        {
            value ??= "";
            formatted = null;
            // Setting the same text raises no events here; Android notifies its text watchers on
            // every set.
            if (value == text) return;
            var before = text.Length;
            text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, before, value.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
        }
    }

    public Java.Lang.ICharSequence TextFormatted
    {
        get => formatted ?? new SpannableString(text);
        set { Text = value?.ToString(); formatted = value; }
    }

    public void SetText(string text, BufferType type) => Text = text;
    public void SetTextColor(Color color) => this.color = color;
    public float TextSize { get; private set; } = 14;
    /// <summary>
    /// The unit is ignored, where Android converts the size to pixels.
    /// </summary>
    public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
    /// <summary>
    /// Empty here; Android shows the text in capitals.
    /// </summary>
    public void SetAllCaps(bool allCaps) { }
    public enum BufferType { Normal }
}

public class EditText : TextView
{
    public EditText(Context c, IAttributeSet a = null) : base(c, a) { }
    /// <summary>
    /// Both selection methods do nothing here, unlike Android, which moves the cursor or selects
    /// the text.
    /// </summary>
    public void SetSelection(int index) { }
    public void SelectAll() { }
}

public class Button : TextView
{
    public Button(Context c, IAttributeSet a = null) : base(c, a) { }
}

public class CompoundButton : Button
{
    public CompoundButton(Context c, IAttributeSet a = null) : base(c, a) { }
    bool isChecked;
    public event EventHandler<CheckedChangeEventArgs> CheckedChange;
    public bool Checked
    {
        get => isChecked;
        set { if (value == isChecked) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
    }
    public override bool PerformClick() { Checked = !Checked; return base.PerformClick(); }
    public class CheckedChangeEventArgs : EventArgs
    {
        public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
        public bool IsChecked { get; }
    }
}

/// <summary>
/// Clicking a checked radio button unchecks it here, since it keeps the toggle of CompoundButton;
/// Android's RadioButton stays checked.
/// </summary>
public class RadioButton : CompoundButton { public RadioButton(Context c, IAttributeSet a = null) : base(c, a) { } }

public class ImageView : View
{
    public ImageView(Context c, IAttributeSet a = null) : base(c, a) { }
    public Drawable Drawable { get; private set; }
    public Matrix ImageMatrix { get; set; } = new Matrix();
    public void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(bm));
    public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    public void SetImageResource(int resId) => Drawable = Context.GetDrawable(resId);
}

public class ImageButton : ImageView { public ImageButton(Context c, IAttributeSet a = null) : base(c, a) { } }
public class FrameLayout : ViewGroup { public FrameLayout(Context c, IAttributeSet a = null) : base(c, a) { } }

public class ScrollView : FrameLayout
{
    public ScrollView(Context c, IAttributeSet a = null) : base(c, a) { }
    internal override Rect ChildBox(View c) { var r = Box; return new Rect(r.Left, r.Top, r.Right, r.Top + c.Measure()); }
}

public class LinearLayout : ViewGroup
{
    public LinearLayout(Context c, IAttributeSet a = null) : base(c, a) { }
    public Orientation Orientation { get; set; }
    bool V => Orientation == Orientation.Vertical;
    internal override int Content() => V ? Visible.Sum(k => k.Measure()) : base.Content();

    // fixed sizes first, the rest shared by weight (else equally)
    internal override Rect ChildBox(View c)
    {
        var r = Box;
        var ks = Visible.ToList();
        float Fixed(View k) => k.Weight > 0 ? -1 : V ? (k.LayoutHeight >= 0 ? k.LayoutHeight : k.LayoutHeight == -2 ? k.Measure() : -1) : k.LayoutWidth >= 0 ? k.LayoutWidth : -1;
        float share = ks.Where(k => Fixed(k) < 0).Sum(k => k.Weight > 0 ? k.Weight : 1);
        float rest = (V ? r.Height() : r.Width()) - ks.Sum(k => Math.Max(0, Fixed(k)));
        float pos = V ? r.Top : r.Left;
        foreach (var k in ks)
        {
            float size = Fixed(k) >= 0 ? Fixed(k) : rest * (k.Weight > 0 ? k.Weight : 1) / share;
            if (k == c) return V ? new Rect(r.Left, (int)pos, r.Right, (int)(pos + size)) : new Rect((int)pos, r.Top, (int)(pos + size), r.Bottom);
            pos += size;
        }
        return new Rect();
    }
}

public class RadioGroup : LinearLayout
{
    public RadioGroup(Context c, IAttributeSet a = null) : base(c, a) { }
    public event EventHandler<CheckedChangeEventArgs> CheckedChange;
    /// <summary>
    /// Check does nothing and CheckedChange is never raised, whereas Android checks the button with
    /// that id and raises it.
    /// </summary>
    public void Check(int id) { }
    public class CheckedChangeEventArgs : EventArgs { public int CheckedId { get; } }
}

public class ProgressBar : View
{
    public ProgressBar(Context c, IAttributeSet a = null) : base(c, a) { }
}

public class SeekBar : ProgressBar
{
    public SeekBar(Context c, IAttributeSet a = null) : base(c, a) { }
    /// <summary>
    /// ProgressChanged is never raised here, not even when Progress is set; RatingBarChange below
    /// behaves the same.
    /// </summary>
    public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    public int Progress { get; set; }
    public class ProgressChangedEventArgs : EventArgs { }
}

public class RatingBar : ProgressBar
{
    public RatingBar(Context c, IAttributeSet a = null) : base(c, a) { }
    public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
    public float Rating { get; set; }
    public class RatingBarChangeEventArgs : EventArgs { }
}

// single-choice list of an AlertDialog: rows are radio buttons
public class ListView : LinearLayout
{
    internal EventHandler<DialogClickEventArgs> OnChoose;
    internal object Owner;
    public ListView(Context c, IAttributeSet a = null) : base(c, a) { Orientation = Orientation.Vertical; }
    public int CheckedItemPosition
    {
        get => Children.FindIndex(k => ((RadioButton)k).Checked);
        set { for (int i = 0; i < Children.Count; i++) ((RadioButton)Children[i]).Checked = i == value; }
    }
    internal void Add(string item)
    {
        int i = Children.Count;
        var rb = new RadioButton(Context) { Text = item };
        rb.Click += (s, e) => { CheckedItemPosition = i; OnChoose?.Invoke(Owner, new DialogClickEventArgs(i)); };
        AddView(rb);
    }
}

public class PopupWindow : Java.Lang.Object
{
    Win win;
    public PopupWindow() { }
    public PopupWindow(Context context) { Background = new ColorDrawable(Color.White); }
    public View ContentView { get; set; }
    public int Width { get; set; } = -2;
    public int Height { get; set; } = -2;
    public int AnimationStyle { get; set; }
    public Drawable Background { get; set; }
    public bool IsShowing => win != null;

    public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
    {
        // A wrap-content width is fixed at 400 here instead of measuring the content as Android
        // does.
        int w = Width == -1 ? Device.W : Width == -2 ? 400 : Width, h = Height == -1 ? Device.H : Height == -2 ? ContentView.Measure() : Height;
        if (gravity == GravityFlags.Center) { x += (Device.W - w) / 2; y += (Device.H - h) / 2; }
        win = Device.Current.Show(ContentView, new Rect(x, y, x + w, y + h), this);
    }

    public void Dismiss() { Device.Current.Close(win); win = null; }
}

public class Toast : Java.Lang.Object
{
    internal string Text;
    internal ToastLength Length;
    internal long Until;
    public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Length = duration };
    public void Show() => Device.Current.ShowToast(this);
    public void Cancel() => Device.Current.ShownToasts.Remove(this);
}
