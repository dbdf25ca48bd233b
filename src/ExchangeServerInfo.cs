/*
 * Groups the settings read for one server and carries a certificate object for it.
 * ExchangeServerList creates it the first time a server name appears and appends each setting for
 * that server. The string indexer then finds a setting by command name, and BuildNewUri points
 * every setting's new URI at a given hostname.
 */
using System;
using System.Collections.Generic;

namespace VelteTo
{
    class ExchangeServerInfo
    {
        private string name;
        private List<ExchangeSettingInfo> settingsList;
        private ExchangeCertificate certificate;

        private string lastErrorMessage = "";

        public ExchangeServerInfo(string serverName)
        {
            name = serverName;
            settingsList = new List<ExchangeSettingInfo>();
            certificate = new ExchangeCertificate();
        }

        /// <summary>
        /// Settings and SettingsList return the same list instance, so anything added through one
        /// is seen through the other.
        /// </summary>
        public List<ExchangeSettingInfo> Settings
        {
            get { return settingsList; }
        }

        public string LastErrorMessage
        {
            get { return lastErrorMessage; }
        }

        public string Name
        {
            get { return name; }
        }

        public List<ExchangeSettingInfo> SettingsList
        {
            get { return settingsList; }
        }

        public bool IsLocalMachine
        {
            // Compares against the local computer name, ignoring case. A fully qualified name is
            // longer than that short name, so it never matches.
            get { return Name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase); }
        }

        public ExchangeCertificate Certificate
        {
            get { return certificate; }
        }

        public ExchangeSettingInfo this[string settingName]
        {
            get
            {
                foreach (ExchangeSettingInfo entry in settingsList)
                {
                    // Only the first setting with this command name is checked. If its Uri is
                    // empty, the loop breaks and null is returned, even if a later setting for the
                    // same command has a URI.
                    if (entry.CommandName.Equals(settingName, StringComparison.OrdinalIgnoreCase))
                    {
                        // There must be a URI available for this setting to qualify as found.
                        if (!string.IsNullOrEmpty(entry.Uri))
                        {
                            return entry;
                        }
                        break;
                    }
                }

                // Not found.
                return null;
            }
        }

        public bool BuildNewUri(string newHostname)
        {
            try
            {
                // Applies the same hostname to every setting, in list order.
                foreach (ExchangeSettingInfo entry in settingsList)
                {
                    entry.BuildNewUri(newHostname);
                }
                lastErrorMessage = "";
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
                return false;
            }
            return true;
        }
    }


}
