/*
 * Draws two pixel arrays of one preview size into a single bitmap, each tinted with its own color,
 * and optionally rotates the result by 90 degrees; the multi-binding supplies size, two colors, an
 * orientation flag and the two arrays. Convert first frees the bitmap from the previous
 * conversion, then builds one bitmap per array and merges them in MargeBitmap. When value[3] is
 * true it also rotates the result in RotateBitmap. Each step recycles its inputs and stores its
 * output in RecycleBmp, so only the latest output is remembered for freeing.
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
    public class BytesToBitmapForTowColorConverter : MvxValueConverter<object[], Bitmap>
    {

        // 生成Bitmap一時格納
        Bitmap RecycleBmp;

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

            // リサイクル
            BitmapUtil.RecycleBitmap(RecycleBmp);

            var size = (PreviewSize)value[0];
            int firstColor = (int)value[1];
            int secondColor = (int)value[2];
            bool vertical = (bool)value[3];

            try
            {
                // ビットマップの生成
                var firstColorDataBitmap = Bitmap.CreateBitmap(size.WidthPx, size.HeightPx, Bitmap.Config.Argb8888);

                // エンジンから受け取ったグレースケールデータを、色の表示範囲に射影しビットマップに変換
                firstColorDataBitmap.SetPixels((int[])value[4], 0, size.WidthPx, 0, 0, size.WidthPx, size.HeightPx);

                // ビットマップの生成
                var secondColorDataBitmap = Bitmap.CreateBitmap(size.WidthPx, size.HeightPx, Bitmap.Config.Argb8888);

                // エンジンから受け取ったグレースケールデータを、色の表示範囲に射影しビットマップに変換
                secondColorDataBitmap.SetPixels((int[])value[5], 0, size.WidthPx, 0, 0, size.WidthPx, size.HeightPx);

                //縦ならRotateなし
                if (vertical == false)
                {
                    // Rotation happens only when value[3] is true; otherwise the merged bitmap
                    // keeps the preview size.
                    return MargeBitmap(firstColorDataBitmap, secondColorDataBitmap, firstColor, secondColor);
                }
                return this.RotateBitmap(
                    MargeBitmap(firstColorDataBitmap, secondColorDataBitmap, firstColor, secondColor)
                    , size.WidthPx, size.HeightPx
                    );
            }
            catch
            {
                // A failure, such as an array shorter than WidthPx × HeightPx or a wrong element
                // type, yields null.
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
        /// <param name="firstColor">第一色情報</param>
        /// <param name="secondColor">第二色情報</param>
        /// <returns>ビットマップ</returns>
        private Bitmap MargeBitmap(Bitmap firstBmp, Bitmap secondBmp, int firstColor, int secondColor)
        {
            //ビットマップを複製
            Bitmap bmp = firstBmp.Copy(Bitmap.Config.Argb8888, true);

            // キャンバスのオブジェクトを取得する
            Canvas canvas = new Canvas(bmp);

            // キャンバスの色を白にする
            canvas.DrawColor(Android.Graphics.Color.White);

            // ペイントオブジェクトに対して操作する
            Paint paint = new Paint();

            // 着色する(サーフェイス面)
            PorterDuffColorFilter colorFilter = new PorterDuffColorFilter(new Android.Graphics.Color(firstColor), PorterDuff.Mode.SrcAtop);
            // Each layer is tinted with SrcAtop, so an opaque color replaces a pixel's color while
            // keeping its alpha, and each array's alpha sets how strongly its color shows over
            // white.
            paint.SetColorFilter(colorFilter);

            canvas.DrawBitmap(firstBmp, 0, 0, paint);

            // The second layer is drawn after the first with normal source-over blending, so where
            // both arrays have ink the second color covers the first according to its alpha.
            colorFilter = new PorterDuffColorFilter(new Android.Graphics.Color(secondColor), PorterDuff.Mode.SrcAtop);
            paint.SetColorFilter(colorFilter);
            // 8色の画像を書く
            canvas.DrawBitmap(secondBmp, 0, 0, paint);

            paint.SetXfermode(null);

            // ペイント解放
            paint.Dispose();

            colorFilter.Dispose();

            //取り込んだビットマップをリサイクル
            firstBmp.Recycle();
            firstBmp.Dispose();

            //取り込んだビットマップをリサイクル
            secondBmp.Recycle();
            secondBmp.Dispose();

            // クリアー
            canvas.Dispose();

            // The merged bitmap is stored so the next Convert can free it; RotateBitmap replaces
            // it when a rotation follows.
            RecycleBmp = bmp;
            return bmp;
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
                    // With width and height equal to the merged bitmap's size, the 90-degree turn
                    // swaps them, so 400×600 becomes 600×400.
                    mtx.PreRotate(90);

                    // 回転させる
                    var rotate = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, mtx, true);

                    //取り込んだビットマップをリサイクル
                    bitmap.Recycle();
                    bitmap.Dispose();

                    // The unrotated bitmap was just recycled, so only the rotated one is left for
                    // the next Convert to free.
                    RecycleBmp = rotate;

                    return rotate;
                }
            }
            catch
            {
                throw;
            }
        }

    }
}
