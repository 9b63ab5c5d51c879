// Stand-in for MvvmCross.Plugin.Messenger: typed publish/subscribe with weak or strong
// subscriptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        /// <summary>
        /// The sender is checked but not kept: this stub has no Sender property, unlike MvvmCross's
        /// MvxMessage, which exposes it.
        /// </summary>
        protected MvxMessage(object sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
        }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>
    /// Keeps the delivery action alive while the subscriber holds it; disposing unsubscribes.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        private readonly object _keepAlive;

        internal MvxSubscriptionToken(Guid id, Action unsubscribe, object keepAlive)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _keepAlive = keepAlive;
        }

        public Guid Id { get; }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
        /// <summary>Delivers the message to every live subscriber of its type; the task ends once delivered.</summary>
        Task Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Guid Id;
            public Type MessageType;
            public object Strong;
            public WeakReference<object> Weak;

            public Action<MvxMessage> Target
            {
                get
                {
                    if (Strong != null) return (Action<MvxMessage>)Strong;
                    return Weak.TryGetTarget(out var target) ? (Action<MvxMessage>)target : null;
                }
            }
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage
            => Add(deliveryAction, reference);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
            => Remove(subscriptionToken.Id);

        public Task Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Subscription> targets;
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Target == null);
                targets = _subscriptions.Where(s => s.MessageType.IsAssignableFrom(message.GetType())).ToList();
            }
            foreach (var subscription in targets)
            {
                var action = subscription.Target;
                if (action == null) continue;
                action(message);
            }
            return Task.CompletedTask;
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference) where TMessage : MvxMessage
        {
            Action<MvxMessage> action = m => deliveryAction((TMessage)m);
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                MessageType = typeof(TMessage),
                Strong = reference == MvxReference.Strong ? action : null,
                Weak = new WeakReference<object>(action)
            };
            lock (_lock) _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(subscription.Id, () => Remove(subscription.Id), action);
        }

        private void Remove(Guid id)
        {
            lock (_lock) _subscriptions.RemoveAll(s => s.Id == id);
        }
    }
}
