/*
 * Shows a given IReport; it is the counterpart to IReport.Show.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IReportPresenter
    {
        void Show(IReport report);
    }
}
