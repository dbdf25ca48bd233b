/*
 * Describes one settings cmdlet: the noun that other code prefixes with Get- to read and Set- to
 * write, and the names of the result properties holding the server, identity and URI. It also
 * holds whether updates add Force, an optional result filter, and a more-info string stored as
 * given. The constructors differ only in which of these they take. The rest default to Server,
 * Identity and InternalUrl, with no filter and no Force. CommandOWAVirtualDirectoryFilter is a
 * ready-made filter that keeps results whose OwaVersion suits the configured version.
 */
using System;

namespace VelteTo
{
    class ExchangeCommandInfo
    {
        /// <summary>
        /// Shown to the user. It equals commandName except when the five-argument constructor is
        /// used.
        /// </summary>
        public string displayName;

        public string commandName;               // Example: "Set-OutlookAnywhere"
        public string serverPropertyName;        // Example: "Server"
        public string identityPropertyName;      // Example: "Identity"
        public string uriPropertyName;           // Example: "ExternalURL"
        public bool ignoreUpdateWarnings;        // Example: "true" to ignore Warning Check messages and continue.
        /// <summary>
        /// When null, every Get result is kept; otherwise only results for which it returns true
        /// become settings.
        /// </summary>
        public ExchangeCommandResultFilter commandFilter;       // Optional filter callback.
        public string moreInfoUrl;

        public ExchangeCommandInfo(string paramCommandName, string moreInfo)
        {
            displayName = paramCommandName;
            commandName = paramCommandName;
            serverPropertyName = "Server";
            identityPropertyName = "Identity";
            uriPropertyName = "InternalUrl";
            ignoreUpdateWarnings = false;
            commandFilter = null;
            moreInfoUrl = moreInfo;
        }

        public ExchangeCommandInfo(string paramCommandName, ExchangeCommandResultFilter filterCallback, string moreInfo)
        {
            displayName = paramCommandName;
            commandName = paramCommandName;
            serverPropertyName = "Server";
            identityPropertyName = "Identity";
            uriPropertyName = "InternalUrl";
            ignoreUpdateWarnings = false;
            commandFilter = filterCallback;
            moreInfoUrl = moreInfo;
        }

        public ExchangeCommandInfo(string paramCommandName, bool paramIgnoreUpdateWarnings, string moreInfo)
        {
            displayName = paramCommandName;
            commandName = paramCommandName;
            serverPropertyName = "Server";
            identityPropertyName = "Identity";
            uriPropertyName = "InternalUrl";
            ignoreUpdateWarnings = paramIgnoreUpdateWarnings;
            commandFilter = null;
            moreInfoUrl = moreInfo;
        }

        /// <summary>
        /// The only constructor that sets its own display name and its own server and URI property
        /// names; identity still defaults to Identity.
        /// </summary>
        public ExchangeCommandInfo(string paramCommandName, string paramServerPropertyName, string paramUriPropertyName, string paramDisplayName, string moreInfo)
        {
            displayName = paramDisplayName;
            commandName = paramCommandName;
            serverPropertyName = paramServerPropertyName;
            identityPropertyName = "Identity";
            uriPropertyName = paramUriPropertyName;
            ignoreUpdateWarnings = false;
            commandFilter = null;
            moreInfoUrl = moreInfo;
        }

        // Filter callback.
        public delegate bool ExchangeCommandResultFilter(PSResultObject resultObj);

        // Example of a custom filter.
        public static bool CommandOWAVirtualDirectoryFilter(PSResultObject resultObj)
        {
            // Reads the shared global configuration at call time, so the filter's answer depends
            // on the version set there when Load runs.
            if (Globals.exchangeConfiguration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.Exchange2007) 
            {
                if (resultObj["OwaVersion"].Equals("Exchange2007", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            else if (Globals.exchangeConfiguration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.Exchange2010 ||
                     Globals.exchangeConfiguration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.Exchange2013)
            {
                // For these two configured versions, results of either OwaVersion are kept. For
                // example, a result reporting Exchange2013 passes when the configured version is
                // Exchange2010.
                if (resultObj["OwaVersion"].Equals("Exchange2010", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (resultObj["OwaVersion"].Equals("Exchange2013", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // Any other configured version, or an OwaVersion not listed for the configured one,
            // rejects the result.
            return false;
        }
    };
}
