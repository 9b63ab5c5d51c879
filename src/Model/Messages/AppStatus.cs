using MvvmCross.Plugin.Messenger;

namespace GenshinCompanion.Core.Model.Messages
{
    /// <summary>Published when the app starts, goes to sleep or resumes.</summary>
    public class AppStatus : MvxMessage
    {
        public enum StatusChange
        {
            Start,
            Sleep,
            Resume
        }

        public AppStatus(object sender, StatusChange status) : base(sender)
        {
            Status = status;
        }

        public StatusChange Status { get; }
    }
}
