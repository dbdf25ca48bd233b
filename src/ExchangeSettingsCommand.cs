/*
 * Runs the Get form of one settings cmdlet and turns each result that passes the optional filter
 * into an ExchangeSettingInfo, read through the property names the command info supplies. Load
 * clears and rebuilds the list on every call. After a failure the list is null, Count is 0 and
 * foreach yields nothing, and LastErrorMessage holds the reason. ExchangeServerList enumerates the
 * loaded settings and groups them by server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;

namespace VelteTo
{
    class ExchangeSettingsCommand : IEnumerable
    {
        private List<ExchangeSettingInfo> settingList;
        private ExchangeCommandInfo commandInfo;

        private string lastErrorMessage = "";

        public ExchangeSettingsCommand(ExchangeCommandInfo newCommandInfo)
        {
            commandInfo = newCommandInfo;
        }

        public string LastErrorMessage
        {
            get { return lastErrorMessage; }
        }

        public string DisplayName
        {
            get { return commandInfo.displayName; }
        }

        public string CommandName
        {
            get { return commandInfo.commandName; }
        }

        public int Count
        {
            get
            {
                if (settingList == null)
                    return 0;
                return settingList.Count;
            }
        }        
        
        public bool Load(PSConnection psConnection)
        {
            try
            {
                Clear();
                settingList = new List<ExchangeSettingInfo>();

                // The cmdlet name is Get- plus the command noun; a noun of OwaVirtualDirectory
                // gives Get-OwaVirtualDirectory.
                using (PSCommand psCommand = psConnection.CreateCommand("Get-" + commandInfo.commandName))
                {
                    if (!psCommand.Execute())
                        throw new Exception(psCommand.LastErrorMessage);

                    foreach (PSResultObject resultObj in psCommand)
                    {
                        // Filter result if applicable.
                        if (commandInfo.commandFilter == null || commandInfo.commandFilter(resultObj))
                        {
                            // Server, URI and identity come from the property names configured for
                            // the command, while the version always comes from the ExchangeVersion
                            // property.
                            ExchangeSettingInfo settingInfo = new ExchangeSettingInfo(commandInfo, resultObj[commandInfo.serverPropertyName], resultObj[commandInfo.uriPropertyName], resultObj[commandInfo.identityPropertyName], resultObj["ExchangeVersion"]);
                            settingList.Add(settingInfo);
                        }
                    }
                }
                // Reset only on success, so an old message does not survive a good load.
                lastErrorMessage = "";
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
                Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empties the list and then drops it, so an enumerator made earlier sees no more items.
        /// </summary>
        public void Clear()
        {
            if (settingList != null)
            {
                settingList.Clear();
                settingList = null;
            }
        }

        // For "foreach" support.
        public IEnumerator GetEnumerator()
        {
            return new ExchangeSettingInfoEnumerator(settingList);
        }

        private class ExchangeSettingInfoEnumerator : IEnumerator
        {
            private List<ExchangeSettingInfo> list;
            int position = -1;

            public ExchangeSettingInfoEnumerator(List<ExchangeSettingInfo> settingList)
            {
                list = settingList;
            }

            public bool MoveNext()
            {
                if (list == null)
                    return false;

                position++;
                // position keeps moving past the end, and Current then returns null instead of
                // throwing.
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
