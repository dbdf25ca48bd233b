/*
 * Appends timestamped, sectioned text to a log file named after the executable, in the current
 * directory. Open closes any earlier session and writes a separator and a Session start line;
 * Close writes the matching end line before closing the stream. Writes take one lock and flush
 * each time. They are dropped while no file is open, and write errors are swallowed. StartSection
 * and EndSection keep a stack of names, so each End line repeats the name its Start line used.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VelteTo
{
    class LogFile
    {
        // User data.
        public bool logdisplay = false;

        // Private data.
        private object accessLock = new object();
        /// <summary>
        /// Null whenever no session is open; Append and AppendLine check it and then do nothing.
        /// </summary>
        private StreamWriter fileStream = null;
        /// <summary>
        /// Open sections, innermost on top. EndSection pops the most recent one, and popping an
        /// empty stack throws InvalidOperationException.
        /// </summary>
        private Stack<string> sectionStack = new Stack<string>();
        private string fileName;

        /// <summary>
        /// The finalizer tries to write the session end and close the file if the object is
        /// collected while the log is still open.
        /// </summary>
        ~LogFile()
        {
            Close();
        }

        // Start a new log session, clearing any previous one.
        public bool Open()
        {
            try
            {
                // Clear any current session.
                Close();

                // Start a new, unique session.
                fileName = Globals.GetAppName() + ".log";
                
                // Re-open for additional logging session.
                fileStream = File.AppendText(fileName);
                // Writes the separator and pushes the Session section that EndSession later pops.
                CreateSession();

                return true;
            }
            catch
            {
            }

            // Reached only when opening the file or writing the header threw; Close leaves the
            // stream null.
            Close();
            return false;
        }

        // Close the current logging session.
        public void Close()
        {
            try
            {
                if (fileStream != null)
                {
                    // The session end is written before the stream closes, so the log ends with
                    // the matching End line.
                    EndSession();
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            catch
            {
            }
            fileStream = null;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public void Append(string logData)
        {
            // Append, AppendLine and the section methods share this lock, so text written by
            // different threads does not interleave within a line.
            lock (accessLock)
            {
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Write(logData);
                        // Flushing after every write keeps the file current if the process ends
                        // abruptly, at the cost of one disk write per call.
                        fileStream.Flush();
                    }
                }
                catch { }
            }
        }

        public void AppendLine(string logData)
        {
            lock (accessLock)
            {
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.WriteLine(logData);
                        fileStream.Flush();
                    }
                }
                catch { }
            }
        }

        public void AppendEvent(string eventData)
        {
            // Prefixes a UTC timestamp in year-month-day hour:minute:second form, followed by "
            // UTC - ".
            AppendLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss UTC - ") + eventData);
        }

        public void AppendEvent(ErrorInfo errorInfo)
        {
            string appendData = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss - UTC Error\r\n");
            appendData += errorInfo.Message;
            // DetailedMessage is added on its own line only when it is not empty.
            if (errorInfo.DetailedMessage.Length > 0)
                appendData += "\r\n" + errorInfo.DetailedMessage;
            AppendLine(appendData);
        }

        public void StartSection(string sectionName)
        {
            // The lock is reentrant, so AppendEvent can take it again inside; holding it keeps the
            // push and its Start line together.
            lock (accessLock)
            {
                sectionStack.Push(sectionName);
                AppendEvent("Start" + sectionName);
            }
        }

        public void EndSection()
        {
            lock (accessLock)
            {
                // The section name follows End with no space, matching how Start is written.
                AppendEvent("End" + sectionStack.Pop());
            }
        }

        public void EndSection(bool success)
        {
            lock (accessLock)
            {
                AppendEvent("End" + sectionStack.Pop() + "..." + (success ? "success" : "failed"));
            }
        }

        private void CreateSession()
        {
            AppendLine("//////////////////////////////////////////////////////");
            StartSection("Session");
        }

        private void EndSession()
        {
            EndSection();
            AppendLine("");                     // Add extra line after session to make log more readable.
        }


    }
}
