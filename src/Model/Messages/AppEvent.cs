/*
 * Carries which app-wide event happened, through the MvvmCross messenger; subscribers read Event,
 * and the sender is passed to the base message.
 */
using MvvmCross.Plugin.Messenger;

namespace GenshinCompanion.Core.Model.Messages
{
    /// <summary>Published when something changes app-wide: ads removed, unlocks changed.</summary>
    public class AppEvent : MvxMessage
    {
        public enum OccuredEvent
        {
            RemoveAds,
            UnlocksChanged
        }

        public AppEvent(object sender, OccuredEvent occuredEvent) : base(sender)
        {
            Event = occuredEvent;
        }

        public OccuredEvent Event { get; }
    }
}
