/*
 * Renders the first page of a PDF, opened from a URI through the content resolver, into a
 * thumbnail bitmap for a multi-binding of folder, file name and path. Bitmaps are cached per file
 * name in a table that is emptied whenever the bound folder changes, so repeated bindings of the
 * same file reuse one bitmap. The converter parameter sets the size: "1" scales the page so its
 * longer side matches a dimension resource, and anything else keeps the page's own size.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using MvvmCross.Converters;
using AlveLia.Core.Models;
using System;
using System.Collections;
using System.Globalization;


namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// フォルダ生成時のサムネイルを返す
    /// </summary>
    public class ByteToThumbnailBitmapConverter : MvxValueConverter<object[], Android.Graphics.Bitmap>
    {
        /// <summary>
        /// Fileをキーにしたビットマップ
        /// </summary>
        Hashtable RenderedFile { get; set; } = new System.Collections.Hashtable();

        /// <summary>
        /// 選択中のフォルダ
        /// </summary>
        string SelectedFolder { get; set; }

        /// <summary>
        ///  マルチバインディングでフォルダ・ファイル・パスを受けて、サムネイル画像のBitmapを返す。
        /// </summary>
        /// <param name="value">フォルダ,ファイル名,パス</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override Bitmap Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            //受け取ったパラメーターをコンバート先の値型にキャストして値を返却します
            if (value == null || value.Length == 0)
            {
                return null;
            }

            // The cache is keyed by file name alone, so clearing it on a folder change stops a
            // same-named file from another folder from being served.
            if(this.SelectedFolder != (string)value[0])
            {
                this.RenderedFile.Clear();
                this.SelectedFolder = (string)value[0];
            }
            var fileName = (string)value[1];
            var path = (string)value[2];

            // A hit returns the same Bitmap instance handed out earlier, and nothing is rendered
            // again.
            if (this.RenderedFile.Contains(fileName))
            {
                return (Android.Graphics.Bitmap)this.RenderedFile[fileName];
            }

            // プログラム選択画面かプリント選択画面かで改行幅を変更する
            float thumbnailWidth = 0;
            // Only parameter "1" sets a target size; a null or any other parameter leaves
            // thumbnailWidth at 0, which means the page keeps its original size.
            if (parameter?.ToString() == "1")
            {
                // 一個横のプリント選択終了位置までにする
                thumbnailWidth = Application.Context.Resources.GetDimension(Resource.Dimension.btnColumnWith);
            }

            Android.Graphics.Bitmap pageBitmap = null;
            try
            {
                var uri = Android.Net.Uri.Parse(path);
                var fileDescriptor = Application.Context.ContentResolver.OpenFileDescriptor(uri, "r");
                var renderer = new Android.Graphics.Pdf.PdfRenderer(fileDescriptor);
                var page = renderer.OpenPage(0);
                pageBitmap = Bitmap.CreateBitmap(page.Width, page.Height, Bitmap.Config.Argb8888);
                var canvas = new Canvas(pageBitmap);
                var paint = new Paint()
                {
                    Color = Color.White
                };
                // The page is drawn on an opaque white fill first, because a new ARGB bitmap is
                // transparent and PDF rendering leaves unpainted areas as they were.
                canvas.DrawRect(0, 0, page.Width, page.Height, paint);

                page.Render(pageBitmap, null, null, Android.Graphics.Pdf.PdfRenderMode.ForDisplay);

                page.Close();
                renderer.Close();

                double scale = 1;

                // 幅の指定がない画面では原寸のまま
                if (thumbnailWidth == 0)
                {
                    scale = 1;
                }
                else if (pageBitmap.Width >= pageBitmap.Height)
                {
                    scale = thumbnailWidth / pageBitmap.Width;
                }
                else
                {
                    // The longer side is fitted to the target width: a 600×800 portrait page with
                    // a target of 200 gives scale 0.25 and a 150×200 thumbnail.
                    scale = thumbnailWidth / pageBitmap.Height;
                }

                var output = Bitmap.CreateScaledBitmap(pageBitmap, (int)(pageBitmap.Width * scale), (int)(pageBitmap.Height * scale), true);
                pageBitmap.Recycle();
                // Only successful renders are cached; a failure returns null without adding an
                // entry, so the same file is tried again on its next binding.
                this.RenderedFile.Add(fileName, output);

                return output;
            }
            catch (Exception e)
            {
                // Any failure, such as an unreadable URI or an invalid PDF, is logged with its
                // exception and becomes a null bitmap.
                LogModel.WriteLog("Bmp Err : " + e);
                return null;
            }

        }

        protected override object[] ConvertBack(Bitmap value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }



    }
}
