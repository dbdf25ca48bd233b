/*
 * Holds one client access array read from a PowerShell result: its name, FQDN, site and member
 * server names. ExchangeCASArrayList creates one of these for each Get-ClientAccessArray result
 * and calls IsMember to map a server to its array's FQDN. Null name, FQDN and site values read
 * back as empty strings through the properties, and LogArrayInfo writes all four values to the
 * shared log.
 */
using System;
using System.Collections.Generic;

namespace VelteTo
{
    class ExchangeCASArrayInfo
    {
        private string name;
        private string fqdn;
        private string siteName;
        /// <summary>
        /// Starts empty, so Members and IsMember work even when the constructor receives no
        /// members.
        /// </summary>
        private List<string> members = new List<string>();

        public ExchangeCASArrayInfo(string arrayName, string arrayFqdn, string arraySiteName, Object[] arrayMembers)
        {
            name = arrayName;
            fqdn = arrayFqdn;
            siteName = arraySiteName;

            try
            {
                if (arrayMembers != null)
                {
                    // Each member is stored as its ToString text, and empty strings are skipped. A
                    // null element throws inside the loop and the catch swallows it, so members
                    // added before it are kept and the rest are dropped.
                    foreach (object member in arrayMembers)
                    {
                        string memberString = member.ToString();
                        if (memberString.Length > 0)
                            members.Add(memberString);
                    }
                }
            }
            catch
            {
                // Ignore errors.
            }
        }

        public void LogArrayInfo(string linePrefix)
        {
            Globals.LogFile.AppendLine(linePrefix + "Name:" + Name);
            Globals.LogFile.AppendLine(linePrefix + "FQDN:" + Fqdn);
            Globals.LogFile.AppendLine(linePrefix + "Site:" + SiteName);
            // Joins members with commas and no spaces. Three members give "a,b,c", and none leaves
            // nothing after "Members:".
            string membersString = "";
            foreach (string member in Members)
            {
                if (membersString.Length > 0)
                    membersString += ',';
                membersString += member;
            }
            Globals.LogFile.AppendLine(linePrefix + "Members:" + membersString);
        }

        public string Name
        {
            get
            {
                if (name == null)
                    return "";

                return name;
            }
        }

        public string Fqdn
        {
            get 
            {
                if (fqdn == null)
                    return "";
                return fqdn; 
            }
        }

        public List<string> Members
        {
            get { return members; }
        }

        public string SiteName
        {
            get
            {
                if (siteName == null)
                    return "";
                return siteName;
            }
        }

        /// <summary>
        /// Linear, case-insensitive ordinal search. A null server never matches, because
        /// string.Equals returns false for null.
        /// </summary>
        public bool IsMember(string server)
        {
            foreach (string entry in members)
            {
                if (entry.Equals(server, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            
            return false;
        }
    }
}
