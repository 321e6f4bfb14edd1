/*
 * Chooses a text color by comparing a bound string with the converter parameter: a match gives the
 * normal text color, and anything else gives the grayed-out color.
 */
using Android.Graphics;
using MvvmCross.Converters;
using System;
using System.Globalization;


namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// Android ObserverButton固有の処理の色
    /// </summary>
    public class ProcessButtonColorConverter : MvxValueConverter<string, Color>
    {
        protected override Color Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value lets the parameter alone decide: "1" gives the normal color, and any
            // other non-null parameter gives the grayed-out one.
            if (value == null && parameter != null && parameter.ToString()=="1")
            {
                return new Color(Android.App.Application.Context.GetColor(Resource.Color.PrientText));
            }
            else if(value == null && parameter != null && parameter.ToString() != "1")
            {
                return new Color(Android.App.Application.Context.GetColor(Resource.Color.PrientGrayOut));
            }
            var para = parameter.ToString();

            // This is plain string equality, so value "2" with parameter "2" gives the normal
            // color and "3" with "2" gives gray.
            if(value == para)
            {
                return new Color(Android.App.Application.Context.GetColor(Resource.Color.PrientText));
            }
            else
            {
                return new Color(Android.App.Application.Context.GetColor(Resource.Color.PrientGrayOut));
            }
        }

        protected override string ConvertBack(Color value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
