/*
 * Passes each report straight to the current ReportReceived subscribers; with none, it is dropped.
 */
using System;

namespace GenshinCompanion.Core.Services
{
    public class ReportMessageService : IReportMessageService
    {
        public event Action<ReportEventArgs> ReportReceived;

        public void Report(ReportEventArgs report) => ReportReceived?.Invoke(report);
    }
}
