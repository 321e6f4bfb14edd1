/*
 * Chooses the background drawable of a circular button from a multi-binding: the button whose
 * converter parameter equals the first bound value gets the blue oval, and any other gets the gray
 * oval.
 */
using Android.Graphics.Drawables;
using MvvmCross.Converters;
using System;
using System.Globalization;


namespace AlveLia.Droid.Converters
{
    /// <summary>
    /// CircularButtonの背景
    /// </summary>
    public class BackgroundConverter : MvxValueConverter<object[], Drawable>
    {
        protected override Drawable Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            
            // With no bound values the parameter alone decides, so "1" starts out blue and any
            // other non-null parameter starts out gray.
            if (values == null && parameter != null && parameter.ToString() == "1")
            {
                return Android.App.Application.Context.GetDrawable(Resource.Drawable.oval_blue);
            }
            else if (values == null && parameter != null && parameter.ToString() != "1")
            {
                return Android.App.Application.Context.GetDrawable(Resource.Drawable.oval_gray);
            }

            var para = parameter.ToString();
            var value = (string)values[0];

            Drawable drawable;

            // This is a string comparison of values[0] with the parameter's text: values[0] "2"
            // with parameter "2" gives blue, and "3" with "2" gives gray.
            if (value != para)
            {
                drawable = Android.App.Application.Context.GetDrawable(Resource.Drawable.oval_gray);
            }
            else
            {
                drawable = Android.App.Application.Context.GetDrawable(Resource.Drawable.oval_blue);
            }
            return drawable;
        }
        protected override object[] ConvertBack(Drawable value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
