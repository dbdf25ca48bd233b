/*
 * Holds one server's value for one URI setting: the identity and URI read by the Get cmdlet, the
 * parsed hostname, and a new URI built for a replacement hostname. BuildNewUri computes NewUri.
 * UpdateUri then writes it with the Set cmdlet, and RollbackUri writes the original URI back;
 * NewUriApplied records which of the two was written last. BuildScript emits the same Set command
 * as text. UpdateUri, RollbackUri and BuildScript each refuse to run while UpdateEnabled is false.
 * Every method here that can fail records the failure in LastErrorMessage instead of throwing.
 */
using System;
using System.Text;

namespace VelteTo
{
    class ExchangeSettingInfo
    {
        private ExchangeCommandInfo commandInfo;

        /// <summary>
        /// Parsed once from the ExchangeVersion result text in the constructor; here it is only
        /// logged and read back.
        /// </summary>
        ExchangeConfiguration.ExchangeVersions exchangeVersion;
        private bool newUriApplied;

        private string server = "";
        private string uri = "";
        private string identity = "";

        /// <summary>
        /// Set only by failures. A later successful call leaves the earlier message in place.
        /// </summary>
        private string lastErrorMessage = "";
        private string newUri = "";
        private string hostname = "";
        private string newHostname = "";
        private bool updateEnabled = true;

        public ExchangeSettingInfo(ExchangeCommandInfo newCommandInfo, string serverName, string originalUri, string serverIdentity, string exchangeVersionInfo)
        {
            commandInfo = newCommandInfo;
            server = serverName;
            uri = originalUri;
            identity = serverIdentity;
            // NewUri starts equal to the original, so a script or update made before BuildNewUri
            // writes back the unchanged URI.
            newUri = originalUri;

            exchangeVersion = ExchangeConfiguration.ParseExchangeVersion(exchangeVersionInfo);

            // If the URI does not parse, hostname stays empty and no error is recorded.
            UriParser uriParser = new UriParser();
            if (uriParser.Parse(originalUri))
            {
                hostname = uriParser.Hostname;
            }
        }

        public ExchangeCommandInfo CommandInfo
        {
            get { return commandInfo; }
        }

        public void LogSettingInfo(string linePrefix)
        {
            // Writes one comma-separated line: server and command, then identity and URI each
            // labelled with its property name, then the version name.
            Globals.LogFile.AppendLine(linePrefix + string.Format("{0},{1},{2}:{3},{4}:{5},Exchange Version:{6}", Server, CommandName, commandInfo.identityPropertyName, Identity, commandInfo.uriPropertyName, Uri, ExchangeConfiguration.GetExchangeVersionName(exchangeVersion)));
        }

        /// <summary>
        /// A setting with an empty URI counts as disabled, and UpdateEnabled then reports false
        /// whatever value was assigned to it.
        /// </summary>
        public bool Enabled
        {
            get 
            {
                // Must have a valid URI.
                if (Uri.Length <= 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// The setter stores the caller's choice, but the getter also requires Enabled.
        /// </summary>
        public bool UpdateEnabled
        {
            get
            {
                // Not enabled for update?
                if (!Enabled || !updateEnabled)
                    return false;

                return true;
            }
            set
            {
                updateEnabled = value;
            }
        }

        public string CommandName
        {
            get { return commandInfo.commandName; }
        }

        public string Server
        {
            get
            {
                if (server == null)
                    return "";
                return server; 
            }
            set { server = value; }
        }

        public string Uri
        {
            get 
            {
                if (uri == null)
                    return "";
                return uri; 
            }
        }

        public string NewUri
        {
            get
            {
                if (newUri == null)
                    return "";
                return newUri;
            }
            set { newUri = value; }
        }

        public string Identity
        {
            get
            {
                if (identity == null)
                    return "";
                return identity;
            }
            set { identity = value; }
        }
        
        public ExchangeConfiguration.ExchangeVersions ExchangeVersion
        {
            get { return exchangeVersion; }
        }


        public string LastErrorMessage
        {
            get 
            {
                if (lastErrorMessage == null)
                    return "";

                return lastErrorMessage; 
            }
        }

        public bool NewUriApplied
        {
            get { return newUriApplied; }
        }

        public string Hostname
        {
            get { return hostname; }
        }

        public string NewHostname
        {
            get { return newHostname; }
        }


        /// <summary>
        /// The parameter has the same name as the field, so this.newHostname is needed to store it.
        /// The URI is parsed again on every call, and the new URI is the parsed protocol, the new
        /// hostname, the parsed port and the parsed path joined together. If parsing fails, NewUri
        /// and NewHostname keep their previous values and the method returns false.
        /// </summary>
        public bool BuildNewUri(string newHostname)
        {
            try
            {
                UriParser uriParser = new UriParser();
                if (!uriParser.Parse(uri))
                    throw new Exception("Could not parse the URI.");

                this.newHostname = newHostname;

                newUri = uriParser.Protocol + newHostname + uriParser.Port + uriParser.Path;
                return true;
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
            }
            return false;
        }

        // Escapes a value for use inside a double-quoted PowerShell string.
        private static string EscapeScriptValue(string value)
        {
            if (value == null)
                return "";
            // Backticks are doubled first, so the backticks added before quotes and dollar signs
            // are not doubled again. For example, a"b$c becomes a`"b`$c.
            return value.Replace("`", "``").Replace("\"", "`\"").Replace("$", "`$");
        }

        /// <summary>
        /// Appends one Set command, with no line break, to the caller's builder, using either the
        /// new or the original URI. When updating is disabled, it appends nothing and returns
        /// false.
        /// </summary>
        public bool BuildScript(StringBuilder backupScript, bool useNewUri)
        {
            try
            {
                if (!UpdateEnabled)
                    throw new Exception(commandInfo.commandName + " is disabled for updating");

                // With the default property names, this produces text of the form Set-Noun
                // -Identity "value" -InternalUrl "value".
                backupScript.Append("Set-");
                backupScript.Append(commandInfo.commandName);
                backupScript.Append(" -");
                backupScript.Append(commandInfo.identityPropertyName);
                backupScript.Append(" \"");
                backupScript.Append(EscapeScriptValue(identity));
                backupScript.Append("\" -");
                backupScript.Append(commandInfo.uriPropertyName);
                backupScript.Append(" \"");
                backupScript.Append(EscapeScriptValue(useNewUri ? NewUri : Uri));
                backupScript.Append("\"");

                return true;
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
            }
            return false;
        }

        /// <summary>
        /// Writes the original URI back through Set- plus the command noun. NewUriApplied is
        /// cleared only after the command succeeds.
        /// </summary>
        public bool RollbackUri(PSConnection psConnection)
        {
            try
            {
                if (!UpdateEnabled)
                    throw new Exception(commandInfo.commandName + " is disabled for updating");

                using (PSCommand psCommand = psConnection.CreateCommand("Set-" + commandInfo.commandName))
                {
                    psCommand.AddParameter(commandInfo.identityPropertyName, identity);
                    psCommand.AddParameter(commandInfo.uriPropertyName, uri);

                    // Optional
                    if (commandInfo.ignoreUpdateWarnings)
                    {
                        // Adds Force with no value when the command info asks to ignore update
                        // warnings.
                        psCommand.AddParameter("Force");
                    }

                    // A failed execution throws before the flag is changed, so NewUriApplied still
                    // reflects the last write that succeeded.
                    if (!psCommand.Execute())
                        throw new Exception(psCommand.LastErrorMessage);

                    newUriApplied = false;
                }
                return true;
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
            }
            return false;
        }

        /// <summary>
        /// Works like RollbackUri but writes newUri and sets NewUriApplied. Without an earlier
        /// BuildNewUri, it writes the original URI again unchanged.
        /// </summary>
        public bool UpdateUri(PSConnection psConnection)
        {
            try
            {
                if (!UpdateEnabled)
                    throw new Exception(commandInfo.commandName + " is disabled for updating");

                using (PSCommand psCommand = psConnection.CreateCommand("Set-" + commandInfo.commandName))
                {
                    psCommand.AddParameter(commandInfo.identityPropertyName, identity);
                    psCommand.AddParameter(commandInfo.uriPropertyName, newUri);

                    // Optional
                    if (commandInfo.ignoreUpdateWarnings)
                    {
                        psCommand.AddParameter("Force");
                    }

                    if (!psCommand.Execute())
                        throw new Exception(psCommand.LastErrorMessage);

                    newUriApplied = true;
                }
                return true;
            }
            catch (Exception exc)
            {
                lastErrorMessage = exc.Message;
            }
            return false;
        }
    }
}
