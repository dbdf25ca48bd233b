/*
 * Wraps PowerShell hosting for the program. PSConnection builds a runspace configuration, loads
 * one snap-in by name and opens a runspace. PSCommand puts one command and its parameters into a
 * pipeline of that runspace, runs it, and copies each returned object into a PSResultObject
 * holding its named, non-null property values. Calls go in this order: Connect, CreateCommand (or
 * Initiaize), any AddParameter calls, then Execute; results are then read through Count, the
 * indexer or enumeration. Connect, CreateCommand, Initiaize, AddParameter and Execute catch
 * failures in their work, store the message in LastErrorMessage and return false or null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows.Forms;


namespace VelteTo
{
    /// <summary>
    /// PSConnection owns the runspace. Clear disposes the runspace and drops the configuration and
    /// snap-in info, and it runs from Dispose, from the finalizer and at the start of each Connect,
    /// so one connection object can be reconnected.
    /// </summary>
    class PSConnection : IDisposable
    {
        private RunspaceConfiguration rsConfig = null;
        private PSSnapInInfo      snapinInfo = null;
        private Runspace          runSpace = null;

        // current errormessage since last call; Empty string if last call was successful
        private string lastErrorMessage = string.Empty;

        public string LastErrorMessage { get { return lastErrorMessage; } }

        void IDisposable.Dispose()
        {
            Clear();
        }

       ~PSConnection()
        {
            Clear();
        }

        public void Clear()
        {
            if (runSpace != null)
            {
                runSpace.Dispose();
                runSpace = null;
            }

            snapinInfo = null;
            rsConfig = null;
        }

        /// <summary>
        /// Builds the configuration, adds the named snap-in, then creates and opens the runspace,
        /// checking each result and throwing a message for the first step that fails; the catch
        /// blocks turn that into false plus LastErrorMessage. Fields set before the failing step
        /// stay assigned until the next Clear or Connect.
        /// </summary>
        public bool Connect( string snapingName )
        {
            try
            {
                PSSnapInException snapinException = null;
                // Releases any runspace from an earlier Connect before building a new one.
                Clear();

                // have to specify the exchange snapin by name
                rsConfig = RunspaceConfiguration.Create();
                if (rsConfig == null)
                    throw new Exception("Could not create the run space configuration.");

                // AddPSSnapIn can report a problem through the out exception or through a null
                // result. The out exception is rethrown so its own message reaches
                // LastErrorMessage; otherwise a generic message is used.
                snapinInfo = rsConfig.AddPSSnapIn(snapingName, out snapinException);
                if (snapinInfo == null)
                {
                    if (snapinException != null)
                        throw snapinException;
                    throw new Exception("Could not add the exchange powershell snapin.");
                }

                // Create the runspace
                runSpace = RunspaceFactory.CreateRunspace(rsConfig);
                if (runSpace == null)
                    throw new Exception("Could not create a new run space.");

                // Open the runspace.
                Globals.LogFile.AppendEvent("Load Exchange snapin: " + snapingName);
                runSpace.Open();

                // Open is followed by a state check so that any state other than Opened is treated
                // as failure.
                if (runSpace.RunspaceStateInfo.State != RunspaceState.Opened)
                    throw new Exception("Could not open run space");
                lastErrorMessage = string.Empty;
                return true;
            }
            catch (PSSnapInException psex)
            {
                lastErrorMessage = psex.Message;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Returns a PSCommand ready for AddParameter and Execute, or null when Initiaize fails, in
        /// which case the command's message is copied into this connection's LastErrorMessage.
        /// Before a successful Connect the runspace is null, so Initiaize fails with the resulting
        /// exception message.
        /// </summary>
        public PSCommand CreateCommand(string commandeText)
        {
            try
            {
                PSCommand rc = new PSCommand();
                if (rc.Initiaize(this, commandeText) == false )
                    throw new Exception(rc.LastErrorMessage);
                return rc;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Null before Connect and after Clear.
        /// </summary>
        public Runspace Runspace { get { return runSpace; } }
    }

    /// <summary>
    /// Helper class for executing PowerShell commands
    /// </summary>
    class PSCommand : IDisposable, IEnumerable
    {
        public Pipeline        pipeLine = null;
        private Command         command = null;
        // Keeps the connection alive while the command runs, so its finalizer cannot dispose the
        // runspace under the pipeline.
        private PSConnection    connection = null;

        /// <summary>
        /// Filled by Execute with one entry per returned object. It is null before Initiaize and
        /// after Clear, and Count, the indexer and the enumerator treat that as empty.
        /// </summary>
        private List<PSResultObject>   resultList = null;


        // current errormessage since last call; Empty string if last call was successful
        private string lastErrorMessage = string.Empty;

        public string LastErrorMessage { get { return lastErrorMessage; } }

        ~PSCommand()
        {
            Clear();
        }

        /// <summary>
        /// Prepares a fresh pipeline on the connection's runspace, holding a single command named
        /// by commandeText, plus an empty result list. Clear runs first so any earlier pipeline and
        /// results are dropped, and runs again on failure so no half-built state remains.
        /// </summary>
        public bool Initiaize(PSConnection connection, string commandeText)
        {
            try
            {
                Clear();
                pipeLine = connection.Runspace.CreatePipeline();
                this.connection = connection;
                command = new Command(commandeText);
                pipeLine.Commands.Add(command);
                resultList = new List<PSResultObject>();
                lastErrorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            Clear();
            return false;
        }

        /// <summary>
        /// Empties the result list before dropping it, so enumerators already handed out by
        /// GetEnumerator, which share that list, see no further items.
        /// </summary>
        public void Clear()
        {
            if (resultList != null)
            {
                resultList.Clear();
                resultList = null;
            }

            command = null;

            if (pipeLine != null)
            {
                pipeLine.Dispose();
                pipeLine = null;
            }
        }

        void IDisposable.Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Parameters are appended to the command created by Initiaize, so they must be added
        /// before Execute. Without a prior successful Initiaize the command is null and the call
        /// returns false with the exception message.
        /// </summary>
        public bool AddParameter(string name, object value)
        {
            try
            {
                command.Parameters.Add(new CommandParameter(name, value));
                return true;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Adds a name-only parameter with no value; failures are handled the same way as in the
        /// two-argument overload.
        /// </summary>
        public bool AddParameter(string name)
        {
            try
            {
                command.Parameters.Add(new CommandParameter(name));
                return true;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Logs the command, invokes the pipeline, turns any non-empty error stream into an
        /// exception, then converts each returned PSObject. On success the pipeline is disposed and
        /// nulled while the result list is kept, so results stay readable but the same PSCommand
        /// cannot run again without a new Initiaize. On any failure Clear discards the results,
        /// leaving Count at 0.
        /// </summary>
        public bool Execute()
        {
            PSResultObject          resultObject;
            Collection<PSObject>    resultCollection;
            PipelineReader<object>  errorReader;
            string                  propertyName;
            object                  propertyValue;

            try
            {
                // log powershell command inviked with parameters
                LogPowerShellCommand();
 
                // run the command and check for error
                resultCollection = pipeLine.Invoke();
                // Records on the pipeline's error stream do not make Invoke throw, so they are
                // checked here. ProcessExecuteErrors always throws, which sends control to the
                // catch below.
                errorReader = pipeLine.Error;
                if ( errorReader != null && errorReader.Count > 0 )
                    ProcessExecuteErrors(errorReader);

                // retrieve execute results
                foreach (PSObject result in resultCollection)
                {
                    // The result object is added before its properties are read, so a returned
                    // object with no usable properties still appears as an entry with Count 0.
                    resultObject = new PSResultObject();
                    resultList.Add(resultObject);

                    foreach (PSPropertyInfo property in result.Properties)
                    {
                        if (property != null)
                        {
                            propertyName = null;
                            propertyValue = null;

                            // Property getters can throw; such a property is treated as having no
                            // name or value and is skipped.
                            try { if (property.Name != null) propertyName = property.Name.ToString(); }
                            catch { propertyName = null; }

                            try { if (property.Value != null) propertyValue = property.Value; }
                            catch { propertyValue = null; }
                        
                            // Only properties with a non-empty name and a non-null value are kept.
                            // For example, a property whose value is null is left out, so the
                            // string indexer later returns an empty string for it.
                            if (propertyName != null && propertyName.Length > 0 && propertyValue != null )
                                resultObject.Add(propertyName, propertyValue);
                        }
                    }
                }

                pipeLine.Dispose();
                pipeLine = null;

                lastErrorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
            }
            Clear();
            return false;
        }

        public int Count
        {
            get
            {
                if (resultList == null)
                    return 0;
                return resultList.Count;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0 to Count-1 or when there are no
        /// results.
        /// </summary>
        public PSResultObject this[int index] 
        { 
            get 
            { 
                if (resultList != null && index >= 0 && index < resultList.Count )
                    return resultList[index];
                return null; 
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// The enumerator holds the same list instance; when resultList is null it yields nothing.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new PSCommandEnumerator(resultList);
        }

        #endregion

        /// <summary>
        /// Writes the command text and each parameter's name and value to the log. For a command
        /// with one parameter Identity=x, the text is a Command Name line, then Name:Identity and
        /// Value:x lines under Parameters. A failure while building the text is swallowed, and
        /// whatever was collected so far is still logged.
        /// </summary>
        private void LogPowerShellCommand()
        { 
            StringBuilder messageBuilder = new StringBuilder();
            try
            {
                messageBuilder.Append("Invoke PowerShell Command\r\n");
                messageBuilder.Append("    Command Name:");
                messageBuilder.Append(command.CommandText);
                messageBuilder.Append("\r\n    Parameters:");

                CommandParameterCollection parameters = command.Parameters;
                if (parameters == null || parameters.Count == 0)
                    messageBuilder.Append("<none>\r\n");
                else
                {
                    foreach (CommandParameter parameter in parameters)
                    {
                        messageBuilder.Append("\r\n        Name:");
                        messageBuilder.Append(parameter.Name);
                        
                        messageBuilder.Append("\r\n        Value:");
                        if(parameter.Value != null)
                            messageBuilder.Append(parameter.Value.ToString());
                        messageBuilder.Append("\r\n");
                    }
                }
            }
            catch { }

            // write to global log file
            Globals.LogFile.AppendEvent(messageBuilder.ToString());
        }

        /// <summary>
        /// Reads all pending error records and joins them with line breaks between records. A
        /// PSObject record contributes one Name:Value line per property, and any other record
        /// contributes its ToString text. The joined text is thrown as an Exception so that Execute
        /// reports it through LastErrorMessage.
        /// </summary>
        private void ProcessExecuteErrors(PipelineReader<object> errorReader)
        {
            string propertyName;
            string propertyValue;

            StringBuilder messageBuilder = new StringBuilder();
            Collection<object> collection = errorReader.Read(errorReader.Count);
            foreach (object errorRecord in collection)
            {
                if (messageBuilder.Length > 0)
                    messageBuilder.Append("\r\n");

                // if object is a PSObject then extract all properties and value 
                if (errorRecord is PSObject)
                {
                    foreach (PSPropertyInfo property in ((PSObject)errorRecord).Properties)
                    {
                        if (property != null)
                        {
                            propertyName = null;
                            propertyValue = null;

                            try { if (property.Name != null) propertyName = property.Name.ToString(); }
                            catch { propertyName = string.Empty; }

                            // Unlike in Execute, a value whose getter throws becomes an empty
                            // string rather than null, so the property still appears as Name: with
                            // nothing after the colon. A name whose getter throws becomes empty,
                            // and that property is skipped.
                            try { if (property.Value != null) propertyValue = property.Value.ToString(); }
                            catch { propertyValue = string.Empty; }

                            if (propertyName != null && propertyName.Length > 0 && propertyValue != null)
                                messageBuilder.Append(string.Format("{0}:{1}\r\n", propertyName, propertyValue));
                        }
                    }
                }
                else
                    messageBuilder.Append(errorRecord.ToString());
            }

            throw new Exception(messageBuilder.ToString());
        }

        #region IEnumerator helper class for PSCommand

        /// <summary>
        /// provides the iternal enumerator pair for the self object collection
        /// </summary>
        private class PSCommandEnumerator : IEnumerator
        {
            private List<PSResultObject> list = null;
            private int position = -1;

            public PSCommandEnumerator(List<PSResultObject> resultList)
            {
                list = resultList;
            }

            /// <summary>
            /// position advances on every call and can move past the end. Current then returns null
            /// instead of throwing, as it also does before the first MoveNext.
            /// </summary>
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

            public object Current
            {
                get
                {
                    if (list != null && position >= 0 && position < list.Count)
                        return list[position];
                    return null;
                }
            }

        }

        #endregion
    }

    /// <summary>
    /// PSResultObject is a helper class to provide an easier way to access a return object from 
    /// PowerShell. it can be accessed in either its internal order or by lookup a name.
    /// </summary>
    class PSResultObject : IEnumerable
    {
        /// <summary>
        /// A list rather than a dictionary, so insertion order is kept and duplicate keys are
        /// allowed; lookups return the first match.
        /// </summary>
        private List<KeyValuePair<string, object>> resultList = new List<KeyValuePair<string, object>>();
    
        public void Add( string key, object value )
        {
            resultList.Add(new KeyValuePair<string, object>(key, value));
        }

        public int Count { get { return resultList.Count; } }

        /// <summary>
        /// Case-insensitive lookup that returns the value's ToString text. A missing key, a null
        /// value or a ToString that throws all give an empty string.
        /// </summary>
        public string this[string key]
        {
            get
            {
                try
                {
                    foreach (KeyValuePair<string, object> pair in resultList)
                    {
                        if (pair.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                            return pair.Value.ToString();
                    }
                }
                catch { }

                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same case-insensitive first-match search as the indexer but returns the stored
        /// object itself, or null when the key is absent.
        /// </summary>
        public object GetValue(string key)
        {
            try
            {
                foreach (KeyValuePair<string, object> pair in resultList)
                {
                    if (pair.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                        return pair.Value;
                }
            }
            catch{}

            return null;
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new PSResultObjectEnumerator(resultList);
        }

        #endregion

        #region IEnumerator helper class for PSResultObject

        /// <summary>
        /// provides the iternal enumerator pair for the self object collection
        /// </summary>
        private class PSResultObjectEnumerator : IEnumerator
        {
            private List<KeyValuePair<string, object>> list = null;
            private int position = -1;

            public PSResultObjectEnumerator(List<KeyValuePair<string, object>> resultList)
            {
                list = resultList;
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

            /// <summary>
            /// Yields the KeyValuePair entries boxed as object, so callers cast each item to
            /// KeyValuePair&lt;string, object&gt;.
            /// </summary>
            public object Current
            {
                get
                {
                    if (list != null && position >= 0 && position < list.Count )
                        return list[position];
                    return null;
                }
            }

        }

        #endregion
    }
}
