/*
 * Maps the cross-platform MvxVisibility value onto Android view states.
 */
using Android.Views;
using MvvmCross.Converters;
using MvvmCross.UI;
using System;
using System.Globalization;

namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// Hidden/Visible/Collapsedを伴うコンバータ
    /// </summary>
    public class ValueToVisibilityConverter : MvxValueConverter<MvxVisibility, ViewStates>
    {
        /// <summary>
        /// 非表示フラグの値をVisibilityのEnumに変換する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override ViewStates Convert(MvxVisibility value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // 非表示
                case MvxVisibility.Hidden:
                    // Hidden keeps the view's layout space while it is invisible, whereas
                    // Collapsed maps to Gone, which frees that space.
                    return ViewStates.Invisible;
                // 表示
                case MvxVisibility.Visible:
                    return ViewStates.Visible;
                // 消灯
                case MvxVisibility.Collapsed:
                    return ViewStates.Gone;
                // 無し
                default:
                    // Any value outside the three listed, including undefined enum numbers, shows
                    // the view.
                    return ViewStates.Visible;
            }
        }
    }

}
