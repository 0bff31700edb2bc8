// ReSharper disable DoNotCallOverridableMethodsInConstructor

namespace RtuAdmin.App.Framework.Config
{
    using System;
    using System.Configuration;
    using System.IO;
    using Exceptions;
    using global::Zalnemex.Utilities.Logging;
    using Utilities;

    /// <remarks>
    /// Warning: This class is not thread-safe.
    /// </remarks>
    public class FtaUserConfiguration : IUserConfiguration, IDisposable
    {
        private readonly ILogger _logger;
        private readonly System.Configuration.Configuration _config;
        /// <summary>
        /// Counts live instances process-wide; the constructor raises it before checking and
        /// Dispose lowers it, so construction succeeds only when the count was zero beforehand.
        /// </summary>
        private static int _instanceCount;


        public FtaUserConfiguration(ILogger logger)
        {
            if (++_instanceCount != 1)
            {
                throw new RtuAdminException("Roaming configuration is a singleton.");
            }

            // Log entries from this class go to a child logger named "FtaConfig".
            _logger = logger.GetChild("FtaConfig");
            var configFileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = System.IO.Path.Combine(new ApplicationFolders().VersionedProductDataFolder, "FtaUser.config")
            };
            // Maps the exe configuration onto FtaUser.config in the versioned product data folder;
            // ConfigurationUserLevel.None makes that file the configuration itself, with no
            // per-user layer on top.
            _config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
        }


        public T GetSection<T>(string name) where T : ConfigurationSection, new()
        {
            try
            {
                // The as-cast yields null both when the section is missing and when a section of
                // another type has this name; in the second case Add throws on the duplicate name,
                // so the catch logs it and null is returned.
                var section = _config.Sections.Get(name) as T;
                if (section == null)
                {
                    section = new T();
                    // The new default section is only held in memory until Save writes it.
                    _config.Sections.Add(name, section);
                }
                return section;
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception thrown while loading user configuration section.", e);
                return null;
            }
        }


        public string Path
        {
            get { return _config.FilePath; }
        }


        public void Save()
        {
            try
            {
                // Full mode writes every property, not only modified ones; a failure is logged and
                // swallowed, so callers cannot tell that the file was not written.
                _config.Save(ConfigurationSaveMode.Full);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception thrown while saving user configuration.", e);
            }
        }


        public void Clear()
        {
            // Only the in-memory sections are removed; the file changes on the next Save.
            _config.Sections.Clear();
        }


        #region Interface Members: IDisposable

        public void Dispose()
        {
            _instanceCount--;
        }
        #endregion
    }
}
