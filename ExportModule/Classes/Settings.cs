using log4net.Config;
using log4net;
using ExportModule.Properties;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Configuration;

namespace ExportModule.Classes
{
    /// <summary>
    /// Have All the user defined application settings
    /// </summary>
    public static class Settings
    {

        #region Variable  
        /// <summary>
        /// This variable is used
        /// to Locad Application Settings From app.config 
        /// </summary>
        public static KeyValueConfigurationCollection m_keyValueCollection = null;

        #endregion Variable
        
      
        /// <summary>
        /// Runs once, the first time any member of this class is used. It encrypts the appSettings
        /// section on disk if needed, then loads the decrypted values into memory.
        /// </summary>
        static Settings()
        {
            // Starts with an empty collection. If decryption fails, GetSettingValue finds a count
            // of zero and returns null for every key.
            m_keyValueCollection = new KeyValueConfigurationCollection();

            // Encrypting first means a config file shipped in plain text is protected after the
            // first run. If the file cannot be written, the failure is swallowed and loading still
            // goes ahead.
            encryptConfigSection("appSettings");
            // Decrypt And load Configuration section
            decryptConfigSection("appSettings");
           
        }

        /// <summary>
        /// This Method is Used To Get Setting Value from key name 
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns>string</returns>
        public static string GetSettingValue(string keyName)
        {
            // Returns null when no settings were loaded, when the key is missing (its entry is
            // null and the access throws), or when the config cannot be opened.
            string value = null;
            try
            {
                // Open the exe configuration file
                Configuration config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                ConfigurationSection config_section = config.GetSection("appSettings");

                // The unprotect call below changes only the section object opened here. The value
                // is always read from the collection loaded at startup.
                if (m_keyValueCollection.Count > 0)
                {
                    if (config_section.SectionInformation.IsProtected)
                        config_section.SectionInformation.UnprotectSection();
                    value = m_keyValueCollection[keyName].Value;
                }
            }
            catch (Exception exception)
            {

            }
            return value;
        }

        /// <summary>
        /// This method is Used To Encrypted Config using Windows key 
        /// </summary>
        /// <param name="p_strSectName"></param>
        /// <returns></returns>
        public static bool encryptConfigSection(string p_strSectName)
        {
            // Returns false on any failure, such as a missing section or a read-only config file,
            // and gives no other detail.
            try
            {
                // Open the exe configuration file of Export Report
                Configuration config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                ConfigurationSection config_section = config.GetSection(p_strSectName);
                // Encrypt When decrypted.
                if (config_section.SectionInformation.IsProtected == false)
                {
                    // This provider uses Windows data protection. A file encrypted this way can
                    // normally be decrypted only on the same machine, or for the same user,
                    // depending on how the provider is configured.
                    config_section.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                    // ForceSave makes Save write the section even though none of its values
                    // changed.
                    config_section.SectionInformation.ForceSave = true;
                    config.Save();
                }
            }
            catch (Exception exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method is Used To Decrypt Config using Windows key 
        /// </summary>
        /// <param name="p_strSectName"></param>
        /// <returns>bool True or false</returns>
        public static bool decryptConfigSection(string p_strSectName)
        {
            // Decrypts only in memory. Save is never called, so the file on disk stays encrypted.
            try
            {
                // Open the exe configuration file of Export Report
                Configuration config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                ConfigurationSection config_section = config.GetSection(p_strSectName);

                // Decrypt When Encrypted.
                if (config_section.SectionInformation.IsProtected)
                    config_section.SectionInformation.UnprotectSection();
                // The loaded collection belongs to this Configuration object, so it holds the
                // decrypted values for as long as the class is in use.
                m_keyValueCollection = config.AppSettings.Settings;

            }
            catch (Exception exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method is Used To Decrypt Config using Windows key 
        /// </summary>
        /// <param name="p_strSectName"></param>
        /// <param name="p_strExecutablePath"></param>
        /// <returns>bool True or false</returns>
        public static bool decryptConfigSection(string p_strSectName, string p_strExecutablePath)
        {
            try
            {
                // Same as the overload above, but reads the config of the executable at the given
                // path instead of the current one.
                Configuration config = ConfigurationManager.OpenExeConfiguration(p_strExecutablePath);

                ConfigurationSection config_section = config.GetSection(p_strSectName);
                // Decrypt When Encrypted.
                if (config_section.SectionInformation.IsProtected)
                    config_section.SectionInformation.UnprotectSection();
                m_keyValueCollection = config.AppSettings.Settings;

            }
            catch (Exception exception)
            {
                return false;
            }
            return true;
        }
    }
}
