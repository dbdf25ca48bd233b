using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace VelteTo
{
    /// <summary>
    /// The certificate that a server's IIS uses, as Get-ExchangeCertificate reports it, and what the
    /// local machine's certificate store holds of it: subject, issuer, dates and host names.
    /// </summary>
    class ExchangeCertificate
    {
        public const string subjectAltNameOid = "2.5.29.17";

        private string thumbprint = "";
        private string issuerName = "";
        private string subjectName = "";
        private DateTime notBefore;
        private DateTime notAfter;
        private List<string> hostnames = new List<string>();

        public string Thumbprint
        {
            get { return thumbprint; }
        }

        public string IssuerName
        {
            get { return issuerName; }
        }

        /// <summary>
        /// The subject's common name, then the DNS names of the subject alternative name, each once.
        /// </summary>
        public List<string> Hostnames
        {
            get { return hostnames; }
        }

        /// <summary>
        /// Keeps the certificate whose services include IIS; when none does, Thumbprint stays
        /// empty. serverName null reads the local server's certificates.
        /// </summary>
        public bool ReadConfiguration(PSConnection psConnection, string serverName)
        {
            thumbprint = "";
            issuerName = "";

            using (PSCommand psCommand = psConnection.CreateCommand("Get-ExchangeCertificate"))
            {
                if (psCommand == null)
                    return false;

                if (serverName != null)
                    psCommand.AddParameter("Server", serverName);

                if (!psCommand.Execute())
                    return false;

                foreach (PSResultObject resultObject in psCommand)
                {
                    if (resultObject["Services"].ToUpper().Contains("IIS"))
                    {
                        thumbprint = resultObject["Thumbprint"];
                        issuerName = resultObject["Issuer"];
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the thumbprint in the local machine's personal store; false when it is not there.
        /// </summary>
        public bool LoadConfiguredCertificate()
        {
            if (thumbprint.Length == 0)
                return false;

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                if (found.Count == 0)
                    return false;

                X509Certificate2 certificate = found[0];
                subjectName = certificate.Subject;
                issuerName = certificate.Issuer;
                notBefore = certificate.NotBefore;
                notAfter = certificate.NotAfter;

                hostnames.Clear();
                AddHostname(certificate.GetNameInfo(X509NameType.SimpleName, false));
                foreach (X509Extension extension in certificate.Extensions)
                {
                    ASN1 generalNames = new ASN1();
                    if (extension.Oid.Value == subjectAltNameOid && generalNames.Parse(extension.RawData))
                    {
                        // dNSName is the context-specific tag 2 holding an IA5String.
                        foreach (ASN1 generalName in generalNames)
                        {
                            if (generalName.IsPrimitivePrivateContext(2))
                                AddHostname(generalName.ToString(ASN1.Ia5String));
                        }
                    }
                }
                return true;
            }
            finally
            {
                store.Close();
            }
        }

        private void AddHostname(string hostname)
        {
            if (!string.IsNullOrEmpty(hostname) && !hostnames.Exists(h => h.Equals(hostname, StringComparison.OrdinalIgnoreCase)))
                hostnames.Add(hostname);
        }

        public void LogCertificateInfo(string serverName, string linePrefix)
        {
            Globals.LogFile.AppendLine(linePrefix + "Server:" + serverName);
            Globals.LogFile.AppendLine(linePrefix + "Thumbprint:" + Thumbprint);
            Globals.LogFile.AppendLine(linePrefix + "Subject:" + subjectName);
            Globals.LogFile.AppendLine(linePrefix + "Issuer:" + IssuerName);
            Globals.LogFile.AppendLine(linePrefix + "Valid:" + notBefore.ToString("u") + " - " + notAfter.ToString("u"));
            Globals.LogFile.AppendLine(linePrefix + "Hostnames:" + string.Join(",", hostnames));
        }
    }
}
