// Stands in for MvvmCross data binding: local:MvxBind, source paths through converters to targets, the binding context.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext;

// "Target Path" or "Target Converter(Path1, Path2), ConverterParameter=x"
public class MvxBindingDescription
{
    public string TargetName, ConverterName, ConverterParameter;
    public string[] SourcePaths;

    public static IEnumerable<MvxBindingDescription> Parse(string text)
    {
        foreach (var clause in text.Split(';').Select(c => c.Trim()).Where(c => c != ""))
        {
            var m = Regex.Match(clause, @"^(\S+)\s*(.*)$", RegexOptions.Singleline);
            // Only the target, one converter call and ConverterParameter are read; other keys such
            // as Mode or FallbackValue are dropped, though MvvmCross honors them.
            var parts = Regex.Split(m.Groups[2].Value, @",(?![^(]*\))").Select(p => p.Trim()).ToArray();
            var call = Regex.Match(parts[0], @"^(\w+)\((.*)\)$", RegexOptions.Singleline);
            yield return new MvxBindingDescription
            {
                TargetName = m.Groups[1].Value,
                ConverterName = call.Success ? call.Groups[1].Value : null,
                SourcePaths = call.Success ? call.Groups[2].Value.Split(',').Select(p => p.Trim()).ToArray() : new[] { parts[0] },
                ConverterParameter = parts.Skip(1).Select(p => p.Split('=', 2)).Where(o => o[0].Trim() == "ConverterParameter")
                    .Select(o => o[1].Trim().Trim('\'', '"')).FirstOrDefault()
            };
        }
    }
}

// source paths (watched on every step) through the converter (several values as object[]) to the target
public class MvxFullBinding : IDisposable
{
    static readonly object Unset = new();
    readonly MvxBindingDescription _description;
    readonly IMvxTargetBinding _target;
    readonly IMvxValueConverter _converter;
    readonly List<Action> _unhooks = new();
    object _source;
    bool _live;

    public MvxFullBinding(MvxBindingDescription description, IMvxTargetBinding target, IMvxValueConverter converter)
    {
        _description = description;
        _target = target;
        _converter = converter;
    }

    public void SetSource(object dataContext)
    {
        _source = dataContext;
        Update();
    }

    /// <summary>
    /// Values flow only from source to target: nothing watches the view, so there is no two-way
    /// binding as MvvmCross gives for EditText Text.
    /// </summary>
    void Update()
    {
        Dispose();
        _live = true;
        var values = _description.SourcePaths.Select(Walk).ToArray();
        if (values.Contains(Unset))
            return;
        object value = values.Length == 1 ? values[0] : values;
        _target.SetValue(_converter == null ? value : _converter.Convert(value, typeof(object), _description.ConverterParameter, CultureInfo.CurrentUICulture));
    }

    object Walk(string path)
    {
        var o = _source;
        foreach (var name in path == "." || path == "" ? new string[0] : path.Split('.'))
        {
            if (o is INotifyPropertyChanged n)
            {
                PropertyChangedEventHandler h = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        MvxMainThread.Run(() => { if (_live) Update(); });
                };
                n.PropertyChanged += h;
                _unhooks.Add(() => n.PropertyChanged -= h);
            }
            var p = o?.GetType().GetProperties().FirstOrDefault(x => x.Name == name);
            if (p == null)
            {
                if (o != null)
                    Console.Error.WriteLine($"MvxBind: {o.GetType().Name} has no property {name}");
                return Unset;
            }
            o = p.GetValue(o);
        }
        return o;
    }

    public void Dispose()
    {
        _live = false;
        _unhooks.ForEach(u => u());
        _unhooks.Clear();
    }
}

public interface IMvxBindingContextOwner
{
    MvxTaskBasedBindingContext BindingContext { get; }
}

public class MvxTaskBasedBindingContext : IDisposable
{
    const string ResAuto = "http://schemas.android.com/apk/res-auto";
    readonly List<MvxFullBinding> _bindings = new();
    readonly List<IDisposable> _owned = new();
    object _dataContext;

    public object DataContext
    {
        get => _dataContext;
        set
        {
            _dataContext = value;
            _bindings.ForEach(b => b.SetSource(value));
        }
    }

    internal void Own(IDisposable child) => _owned.Add(child);

    public void Dispose()
    {
        _bindings.ForEach(b => b.Dispose());
        _bindings.Clear();
        _owned.ForEach(o => o.Dispose());
        _owned.Clear();
    }

    public View BindingInflate(LayoutInflater inflater, int layoutId, ViewGroup root, bool attachToRoot)
    {
        var found = new List<(View, string)>();
        var previous = inflater.ViewCreated;
        inflater.ViewCreated = (v, attrs) =>
        {
            if (v is IMvxBindingContextOwner owner)
                Own(owner.BindingContext);
            if (attrs.GetAttributeValue(ResAuto, "MvxBind") is string bind)
                found.Add((v, bind));
        };
        var view = inflater.Inflate(layoutId, root, attachToRoot);
        inflater.ViewCreated = previous;
        foreach (var (v, bind) in found)
        {
            foreach (var d in MvxBindingDescription.Parse(bind))
            {
                var target = Mvx.IoCProvider.Resolve<IMvxTargetBindingFactoryRegistry>().CreateBinding(v, d.TargetName);
                var converter = d.ConverterName == null ? null : Mvx.IoCProvider.Resolve<IMvxValueConverterLookup>().Find(d.ConverterName);
                if (target == null || converter == null && d.ConverterName != null)
                {
                    Console.Error.WriteLine($"MvxBind: cannot bind \"{bind}\" on {v.GetType().Name}");
                    continue;
                }
                var binding = new MvxFullBinding(d, target, converter);
                _bindings.Add(binding);
                binding.SetSource(_dataContext);
            }
        }
        return view;
    }

    // local:MvxTemplate="@layout/name" -> id
    internal static int LayoutId(Context context, IAttributeSet attrs, string name)
    {
        var value = attrs.GetAttributeValue(ResAuto, name);
        return value == null ? 0 : context.Resources.GetIdentifier(value.Substring(value.IndexOf('/') + 1), "layout", context.PackageName);
    }
}
