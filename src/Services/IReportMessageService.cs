using System;
using Mapsui;

namespace GenshinCompanion.Core.Services
{
    /// <summary>A user's report about a place on the map.</summary>
    public class ReportEventArgs : EventArgs
    {
        public enum ReportType
        {
            /// <summary>The teleporter there is dormant.</summary>
            DormantLocation,
            /// <summary>The teleporter there works again.</summary>
            UndormantLocation,
            /// <summary>There is no teleporter there.</summary>
            NotPresent
        }

        public ReportEventArgs(ReportType type, MPoint position)
        {
            Type = type;
            Position = position;
        }

        public ReportType Type { get; }

        /// <summary>The place reported, in the map's coordinates (longitude, latitude).</summary>
        public MPoint Position { get; }
    }

    /// <summary>Carries the user's map reports to whoever handles them.</summary>
    public interface IReportMessageService
    {
        event Action<ReportEventArgs> ReportReceived;

        /// <summary>Raises <see cref="ReportReceived"/> with the report.</summary>
        void Report(ReportEventArgs report);
    }
}
