/*
 * Reads one settings command at a time and files each resulting setting under its server, creating
 * a server entry the first time a name appears. Repeated ReadCommandSetting calls for different
 * commands add to the same server entries, so each server gathers settings from every command read
 * so far. Lookups by name and for the local machine scan the list linearly. LastErrorMessage keeps
 * the text of the latest failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteTo
{
    /// <summary>
    /// Groups settings by server name; one entry per server, matched case-insensitively. After a
    /// failed read, Clear sets the list to null, so Count is 0 and enumeration yields nothing until
    /// the next read starts a new list.
    /// </summary>
    class ExchangeServerList : IEnumerable
    {
        private List<ExchangeServerInfo> serverList = new List<ExchangeServerInfo>();
        private string lastErrorMessage = "";
        // Read the settings for a specified Exchange command.
        public bool ReadCommandSetting(PSConnection psConnection, ExchangeCommandInfo commandInfo)
        {
            try
            {
                // A new command wrapper on each call, so nothing from a previous command's read is
                // reused.
                ExchangeSettingsCommand settingsCmdInfo = new ExchangeSettingsCommand(commandInfo);
                if (serverList == null)
                    serverList = new List<ExchangeServerInfo>();

                // A failed read throws to the catch, which discards every server gathered so far,
                // including those from earlier successful commands.
                if (!settingsCmdInfo.Load(psConnection))
                    throw new Exception(settingsCmdInfo.LastErrorMessage);

                foreach (ExchangeSettingInfo settingInfo in settingsCmdInfo)
                {
                    // Uses this class's name indexer, so server names that differ only in case
                    // share one entry. A setting with no server name is filed under a server with
                    // an empty name.
                    ExchangeServerInfo serverInfo = this[settingInfo.Server];
                    if (serverInfo == null)
                    {
                        serverInfo = new ExchangeServerInfo(settingInfo.Server);
                        serverList.Add(serverInfo);
                    }

                    // Settings are appended in result order. Reading the same command twice adds
                    // its settings twice.
                    serverInfo.SettingsList.Add(settingInfo);
                }
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
                Clear();
                return false;
            }

            return true;
        }

        public string LastErrorMessage
        {
            get { return lastErrorMessage; }
        }

        /// <summary>
        /// Sets the list to null rather than only emptying it; the next ReadCommandSetting starts a
        /// new one.
        /// </summary>
        public void Clear()
        {
            if (serverList != null)
            {
                serverList.Clear();
                serverList = null;
            }
        }

        public int Count
        {
            get 
            {
                if (serverList == null)
                    return 0;
                return serverList.Count; 
            }
        }

        /// <summary>
        /// Returns the first entry whose name matches, ignoring case, or null; a null name never
        /// matches.
        /// </summary>
        public ExchangeServerInfo this[string name]
        {
            get 
            {
                if (serverList != null)
                {
                    foreach (ExchangeServerInfo entry in serverList)
                    {
                        if (entry.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                            return entry;
                    }
                }

                // Not found.
                return null;
            }        
        }

        public ExchangeServerInfo LocalMachineServerInfo
        {
            get
            {
                if (serverList != null)
                {
                    foreach (ExchangeServerInfo entry in serverList)
                    {
                        // The first server whose name equals the local computer name; null if
                        // there is none or after Clear.
                        if (entry.IsLocalMachine)
                            return entry;
                    }
                }

                // Not found.
                return null;
            }
        }

        // For "foreach" support.
        public IEnumerator GetEnumerator()
        {
            // Takes the list reference as it is now; a null list gives an enumerator that yields
            // nothing.
            return new ServerListEnumerator(serverList);
        }
        
        private class ServerListEnumerator : IEnumerator
        {
            private List<ExchangeServerInfo> list;
            int position = -1;

            public ServerListEnumerator(List<ExchangeServerInfo> resultList)
            {
                list = resultList;
            }
            
            public bool MoveNext()
            {
                if (list == null)
                    return false;

                position++;
                // position keeps moving past the end; Reset puts it back before the first item.
                return (position < list.Count);
            }
            
            public void Reset()
            {
                position = -1;
            }
            
            public Object Current
            {
                get
                {
                    if (list != null && position >= 0 && position < list.Count)
                        return list[position];
                    else
                        return null;
                }
            }
        }

    }
}
