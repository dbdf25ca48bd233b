// Stand-in for the Exchange management snap-in and the organization it manages. The organization
// is one XML file whose path EXCHANGE_STANDIN_DATA gives (stubs/organization.xml is a sample):
// each element under the root is an object whose name is its noun, its attributes are its
// properties, and repeated child elements make an array property. Get-<Noun> returns the objects of
// that noun narrowed by its parameters; Set-<Noun> -Identity X -Property value changes one object
// and saves the file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Xml.Linq;

namespace System.Management.Automation
{
    static class Exchange
    {
        public const string DataVariable = "EXCHANGE_STANDIN_DATA";

        static readonly string[] nouns = {
            "ExchangeServer", "RoleGroupMember", "ExchangeAdministrator", "ClientAccessServer",
            "OABVirtualDirectory", "WebServicesVirtualDirectory", "ActiveSyncVirtualDirectory",
            "OWAVirtualDirectory", "ECPVirtualDirectory", "UMVirtualDirectory", "ClientAccessArray",
            "ExchangeCertificate" };

        static readonly object dataLock = new object();

        static XDocument Load()
        {
            string path = Environment.GetEnvironmentVariable(DataVariable);
            if (string.IsNullOrEmpty(path))
                return null;
            return XDocument.Load(path);
        }

        public static bool IsSnapInInstalled(string name)
        {
            lock (dataLock)
            {
                XDocument data = Load();
                return data != null && string.Equals((string)data.Root.Attribute("SnapIn"), name, StringComparison.OrdinalIgnoreCase);
            }
        }

        static bool Matches(string value, object wanted)
        {
            return value != null && wanted != null && value.Equals(wanted.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false for a command that the snap-in does not have.
        /// </summary>
        public static bool Run(Command command, Collection<PSObject> results, PipelineReader<object> error)
        {
            string text = command.CommandText;
            int dash = text.IndexOf('-');
            string verb = dash > 0 ? text.Substring(0, dash) : "";
            string noun = nouns.FirstOrDefault(n => n.Equals(text.Substring(dash + 1), StringComparison.OrdinalIgnoreCase));
            bool isGet = verb.Equals("Get", StringComparison.OrdinalIgnoreCase);
            if (noun == null || (!isGet && !verb.Equals("Set", StringComparison.OrdinalIgnoreCase)))
                return false;

            lock (dataLock)
            {
                XDocument data = Load();
                IEnumerable<XElement> objects = data.Root.Elements(noun);
                CommandParameter identity = command.Parameters.FirstOrDefault(p => p.Name.Equals("Identity", StringComparison.OrdinalIgnoreCase));

                if (isGet)
                {
                    // Each parameter narrows the objects to those whose attribute of that name
                    // matches its value, so a parameter name that no object carries leaves
                    // nothing, where a real Exchange cmdlet rejects a parameter it does not
                    // define.
                    foreach (CommandParameter parameter in command.Parameters)
                        objects = objects.Where(o => Matches((string)o.Attribute(parameter.Name), parameter.Value)).ToList();
                }
                else
                {
                    objects = objects.Where(o => identity != null && Matches((string)o.Attribute("Identity"), identity.Value)).Take(1).ToList();
                    foreach (XElement target in objects)
                    {
                        foreach (CommandParameter parameter in command.Parameters)
                        {
                            if (parameter != identity && parameter.Value != null)
                                target.SetAttributeValue(parameter.Name, parameter.Value.ToString());
                        }
                        data.Save(Environment.GetEnvironmentVariable(DataVariable));
                    }
                }

                if (identity != null && !objects.Any())
                {
                    PSObject record = new PSObject();
                    // The error record is a PSObject whose Exception property is the message text,
                    // whereas real PowerShell writes ErrorRecord objects whose Exception is an
                    // exception object.
                    record.Properties.Add(new PSPropertyInfo("Exception", "The operation couldn't be performed because object '" + identity.Value + "' couldn't be found."));
                    error.Write(record);
                }
                else if (isGet)
                {
                    foreach (XElement element in objects)
                        results.Add(ToPSObject(element));
                }
            }
            return true;
        }

        static PSObject ToPSObject(XElement element)
        {
            PSObject result = new PSObject();
            foreach (XAttribute attribute in element.Attributes())
                result.Properties.Add(new PSPropertyInfo(attribute.Name.LocalName, attribute.Value));
            foreach (IGrouping<XName, XElement> array in element.Elements().GroupBy(e => e.Name))
                result.Properties.Add(new PSPropertyInfo(array.Key.LocalName, array.Select(e => (object)e.Value).ToArray()));
            return result;
        }
    }
}
