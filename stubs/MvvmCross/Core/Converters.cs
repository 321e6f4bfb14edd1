// Stands in for MvvmCross value converters and their lookup by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace MvvmCross.Converters;

public interface IMvxValueConverter
{
    /// <summary>
    /// MvvmCross's interface also declares ConvertBack; this stub has only Convert, so the
    /// ConvertBack below is never reached through the interface.
    /// </summary>
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
}

public interface IMvxValueConverterLookup
{
    IMvxValueConverter Find(string converterName);
}

public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => Convert(value is TFrom from ? from : default, targetType, parameter, culture);

    protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

    protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

public class MvxValueConverterRegistry : IMvxValueConverterLookup
{
    readonly Dictionary<string, IMvxValueConverter> _converters = new();

    public IMvxValueConverter Find(string converterName) => _converters.TryGetValue(converterName, out var c) ? c : null;

    public void Fill(IEnumerable<Assembly> assemblies)
    {
        foreach (var t in assemblies.Distinct().SelectMany(a => a.GetTypes()))
            if (typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                _converters[Regex.Replace(t.Name, "(Value)?Converter$", "")] = (IMvxValueConverter)Activator.CreateInstance(t);
    }
}
