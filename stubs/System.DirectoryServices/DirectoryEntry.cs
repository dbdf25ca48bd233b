// Stand-in for System.DirectoryServices' DirectoryEntry on IIS://<server>/W3SVC/AppPools/<pool>
// paths (Mono's Invoke is not implemented). The servers' app pools are IISAppPool elements of the
// organization's data file that EXCHANGE_STANDIN_DATA names (see stubs/organization.xml);
// Invoke("Recycle") counts a recycle in the pool's Recycles attribute.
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

        public object Invoke(string methodName, params object[] args)
        {
            string[] parts = path.Split('/');
            if (!path.StartsWith("IIS://", StringComparison.OrdinalIgnoreCase) || parts.Length != 6 ||
                !parts[3].Equals("W3SVC", StringComparison.OrdinalIgnoreCase) || !parts[4].Equals("AppPools", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown path: " + path);
            if (methodName != "Recycle")
                throw new NotSupportedException("Unknown method: " + methodName);

            lock (dataLock)
            {
                string dataPath = Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_DATA");
                XDocument data = XDocument.Load(dataPath);
                XElement pool = data.Root.Elements("IISAppPool").FirstOrDefault(p =>
                    parts[2].Equals((string)p.Attribute("Server"), StringComparison.OrdinalIgnoreCase) &&
                    parts[5].Equals((string)p.Attribute("Name"), StringComparison.OrdinalIgnoreCase));
                if (pool == null)
                    throw new Exception("The server is not operational or has no such application pool: " + path);

                pool.SetAttributeValue("Recycles", ((int?)pool.Attribute("Recycles") ?? 0) + 1);
                data.Save(dataPath);
            }
            return null;
        }

        public void Dispose()
        {
        }
    }
}
