/*
 * Turns a preview pixel array into a tinted, optionally rotated bitmap for a multi-binding of
 * size, tint color, orientation flag, pixels and, for two-sided output, a front/back flag. Convert
 * builds a bitmap from the pixels, DrawColorBitmap tints it over white, and RotateBitmap turns it
 * by 90 degrees when the orientation flag is true. Each step recycles its input and stores its
 * newest result in the front or back field chosen by IsSurface. RecycleBitmap uses those fields to
 * free earlier results before each new conversion, so IsSurface must be set before it runs.
 */
using Android.Graphics;
using MvvmCross.Converters;
using AlveLia.Core.Models;
using AlveLia.Droid.Common;
using System;
using System.Globalization;


namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// Bitmapの変換
    /// </summary>
    public class BytesToBitmapConverter : MvxValueConverter<object[], Bitmap>
    {
        // 表面かどうか
        bool IsSurface = true;

        // 表面一時格納
        Bitmap SurfaceTmpBmp;
        // 裏面一時格納
        Bitmap BackSideTmpBmp;

        /// <summary>
        /// Bitmap形式に変換
        /// </summary>
        /// <param name="value">引数配列</param>
        /// <param name="targetType">入力の型</param>
        /// <param name="parameter">変換内容(1:[8],2:[6])</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override Bitmap Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            //受け取ったパラメーターをコンバート先の値型にキャストして値を返却します
            if (value == null || value.Length == 0)
            {
                return null;
            }
            // 両面印刷かどうか
            bool isDuplex = (value.Length == 5);
            // Two-sided input is recognised only by a five-element array; then value[4] true means
            // front and false means back, and any other length counts as front.
            this.IsSurface = isDuplex == false || (bool)value[4];   // 0:表面 1:表面 2:裏面

            // リサイクル
            this.RecycleBitmap(isDuplex);

            var size = (PreviewSize)value[0];
            int color = (int)value[1];
            bool vertical = (bool)value[2];

            try
            {
                // ビットマップの生成
                var colorDataBitmap = Bitmap.CreateBitmap(size.WidthPx, size.HeightPx, Bitmap.Config.Argb8888);

                // エンジンから受け取ったグレースケールデータを、色の表示範囲に射影しビットマップに変換
                colorDataBitmap.SetPixels((int[])value[3], 0, size.WidthPx, 0, 0, size.WidthPx, size.HeightPx);

                //縦ならRotateなし
                if (vertical == false)
                {
                    // The result is rotated only when value[2] is true; false returns the tinted
                    // bitmap at its original size.
                    return this.DrawColorBitmap(colorDataBitmap, color);
                }
                return this.RotateBitmap(
                    this.DrawColorBitmap(colorDataBitmap, color), size.WidthPx, size.HeightPx
                    );
            }
            catch
            {
                // Any failure, such as a wrong element type or a pixel array shorter than WidthPx
                // × HeightPx, makes the binding receive null instead of an exception.
                return null;
            }
        }

        protected override object[] ConvertBack(Bitmap value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ビットマップの変換
        /// </summary>
        /// <param name="bitmap">引数のビットマップ</param>
        /// <param name="color">色情報</param>
        /// <returns>ビットマップ</returns>
        private Bitmap DrawColorBitmap(Bitmap bitmap, int color)
        {
            try
            {
                //ビットマップを複製
                Bitmap bmp = bitmap.Copy(Bitmap.Config.Argb8888, true);

                // キャンバスのオブジェクトを取得する
                Canvas canvas = new Canvas(bmp);

                // キャンバスの色を白にする
                canvas.DrawColor(Android.Graphics.Color.White);

                // ペイントオブジェクトに対して操作する
                Paint paint = new Paint();

                // 着色する(サーフェイス面)
                PorterDuffColorFilter colorFilter = new PorterDuffColorFilter(new Android.Graphics.Color(color), PorterDuff.Mode.SrcAtop);
                // With an opaque tint, SrcAtop turns each pixel into the tint color at that
                // pixel's own alpha, so over the white fill the alpha channel sets how strongly
                // the color shows and fully transparent pixels stay white.
                paint.SetColorFilter(colorFilter);

                // ビットマップを書く
                canvas.DrawBitmap(bitmap, 0, 0, paint);

                paint.SetXfermode(null);

                // ペイント解放
                paint.Dispose();

                colorFilter.Dispose();

                //取り込んだビットマップをリサイクル
                bitmap.Recycle();
                // The input bitmap is freed here, so callers must use only the returned copy.
                bitmap.Dispose();

                // クリアー
                canvas.Dispose();

                // The result is stored under the current side so the next RecycleBitmap call can
                // free it.
                if (IsSurface)
                {
                    SurfaceTmpBmp = bmp;
                }
                else
                {
                    BackSideTmpBmp = bmp;
                }

                return bmp;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ビットマップ画像の回転
        /// </summary>
        /// <param name="bitmap">ビットマップ</param>
        /// <param name="width">横幅</param>
        /// <param name="height">解析度</param>
        /// <returns>ビットマップ</returns>
        private Bitmap RotateBitmap(Bitmap bitmap, int width, int height)
        {
            try
            {
                // 回転
                using (var mtx = new Matrix())
                {
                    // A 90-degree turn over the full width and height swaps the dimensions, so a
                    // 400×600 bitmap comes back 600×400; the sizes passed in match the tinted
                    // bitmap because it is a same-size copy.
                    mtx.PreRotate(90);

                    // 回転させる
                    var rotate = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, mtx, true);

                    //取り込んだビットマップをリサイクル
                    bitmap.Recycle();
                    bitmap.Dispose();

                    if (IsSurface)
                    {
                        SurfaceTmpBmp = rotate;
                    }
                    else
                    {
                        BackSideTmpBmp = rotate;
                    }

                    return rotate;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ビットマップの解放
        /// </summary>
        /// <param name="isDuplex">両面印刷か</param>
        private void RecycleBitmap(bool isDuplex)
        {
            // 両面印刷の場合
            if (isDuplex)
            {
                // 表面
                if (IsSurface)
                {
                    BitmapUtil.RecycleBitmap(SurfaceTmpBmp);
                    BitmapUtil.RecycleBitmap(BackSideTmpBmp);
                }
            }
            else
            {
                BitmapUtil.RecycleBitmap(SurfaceTmpBmp);
            }
        }

    }
}
