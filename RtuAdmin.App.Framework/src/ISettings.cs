/*
 * The last service report path, readable and writable; Save writes the settings.
 */
namespace RtuAdmin.App.Framework
{
    public interface ISettings
    {
        string PreviousServiceReportPath { get; set; }
        void Save();
    }
}
