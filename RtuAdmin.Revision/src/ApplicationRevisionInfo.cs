/*
 * Reports version metadata of the assembly holding the object's runtime type; file-resource fields
 * are cached at construction, while title and informational version are read from assembly
 * attributes on each access.
 */
using System.Diagnostics;
using System.Reflection;

namespace RtuAdmin.Revision {
    public class ApplicationRevisionInfo : IApplicationRevisionInfo {
        private readonly FileVersionInfo _fileVersionInfo;
        public ApplicationRevisionInfo() {
            // The snapshot taken here is reused by the file-based properties rather than reopening
            // the file.
            _fileVersionInfo = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location);
        }

        public string CompanyName { 
            get {
                return _fileVersionInfo.CompanyName;
            }
        }

        public string BrandName { 
            get {
                // The brand comes from the legal trademarks resource field.
                return _fileVersionInfo.LegalTrademarks;
            }
        }

        public string ProductName { 
            get {
                // Expects an AssemblyTitleAttribute to exist; with none, indexing [0] throws.
                return ((AssemblyTitleAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]).Title;
            }
        }

        public string FileVersion {
            get {
                return _fileVersionInfo.FileVersion;
            }
        }

        public string InformationalVersion {
            get {
                var attribute = GetType().Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute;
                return attribute.InformationalVersion;
            }
        }
    }
}
