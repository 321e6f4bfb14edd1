// Stands in for MvvmCross's Android target bindings: MvxAndroidTargetBinding and the built-in view targets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.UI;

namespace MvvmCross.Platforms.Android.Binding.Target;

public abstract class MvxAndroidTargetBinding<TTarget, TValue> : IMvxTargetBinding where TTarget : class
{
    protected MvxAndroidTargetBinding(TTarget target) => Target = target;

    protected TTarget Target { get; }

    // MvvmCross's IMvxAndroidGlobals: here the application context (whose ApplicationContext is itself)
    protected Context AndroidGlobals => Application.Context;

    public void SetValue(object value) => SetValueImpl(Target, value is TValue v ? v : default);

    protected abstract void SetValueImpl(TTarget target, TValue value);
}

// Click, Visible/Hidden, Bitmap, else a property or a Set<Name> method of the view
public class MvxViewTargetBinding : IMvxTargetBinding
{
    readonly object _target;
    readonly string _name;
    ICommand _command;

    MvxViewTargetBinding(object target, string name)
    {
        _target = target;
        _name = name;
        if (name == "Click")
            ((View)target).Click += (s, e) =>
            {
                // CanExecuteChanged is not watched and the view's Enabled state is not set from
                // CanExecute, as MvvmCross's click binding does.
                if (_command != null && _command.CanExecute(null))
                    _command.Execute(null);
            };
    }

    public static IMvxTargetBinding Create(object target, string name)
    {
        name = name == "Bitmap" ? "ImageBitmap" : name;
        var known = name == "Click" || name == "Visible" || name == "Hidden" || Property(target, name) != null || Setters(target, name).Any();
        return known ? new MvxViewTargetBinding(target, name) : null;
    }

    public void SetValue(object value)
    {
        if (_name == "Click")
            _command = value as ICommand;
        else if (_name == "Visible" || _name == "Hidden")
            ((View)_target).Visibility = (value is true) == (_name == "Visible") ? ViewStates.Visible : ViewStates.Gone;
        else if (Property(_target, _name) is PropertyInfo p)
            p.SetValue(_target, Coerce(value, p.PropertyType));
        else
            foreach (var m in Setters(_target, _name))
            {
                var t = m.GetParameters()[0].ParameterType;
                var v = Coerce(value, t);
                if (v == null ? !t.IsValueType : t.IsInstanceOfType(v))
                {
                    m.Invoke(_target, new[] { v });
                    return;
                }
            }
    }

    static PropertyInfo Property(object target, string name) => target.GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.CanWrite);

    static IEnumerable<MethodInfo> Setters(object target, string name)
        => target.GetType().GetMethods().Where(m => m.Name == "Set" + name && m.GetParameters().Length == 1);

    static object Coerce(object v, Type t)
    {
        if (v == null || t.IsInstanceOfType(v))
            return v;
        if (t == typeof(ViewStates) && v is bool b)
            return b ? ViewStates.Visible : ViewStates.Gone;
        if (t == typeof(ViewStates) && v is MvxVisibility m)
            return m == MvxVisibility.Visible ? ViewStates.Visible : m == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
        if (t == typeof(Color) && v is int argb)
            return new Color(argb);
        if (t == typeof(string))
            return v.ToString();
        return v is IConvertible && t.IsPrimitive ? Convert.ChangeType(v, t) : v;
    }
}
