// Stands in for Android.Graphics: Bitmap, Canvas, Paint, Path, Region, Matrix, colour filters, handed on to SkiaSharp.
using System;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Android.Graphics;

public struct Color
{
    readonly int v;
    public Color(int argb) { v = argb; }
    public Color(int r, int g, int b) : this(r, g, b, 255) { }
    public Color(int r, int g, int b, int a) { v = a << 24 | (r & 255) << 16 | (g & 255) << 8 | b & 255; }
    public int ToArgb() => v;
    public static Color White => new(-1);
    public static Color Black => new(unchecked((int)0xFF000000));
    public static explicit operator int(Color c) => c.v;
    public static bool operator ==(Color a, Color b) => a.v == b.v;
    public static bool operator !=(Color a, Color b) => a.v != b.v;
    public override bool Equals(object o) => o is Color c && c.v == v;
    public override int GetHashCode() => v;
    public override string ToString() => "#" + v.ToString("X8");
    internal SKColor Sk => new((uint)v);
}

public sealed class Bitmap : Java.Lang.Object
{
    internal SKBitmap S;
    internal Bitmap(SKBitmap s) { S = s; Width = s.Width; Height = s.Height; }
    public int Width { get; }
    public int Height { get; }
    public bool IsRecycled { get; private set; }
    public void Recycle() { IsRecycled = true; S.Dispose(); }

    static SKBitmap New(int w, int h) { var s = new SKBitmap(w, h, SKColorType.Bgra8888, SKAlphaType.Premul); s.Erase(SKColors.Transparent); return s; }
    public static Bitmap CreateBitmap(int width, int height, Config config) => new(New(width, height));
    public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
        new(src.S.Resize(new SKImageInfo(dstWidth, dstHeight, SKColorType.Bgra8888, SKAlphaType.Premul), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));
    public Bitmap Copy(Config config, bool isMutable) => new(S.Copy());

    // sized to the mapped bounds, as on Android
    public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
    {
        var dst = m.M.MapRect(new SKRect(0, 0, width, height));
        var s = New((int)Math.Round(dst.Width), (int)Math.Round(dst.Height));
        using var c = new SKCanvas(s);
        c.SetMatrix(SKMatrix.CreateTranslation(-dst.Left, -dst.Top).PreConcat(m.M));
        c.DrawBitmap(source.S, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
        return new Bitmap(s);
    }

    // ARGB (unpremultiplied) <-> premultiplied BGRA
    public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
    {
        var row = new int[width];
        for (int j = 0; j < height; j++)
        {
            for (int i = 0; i < width; i++)
            {
                uint p = (uint)pixels[offset + j * stride + i], a = p >> 24;
                row[i] = a == 255 ? (int)p : (int)(a << 24 | (((p >> 16) & 255) * a + 127) / 255 << 16 | (((p >> 8) & 255) * a + 127) / 255 << 8 | ((p & 255) * a + 127) / 255);
            }
            Marshal.Copy(row, 0, S.GetPixels() + (y + j) * S.RowBytes + x * 4, width);
        }
        S.NotifyPixelsChanged();
    }

    /// <summary>
    /// x, y, width, height and the array length are not checked against the bitmap. Android throws
    /// IllegalArgumentException or ArrayIndexOutOfBoundsException for such input.
    /// </summary>
    public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
    {
        for (int j = 0; j < height; j++)
        {
            Marshal.Copy(S.GetPixels() + (y + j) * S.RowBytes + x * 4, pixels, offset + j * stride, width);
            for (int i = 0; i < width; i++)
            {
                ref int q = ref pixels[offset + j * stride + i];
                uint p = (uint)q, a = p >> 24;
                if (a != 255 && a != 0)
                    q = (int)(a << 24 | Math.Min(255, ((p >> 16) & 255) * 255 / a) << 16 | Math.Min(255, ((p >> 8) & 255) * 255 / a) << 8 | Math.Min(255, (p & 255) * 255 / a));
            }
        }
    }

    public sealed class Config { public static readonly Config Argb8888 = new(); }
}

public class Canvas : Java.Lang.Object
{
    internal readonly SKCanvas C;
    public Canvas(Bitmap bitmap) { C = new SKCanvas(bitmap.S); Width = bitmap.Width; Height = bitmap.Height; }
    public int Width { get; }
    public int Height { get; }
    public void DrawColor(Color color) => C.DrawColor(color.Sk, SKBlendMode.SrcOver);
    public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => C.DrawBitmap(bitmap.S, left, top, paint?.P);
    public void DrawRect(float left, float top, float right, float bottom, Paint paint) => C.DrawRect(new SKRect(left, top, right, bottom), paint.P);
    public void DrawRect(Rect r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);
    public void DrawPath(Path path, Paint paint) => C.DrawPath(path.P, paint.P);
    /// <summary>
    /// The result is always true. Android returns false when the resulting clip is empty.
    /// </summary>
    public bool ClipPath(Path path) { C.ClipPath(path.P); return true; }
    public int Save() => C.Save();
    public void Restore() => C.Restore();
}

public class Paint : Java.Lang.Object
{
    internal SKPaint P = new();
    public Color Color { get => new((int)(uint)P.Color); set => P.Color = value.Sk; }
    public float StrokeWidth { get => P.StrokeWidth; set => P.StrokeWidth = value; }
    public void SetStyle(Style style) => P.Style = style.S;
    public ColorFilter SetColorFilter(ColorFilter filter) { P.ColorFilter = filter?.F; return filter; }
    /// <summary>
    /// The transfer mode passed in is ignored, and drawing always uses source-over blending.
    /// Android applies the given Xfermode.
    /// </summary>
    public Xfermode SetXfermode(Xfermode xfermode) { P.BlendMode = SKBlendMode.SrcOver; return xfermode; }
    public PathEffect SetPathEffect(PathEffect effect) { P.PathEffect = effect?.E; return effect; }
    public void Reset() => P = new SKPaint();

    public sealed class Style
    {
        internal readonly SKPaintStyle S;
        Style(SKPaintStyle s) { S = s; }
        public static readonly Style Fill = new(SKPaintStyle.Fill), Stroke = new(SKPaintStyle.Stroke), FillAndStroke = new(SKPaintStyle.StrokeAndFill);
    }
}

public class Path : Java.Lang.Object
{
    internal readonly SKPath P = new();
    public void MoveTo(float x, float y) => P.MoveTo(x, y);
    public void LineTo(float x, float y) => P.LineTo(x, y);
    public void Close() => P.Close();
    public void AddCircle(float x, float y, float radius, Direction dir) => P.AddCircle(x, y, radius, dir == Direction.Cw ? SKPathDirection.Clockwise : SKPathDirection.CounterClockwise);
    public void ComputeBounds(RectF bounds, bool exact) { var b = P.Bounds; bounds.Set(b.Left, b.Top, b.Right, b.Bottom); }
    public sealed class Direction { public static readonly Direction Cw = new(), Ccw = new(); }
}

public class Region : Java.Lang.Object
{
    internal readonly SKRegion R = new();
    public Region() { }
    public Region(int left, int top, int right, int bottom) { R.SetRect(new SKRectI(left, top, right, bottom)); }
    public bool SetPath(Path path, Region clip) => R.SetPath(path.P, clip.R);
    public bool Contains(int x, int y) => R.Contains(x, y);
}

public class Rect : Java.Lang.Object
{
    public int Left, Top, Right, Bottom;
    public Rect() { }
    public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);
    public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    public int Width() => Right - Left;
    public int Height() => Bottom - Top;
    public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
}

public class RectF : Java.Lang.Object
{
    public float Left, Top, Right, Bottom;
    public RectF() { }
    public RectF(float left, float top, float right, float bottom) => Set(left, top, right, bottom);
    public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    public float Width() => Right - Left;
    public float Height() => Bottom - Top;
    public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
}

public class PointF : Java.Lang.Object
{
    public PointF(float x, float y) { X = x; Y = y; }
    public float X { get; set; }
    public float Y { get; set; }
}

public class Matrix : Java.Lang.Object
{
    internal SKMatrix M = SKMatrix.Identity;
    public bool PreRotate(float degrees) { M = M.PreConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
}

public static class PorterDuff
{
    public sealed class Mode
    {
        internal readonly SKBlendMode B;
        Mode(SKBlendMode b) { B = b; }
        public static readonly Mode SrcAtop = new(SKBlendMode.SrcATop);
    }
}

public class ColorFilter : Java.Lang.Object { internal SKColorFilter F; }
public class PorterDuffColorFilter : ColorFilter { public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { F = SKColorFilter.CreateBlendMode(color.Sk, mode.B); } }
public class PathEffect : Java.Lang.Object { internal SKPathEffect E; }
public class DashPathEffect : PathEffect { public DashPathEffect(float[] intervals, float phase) { E = SKPathEffect.CreateDash(intervals, phase); } }
public class Xfermode : Java.Lang.Object { }

public class Picture : Java.Lang.Object
{
    internal readonly SKPicture P;
    internal Picture(SKPicture p, int w, int h) { P = p; Width = w; Height = h; }
    public int Width { get; }
    public int Height { get; }
}
