/*
 * Gives a menu item's background color from a multi-binding of the selected menu and the tapped
 * item. Under the program print menu, the item whose parameter equals the tapped item is
 * highlighted and every other item stays white.
 */
using Android.Graphics;
using MvvmCross.Converters;
using AlveLia.Core.Models;
using System;
using System.Globalization;


namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// 枚数メニュー背景の色を返す
    /// </summary>
    public class SingleBackgroundColorConverter : MvxValueConverter<object[], Color>
    {
        /// <summary>
        /// マルチバインディングの背景色を返す
        /// values[0]: SelectedItem
        /// values[1]: TappedItem
        /// parameter: 選択したいメニュー
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override Color Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array, fewer than two values, or a first value that is not a string all end
            // in white.
            if (values == null || values.Length < 2)
            {
                return Color.White;
            }
            var selected = values[0] as string;
            switch (selected)
            {
                // Only this menu name is handled; any other selected menu falls through to the
                // white default.
                case "programPrintMenu":
                    string tapped = (string)values[1];
                    return this.GetProgramMenuBackgroundColor(tapped, (string)parameter);
            }
            return Color.White;

        }
        private Color GetProgramMenuBackgroundColor(string tappedMenu, string parameter)
        {
            // This is plain string equality, so a null tapped item matches only a null parameter.
            if (tappedMenu != parameter) return Color.White;
            return new Color(Android.App.Application.Context.GetColor(Resource.Color.PrientProcessButton));
        }


        protected override object[] ConvertBack(Color value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
