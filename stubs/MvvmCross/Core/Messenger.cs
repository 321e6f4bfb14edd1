// Stands in for the MvvmCross Messenger plugin: messages, subscriptions by token, delivery on the main thread.
using System;
using System.Collections.Generic;

namespace MvvmCross.Plugin.Messenger;

public abstract class MvxMessage
{
    protected MvxMessage(object sender) => Sender = sender;

    public object Sender { get; }
}

public sealed class MvxSubscriptionToken : IDisposable
{
    readonly Action _dispose;

    internal MvxSubscriptionToken(Action dispose) => _dispose = dispose;

    public void Dispose() => _dispose();
}

// here every subscription is held until its token is disposed, whichever reference is asked for
public enum MvxReference { Weak, Strong }

public interface IMvxMessenger
{
    MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
    MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage;
    void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
}

public class MvxMessengerHub : IMvxMessenger
{
    readonly List<Subscription> _subscriptions = new();

    /// <summary>
    /// MvvmCross's Subscribe also takes a reference kind and a tag; this one takes neither, though
    /// it likewise delivers on the publishing thread.
    /// </summary>
    public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        => Add(typeof(TMessage), m => deliveryAction((TMessage)m), false);

    public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage
        => Add(typeof(TMessage), m => deliveryAction((TMessage)m), true);

    public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
    {
        List<Subscription> found;
        lock (_subscriptions)
            found = _subscriptions.FindAll(s => s.Type == message.GetType());
        foreach (var s in found)
        {
            if (s.OnMainThread)
                MvxMainThread.Run(() => s.Action?.Invoke(message));
            else
                s.Action?.Invoke(message);
        }
    }

    MvxSubscriptionToken Add(Type type, Action<object> action, bool onMainThread)
    {
        var s = new Subscription { Type = type, Action = action, OnMainThread = onMainThread };
        lock (_subscriptions)
            _subscriptions.Add(s);
        return new MvxSubscriptionToken(() =>
        {
            s.Action = null;
            lock (_subscriptions)
                _subscriptions.Remove(s);
        });
    }

    class Subscription
    {
        public Type Type;
        public volatile Action<object> Action;
        public bool OnMainThread;
    }
}
