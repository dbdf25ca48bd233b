using System;

namespace VelteTo
{
    /// <summary>
    /// Splits a URI into parts that give it back unchanged when joined: Protocol ("https://"),
    /// Hostname ("mail.corp.local"), Port (":444", or empty) and Path ("/owa", or empty).
    /// </summary>
    class UriParser
    {
        private string protocol = "";
        private string hostname = "";
        private string port = "";
        private string path = "";

        /// <summary>
        /// Returns false for what is not an absolute URI with a host name.
        /// </summary>
        public bool Parse(string uri)
        {
            Uri parsedUri;
            if (uri == null || !Uri.TryCreate(uri, UriKind.Absolute, out parsedUri))
                return false;

            int hostIndex = uri.IndexOf("://");
            if (hostIndex <= 0)
                return false;
            hostIndex += 3;

            int pathIndex = uri.IndexOfAny(new char[] { '/', '?', '#' }, hostIndex);
            if (pathIndex < 0)
                pathIndex = uri.Length;

            int portIndex = uri.IndexOf(':', hostIndex, pathIndex - hostIndex);
            if (portIndex < 0)
                portIndex = pathIndex;

            if (portIndex == hostIndex)
                return false;

            protocol = uri.Substring(0, hostIndex);
            hostname = uri.Substring(hostIndex, portIndex - hostIndex);
            port = uri.Substring(portIndex, pathIndex - portIndex);
            path = uri.Substring(pathIndex);
            return true;
        }

        public string Protocol
        {
            get { return protocol; }
        }

        public string Hostname
        {
            get { return hostname; }
        }

        public string Port
        {
            get { return port; }
        }

        public string Path
        {
            get { return path; }
        }
    }
}
