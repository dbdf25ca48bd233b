// Stand-in for the members of Windows PowerShell's System.Management.Automation that the wizard
// calls: result objects with their properties, and the snap-in types. Not the real runtime.
using System;
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public class PSObject
    {
        private Collection<PSPropertyInfo> properties = new Collection<PSPropertyInfo>();

        public Collection<PSPropertyInfo> Properties
        {
            get { return properties; }
        }
    }

    public class PSPropertyInfo
    {
        private string name;
        private object value;

        public PSPropertyInfo(string propertyName, object propertyValue)
        {
            name = propertyName;
            value = propertyValue;
        }

        public string Name
        {
            get { return name; }
        }

        public object Value
        {
            get { return value; }
        }
    }

    public class PSSnapInInfo
    {
        private string name;

        public PSSnapInInfo(string snapInName)
        {
            name = snapInName;
        }

        public string Name
        {
            get { return name; }
        }
    }

    public class PSSnapInException : Exception
    {
        public PSSnapInException(string message) : base(message)
        {
        }
    }
}
