// Stands in for Android.Graphics.Drawables, Android.Graphics.Pdf (PDFtoImage) and Caverock.AndroidSvg (Svg.Skia).
using System.IO;
using Android.Graphics;
using Android.OS;
using SkiaSharp;

namespace Android.Graphics.Drawables
{
    // the base is blank 48x48
    public class Drawable : Java.Lang.Object
    {
        internal string Name;
        /// <summary>
        /// IntrinsicWidth and IntrinsicHeight report 48 by 48 for the base class and for
        /// ColorDrawable, where Android's Drawable and ColorDrawable report -1.
        /// </summary>
        internal int W = 48, H = 48;
        internal ColorFilter Filter;
        public int IntrinsicWidth => W;
        public int IntrinsicHeight => H;
        public Rect Bounds { get; } = new();
        public int Alpha { get; set; } = 255;
        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
        public void SetColorFilter(ColorFilter colorFilter) => Filter = colorFilter;
        public void ClearColorFilter() => Filter = null;
        public virtual void Draw(Canvas canvas) { }
        internal SKRect B => new(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
        internal SKPaint Paint => new() { ColorFilter = Filter?.F, Color = SKColors.Black.WithAlpha((byte)Alpha) };
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; W = bitmap.Width; H = bitmap.Height; }
        public Bitmap Bitmap { get; }
        public override void Draw(Canvas canvas) => canvas.C.DrawBitmap(Bitmap.S, B, Paint);
    }

    public class ColorDrawable : Drawable
    {
        /// <summary>
        /// Draw is not overridden, so this drawable paints nothing. Android's ColorDrawable fills
        /// its bounds with the colour.
        /// </summary>
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class PictureDrawable : Drawable
    {
        readonly Picture pic;
        public PictureDrawable(Picture picture) { pic = picture; W = picture.Width; H = picture.Height; }
        public override void Draw(Canvas canvas)
        {
            var m = SKMatrix.CreateScaleTranslation(Bounds.Width() / (float)W, Bounds.Height() / (float)H, Bounds.Left, Bounds.Top);
            canvas.C.DrawPicture(pic.P, in m, Paint);
        }
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode { ForDisplay = 1, ForPrint = 2 }

    public sealed class PdfRenderer : Java.Lang.Object
    {
        readonly byte[] pdf;
        public PdfRenderer(ParcelFileDescriptor input)
        {
            using var ms = new MemoryStream();
            input.FileDescriptor.S.CopyTo(ms);
            pdf = ms.ToArray();
        }
        public int PageCount => PDFtoImage.Conversion.GetPageCount(pdf);
        /// <summary>
        /// A page can be opened while another is still open, and its Close does nothing. Android's
        /// PdfRenderer throws IllegalStateException unless the previous page was closed first.
        /// </summary>
        public Page OpenPage(int index) => new(pdf, index);
        public void Close() { }

        public sealed class Page : Java.Lang.Object
        {
            readonly byte[] pdf;
            readonly int index;
            internal Page(byte[] pdf, int index)
            {
                this.pdf = pdf;
                this.index = index;
                var s = PDFtoImage.Conversion.GetPageSize(pdf, index);
                Width = (int)s.Width;
                Height = (int)s.Height;
            }
            public int Width { get; }
            public int Height { get; }

            // no transform: the page fills the bitmap
            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode)
            {
                // destClip and renderMode are ignored as well. Android draws only inside destClip
                // when one is given.
                using var img = PDFtoImage.Conversion.ToImage(pdf, index, options: new PDFtoImage.RenderOptions(Width: destination.Width, Height: destination.Height, WithAspectRatio: false));
                using var c = new SKCanvas(destination.S);
                c.DrawBitmap(img, new SKRect(0, 0, destination.Width, destination.Height));
            }
            public void Close() { }
        }
    }
}

namespace Caverock.AndroidSvg
{
    public class SVG : Java.Lang.Object
    {
        readonly SKPicture pic;
        SVG(SKPicture p) { pic = p; var r = p.CullRect; DocumentWidth = r.Width; DocumentHeight = r.Height; }
        internal static SVG Load(string path) => new(new Svg.Skia.SKSvg().Load(path));
        public static SVG GetFromResource(Android.Content.Context context, int resourceId) =>
            Load(AndroidHost.Device.Current.Res.FilePath("drawable/" + context.Resources.GetResourceEntryName(resourceId)));
        public float DocumentWidth { get; set; }
        public float DocumentHeight { get; set; }
        public RectF DocumentViewBox => new(pic.CullRect.Left, pic.CullRect.Top, pic.CullRect.Right, pic.CullRect.Bottom);

        // recorded at the document size
        public Picture RenderToPicture()
        {
            var r = pic.CullRect;
            using var rec = new SKPictureRecorder();
            var c = rec.BeginRecording(new SKRect(0, 0, DocumentWidth, DocumentHeight));
            c.Scale(DocumentWidth / r.Width, DocumentHeight / r.Height);
            c.Translate(-r.Left, -r.Top);
            c.DrawPicture(pic);
            return new Picture(rec.EndRecording(), (int)DocumentWidth, (int)DocumentHeight);
        }
    }
}
