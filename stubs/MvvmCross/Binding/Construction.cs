// Stands in for MvvmCross's target bindings and their registry (filled by the setup's FillTargetFactories).
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platforms.Android.Binding.Target;

namespace MvvmCross.Binding.Bindings.Target.Construction;

/// <summary>
/// Unlike MvvmCross's interface, which also has TargetType, DefaultMode, SubscribeToEvents and
/// ValueChanged, this stub binding only takes values through SetValue.
/// </summary>
public interface IMvxTargetBinding
{
    void SetValue(object value);
}

public interface IMvxTargetBindingFactory
{
    IMvxTargetBinding CreateBinding(object target, string targetName);
}

public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
{
    void RegisterFactory(IMvxTargetBindingFactory factory);
}

public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
{
    readonly List<IMvxTargetBindingFactory> _factories = new();

    public void RegisterFactory(IMvxTargetBindingFactory factory) => _factories.Add(factory);

    public IMvxTargetBinding CreateBinding(object target, string targetName)
        => _factories.Select(f => f.CreateBinding(target, targetName)).FirstOrDefault(b => b != null) ?? MvxViewTargetBinding.Create(target, targetName);
}

public class MvxCustomBindingFactory<TView> : IMvxTargetBindingFactory where TView : class
{
    readonly string _name;
    readonly Func<TView, IMvxTargetBinding> _create;

    public MvxCustomBindingFactory(string targetName, Func<TView, IMvxTargetBinding> create)
    {
        _name = targetName;
        _create = create;
    }

    public IMvxTargetBinding CreateBinding(object target, string targetName) => targetName == _name && target is TView view ? _create(view) : null;
}
