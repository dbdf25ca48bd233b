// Stand-in for System.DirectoryServices' DirectoryEntry on IIS://<server>/W3SVC/AppPools/<pool>
// paths (Mono's Invoke is not implemented). The servers' app pools are IISAppPool elements of the
// organization's data file that EXCHANGE_STANDIN_DATA names (see stubs/organization.xml);
// Invoke("Recycle") counts a recycle in the pool's Recycles attribute, and InvokeGet reads a whole
// number property, such as AppPoolState, from the pool's attribute of that name.
using System;
using System.Linq;
using System.Xml.Linq;

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        static readonly object dataLock = new object();
        private string path;

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        XElement FindPool(XDocument data)
        {
            string[] parts = path.Split('/');
            if (!path.StartsWith("IIS://", StringComparison.OrdinalIgnoreCase) || parts.Length != 6 ||
                !parts[3].Equals("W3SVC", StringComparison.OrdinalIgnoreCase) || !parts[4].Equals("AppPools", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown path: " + path);

            XElement pool = data.Root.Elements("IISAppPool").FirstOrDefault(p =>
                parts[2].Equals((string)p.Attribute("Server"), StringComparison.OrdinalIgnoreCase) &&
                parts[5].Equals((string)p.Attribute("Name"), StringComparison.OrdinalIgnoreCase));
            if (pool == null)
                throw new Exception("The server is not operational or has no such application pool: " + path);
            return pool;
        }

        public object Invoke(string methodName, params object[] args)
        {
            if (methodName != "Recycle")
                throw new NotSupportedException("Unknown method: " + methodName);

            lock (dataLock)
            {
                string dataPath = Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_DATA");
                XDocument data = XDocument.Load(dataPath);
                XElement pool = FindPool(data);
                pool.SetAttributeValue("Recycles", ((int?)pool.Attribute("Recycles") ?? 0) + 1);
                data.Save(dataPath);
            }
            return null;
        }

        public object InvokeGet(string propertyName)
        {
            lock (dataLock)
            {
                XAttribute property = FindPool(XDocument.Load(Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_DATA"))).Attribute(propertyName);
                if (property == null)
                    throw new Exception("The directory property cannot be found in the cache: " + propertyName);
                return (int)property;
            }
        }

        public void Dispose()
        {
        }
    }
}
