// Stands in for MvvmCross's IoC container and its property injector.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.IoC;

public interface IMvxIoCProvider
{
    void RegisterSingleton<T>(T instance);
    void RegisterSingleton<T>(Func<T> factory);
    void RegisterType<TFrom, TTo>() where TTo : TFrom;
    T Resolve<T>();
    bool TryResolve<T>(out T resolved);
    bool CanResolve<T>();
    object IoCConstruct(Type type);
    T IoCConstruct<T>();
}

public class MvxIoCProvider : IMvxIoCProvider
{
    readonly Dictionary<Type, Func<object>> _factories = new();

    public void RegisterSingleton<T>(T instance) => Set(typeof(T), () => instance);

    public void RegisterSingleton<T>(Func<T> factory)
    {
        var lazy = new Lazy<T>(factory);
        Set(typeof(T), () => lazy.Value);
    }

    public void RegisterType<TFrom, TTo>() where TTo : TFrom => Set(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
    public T Resolve<T>() => (T)Resolve(typeof(T));
    public bool CanResolve<T>() => Find(typeof(T)) != null;
    public T IoCConstruct<T>() => (T)IoCConstruct(typeof(T));

    public bool TryResolve<T>(out T resolved)
    {
        resolved = CanResolve<T>() ? Resolve<T>() : default;
        return resolved != null;
    }

    public object IoCConstruct(Type type)
    {
        var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        var obj = ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        // This stub always fills settable, still-null interface properties, while MvvmCross
        // injects into properties only when its options turn that on.
        new MvxPropertyInjector().Inject(obj, this);
        return obj;
    }

    /// <summary>
    /// MvvmCross throws its own resolve exception here rather than InvalidOperationException.
    /// </summary>
    internal object Resolve(Type type) => (Find(type) ?? throw new InvalidOperationException("Mvx: nothing registered for " + type))();

    internal Func<object> Find(Type type)
    {
        lock (_factories)
            return _factories.GetValueOrDefault(type);
    }

    void Set(Type type, Func<object> factory)
    {
        lock (_factories)
            _factories[type] = factory;
    }
}

public class MvxPropertyInjector
{
    [Obsolete("Used by IoCConstruct")]
    public MvxPropertyInjector() { }

    public void Inject(object target, MvxIoCProvider ioc)
    {
        foreach (var p in target.GetType().GetProperties().Where(p => p.PropertyType.IsInterface && p.GetSetMethod() != null && ioc.Find(p.PropertyType) != null))
            if (p.GetValue(target) == null)
                p.SetValue(target, ioc.Resolve(p.PropertyType));
    }
}
