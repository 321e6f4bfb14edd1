/*
 * Turns a bound string into a SpannableString in which the first "(LR)" and "(TB)" markers are
 * shown as icons, for TextView text bindings.
 */
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using MvvmCross.Converters;
using System;
using System.Globalization;


namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// Android.Widget.TextViewのTextにSpannableStringを渡すためのコンバーター
    /// </summary>
    public class StringToSpannableStringConverter : MvxValueConverter<string, SpannableString>
    {
        protected override SpannableString Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // 画像に置き換える文字列
            string imgBeforStringL = "(LR)";
            string imgBeforStringB = "(TB)";

            // 文字列描画の準備
            var st = new SpannableString(value);

            // ひと目で印刷の向きが分かるようにする
            if (value.Contains(imgBeforStringL) && value.Contains(imgBeforStringB))
            {
                // 長辺とじの画像
                Drawable drawableL = Android.App.Application.Context.GetDrawable(Resource.Drawable.ic_lr_tobw);
                // Icons are set only when both markers are present, and a string with just one of
                // them is returned without spans. SetBounds gives each drawable its natural size,
                // because ImageSpan draws within the drawable's bounds.
                drawableL.SetBounds(0, 0, drawableL.IntrinsicWidth, drawableL.IntrinsicHeight);
                var imageSpanL = new ImageSpan(drawableL, SpanAlign.Bottom);

                // 置き換え位置
                int indexL = value.IndexOf(imgBeforStringL);
                // The span covers the marker's characters: "A(LR)B" gives indexL 1 and newIndexL
                // 5, so the four characters of "(LR)" are drawn as the icon. Only the first
                // occurrence is replaced.
                int newIndexL = indexL + imgBeforStringL.Length;

                // 文字列を画像に置き換える
                st.SetSpan(imageSpanL, indexL, newIndexL, SpanTypes.ExclusiveExclusive);

                // 短辺とじの画像
                var drawableR = Android.App.Application.Context.GetDrawable(Resource.Drawable.ic_tb_bkw);
                drawableR.SetBounds(0, 0, drawableR.IntrinsicWidth, drawableR.IntrinsicHeight);
                var imageSpanR = new ImageSpan(drawableR, SpanAlign.Bottom);

                // 置き換え位置
                int indexR = value.IndexOf(imgBeforStringB);
                int newIndexR = indexR + imgBeforStringB.Length;

                // 文字列を画像に置き換える
                st.SetSpan(imageSpanR, indexR, newIndexR, SpanTypes.ExclusiveExclusive);
            }

            return st;
        }

        protected override string ConvertBack(SpannableString value, Type targetType, object parameter, CultureInfo culture)
        {
            // The spans change only how characters are drawn, so converting back returns the text
            // with its markers still in it.
            return value.ToString();
        }
    }
}
