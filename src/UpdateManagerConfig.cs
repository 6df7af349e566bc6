using System;
using System.Collections.Specialized;
using System.Configuration;
using MPhoto.Utilities;

namespace UpdateManager
{
    /// <summary>
    /// ReadLocalConfig must return true first, since the other methods use m_Settings without a
    /// null check.
    /// </summary>
    internal class UpdateManagerConfig
    {
        #region Consts

        private const string CFG_SERVER = "FtpServer";
        private const string CFG_PORT = "FtpPort";
        private const string CFG_USER_NAME = "FtpUserName";
        private const string CFG_PASSWORD = "FtpPassword";

        #endregion

        #region Members

        private NameValueCollection m_Settings;
        private string m_LastError = string.Empty;

        #endregion

        #region Operations

        // The settings are the appSettings of the program's own config file, UpdateManager.exe.config
        public bool ReadLocalConfig()
        {
            try
            {
                m_Settings = ConfigurationManager.AppSettings;
            }
            catch (ConfigurationErrorsException e)
            {
                m_LastError = e.Message;
                return false;
            }

            // Only presence is checked here. An empty user name or password passes, and an empty
            // server is left to ValidateConfig.
            foreach (string Key in new string[] { CFG_SERVER, CFG_PORT, CFG_USER_NAME, CFG_PASSWORD })
            {
                if (m_Settings[Key] == null)
                {
                    m_LastError = "The setting " + Key + " is missing from " +
                        AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    return false;
                }
            }

            return true;
        }

        public bool ValidateConfig()
        {
            if (m_Settings[CFG_SERVER].Trim() == string.Empty)
            {
                m_LastError = "The setting " + CFG_SERVER + " is empty";
                return false;
            }

            int Port;
            // TryParse rejects text like "21x", and the range keeps the port to 1 to 65535.
            if ((int.TryParse(m_Settings[CFG_PORT], out Port) == false) || (Port < 1) || (Port > 65535))
            {
                m_LastError = "The setting " + CFG_PORT + " is not a port number: " + m_Settings[CFG_PORT];
                return false;
            }

            return true;
        }

        public string GetLastError()
        {
            return m_LastError;
        }

        public FTPSettings GetFTPSettings()
        {
            FTPSettings Settings = new FTPSettings();
            Settings.Server = m_Settings[CFG_SERVER].Trim();
            // Once ValidateConfig has passed, int.Parse cannot throw here.
            Settings.Port = int.Parse(m_Settings[CFG_PORT]);
            Settings.UserName = m_Settings[CFG_USER_NAME];
            Settings.Password = m_Settings[CFG_PASSWORD];
            return Settings;
        }

        #endregion
    }
}
