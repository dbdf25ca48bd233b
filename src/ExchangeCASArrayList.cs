/*
 * Loads every client access array with Get-ClientAccessArray through a PSConnection and keeps them
 * for lookup by index, by member server and through foreach. Load replaces the list on each call.
 * On any failure it records the message in LastErrorMessage and sets the list to null, so Count is
 * 0, the indexer returns null and enumeration yields nothing. FindServerFqdn walks the arrays in
 * load order and returns the FQDN of the first one that lists the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteTo
{
    class ExchangeCASArrayList : System.Collections.IEnumerable
    {
        /// <summary>
        /// Null before the first Load and after Clear or a failed Load; every reader checks for
        /// that.
        /// </summary>
        private List<ExchangeCASArrayInfo> arrayList;

        private string lastErrorMessage = "";

        public string LastErrorMessage
        {
            get { return lastErrorMessage; }
        }

        public int Count
        {
            get
            {
                if (arrayList == null)
                    return 0;
                return arrayList.Count;
            }
        }        
        
        /// <summary>
        /// Returns null, not an empty string, when no array lists the server or nothing is loaded.
        /// A server listed in two arrays gets the first array's FQDN.
        /// </summary>
        public string FindServerFqdn(string server)
        {
            if (arrayList != null)
            {
                foreach (ExchangeCASArrayInfo entry in arrayList)
                {
                    if (entry.IsMember(server))
                        return entry.Fqdn;
                }
            }

            return null;
        }

        public bool Load(PSConnection psConnection)
        {
            try
            {
                // Clearing first means a failed call cannot leave arrays from an earlier load
                // mixed in with new ones.
                Clear();
                arrayList = new List<ExchangeCASArrayInfo>();

                using (PSCommand psCommand = psConnection.CreateCommand("Get-ClientAccessArray"))
                {
                    if (!psCommand.Execute())
                        throw new Exception(psCommand.LastErrorMessage);

                    foreach (PSResultObject resultObj in psCommand)
                    {                        
                        // A Members value that is not an object array makes this cast throw, and
                        // the whole Load then fails rather than skipping that one array.
                        ExchangeCASArrayInfo entryInfo = new ExchangeCASArrayInfo(resultObj["Name"], resultObj["Fqdn"], resultObj["SiteName"], (Object[])resultObj.GetValue("Members"));
                        arrayList.Add(entryInfo);
                    }
                }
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

        public void Clear()
        {
            if (arrayList != null)
            {
                arrayList.Clear();
                arrayList = null;
            }
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public ExchangeCASArrayInfo this[int index]
        {
            get
            {
                if (arrayList == null || index < 0 || index >= arrayList.Count)
                    return null;

                return arrayList[index];
            }
        }

        // For "foreach" support.
        public IEnumerator GetEnumerator()
        {
            // The enumerator keeps the list reference taken now. A later Clear or Load empties
            // that same list, so an enumeration in progress stops at its next MoveNext.
            return new ExchangeCASArrayInfoEnumerator(arrayList);
        }

        private class ExchangeCASArrayInfoEnumerator : IEnumerator
        {
            private List<ExchangeCASArrayInfo> list;
            /// <summary>
            /// Starts before the first item, so MoveNext must be called once before Current returns
            /// anything.
            /// </summary>
            int position = -1;

            public ExchangeCASArrayInfoEnumerator(List<ExchangeCASArrayInfo> settingList)
            {
                list = settingList;
            }

            public bool MoveNext()
            {
                if (list == null)
                    return false;

                position++;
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
                    // Returns null before the first MoveNext or past the end, instead of throwing.
                    if (list != null && position >= 0 && position < list.Count)
                        return list[position];
                    else
                        return null;
                }
            }
        }
    }
}
