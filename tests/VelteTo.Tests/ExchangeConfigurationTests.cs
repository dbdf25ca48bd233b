/*
 * Runs ExchangeConfiguration's worker commands directly on the test thread through Stand.Run,
 * which gives each command a PSThreadCommand whose notifier records every notification, so a test
 * can check the last step, its failure flag and its ErrorInfo. Each scenario starts with
 * Stand.Organization, which writes a new organization data file (optionally edited), points the
 * process at it and replaces Globals.exchangeConfiguration, so each case begins with a new
 * configuration object. Commands that need a session run after Connect, and Stand.Analyzed runs
 * Connect and then the three reads in that order when a test needs a fully read configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace VelteTo.Tests
{
    /// <summary>
    /// ExchangeConfiguration's commands called as the worker calls them, in AnalyzePage's and
    /// UpdatePage's order, against the stand-ins and a fresh copy of the sample organization.
    /// </summary>
    public class ExchangeConfigurationTests
    {
        /// <summary>
        /// Returns only the final notification and asserts it is marked completed; the failing
        /// cases below read errorInfo from this same note, so completion is reported whether the
        /// command succeeded or failed.
        /// </summary>
        static PSWorkerCommandNotifier Last(string command, Action<PSThreadCommand> step)
        {
            List<PSWorkerCommandNotifier> notes = Stand.Run(command, step);
            Assert.True(notes.Last().completed);
            return notes.Last();
        }

        [Fact]
        public void ConnectLoadsTheSnapInThatTheOrganizationHasAndNoOther()
        {
            Stand.Organization();
            // The unedited data names the snap-in the configuration asks for, so Connect succeeds
            // and keeps the connection in psConnection.
            Assert.False(Last("ExchangeConnect", Globals.exchangeConfiguration.Connect).CommandFailed);
            Assert.NotNull(Globals.exchangeConfiguration.psConnection);

            // Renaming the snap-in in the data leaves the requested one absent: Connect reports
            // the connection error, puts the not-installed text in the detail and leaves
            // psConnection null.
            Stand.Organization(text => text.Replace("PowerShell.E2010\"", "PowerShell.Admin\""));
            ErrorInfo error = Last("ExchangeConnect", Globals.exchangeConfiguration.Connect).errorInfo;
            Assert.Equal(Properties.Resources.ErrorSrringPSConnection, error.Message);
            Assert.Contains("Microsoft.Exchange.Management.PowerShell.E2010' is not installed", error.DetailedMessage);
            Assert.Null(Globals.exchangeConfiguration.psConnection);

            // A command outlives a connection that its caller dropped.
            Stand.Organization();
            // The connection is created inside another thread and no reference to it is kept, so
            // the forced collection and finalizer run below could reclaim it unless the command
            // holds it; executing afterwards must still succeed and return three results.
            PSCommand command = null;
            Thread thread = new Thread(() =>
            {
                PSConnection connection = new PSConnection();
                Assert.True(connection.Connect(Globals.exchangeConfiguration.ExchangeSnapinName));
                command = connection.CreateCommand("Get-ExchangeServer");
            });
            thread.Start();
            thread.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.True(command.Execute(), command.LastErrorMessage);
            Assert.Equal(3, command.Count);
        }

        [Fact]
        public void VerifyUserPermissionsFindsNoUserDNOffWindows()
        {
            // After a successful connect the permission check cannot find the current user's
            // distinguished name, so it fails with the DN-not-found message.
            Stand.Organization();
            Last("ExchangeConnect", Globals.exchangeConfiguration.Connect);
            ErrorInfo error = Last("ExchangeVerifyUserPermissions", Globals.exchangeConfiguration.VerifyUserPermissions).errorInfo;
            Assert.Equal(Properties.Resources.ErrorStringCurrentUserDNNotFound, error.Message);
        }

        [Fact]
        public void ReadCommandSettingsReadsEachServiceOfBothServersAndNeedsThisMachine()
        {
            Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            // Stand.Organization fills the data's placeholder with Environment.MachineName, so the
            // list holds this machine and CAS2 in that order.
            Assert.Equal(new[] { Environment.MachineName, "CAS2" }, configuration.serverList.Cast<ExchangeServerInfo>().Select(s => s.Name));
            foreach (ExchangeServerInfo server in configuration.serverList)
            {
                // Every server holds one settings entry per command, in commandList order, and
                // each one carries the current hostname.
                Assert.Equal(configuration.commandList.Select(c => c.commandName), server.SettingsList.Select(s => s.CommandName));
                Assert.All(server.SettingsList, s => Assert.Equal("mail.corp.local", s.Hostname));
            }
            Assert.Equal("https://mail.corp.local/Autodiscover/Autodiscover.xml", configuration.serverList["CAS2"]["ClientAccessServer"].Uri);
            Assert.Equal(Environment.MachineName + "\\owa (Default Web Site)", configuration.serverList.LocalMachineServerInfo["OWAVirtualDirectory"].Identity);

            // A read that failed (no connection yet) leaves the list usable for the next one.
            Stand.Organization();
            // Reading before Connect fails; the later full analysis on the same configuration must
            // still end with exactly two servers, so the failed read leaves nothing behind that
            // would be duplicated.
            Assert.True(Stand.Run("ExchangeReadCommandSettings", Globals.exchangeConfiguration.ReadCommandSettings).Last().CommandFailed);
            Assert.Equal(2, Stand.Analyzed().serverList.Count);

            // Filling the placeholder with CAS3 instead leaves this machine out of the
            // organization, so the read stops at the ClientAccessServer step with the
            // not-running-on-CAS message.
            Stand.Organization(text => text.Replace("__MACHINE__", "CAS3"));
            Last("ExchangeConnect", Globals.exchangeConfiguration.Connect);
            List<PSWorkerCommandNotifier> notes = Stand.Run("ExchangeReadCommandSettings", Globals.exchangeConfiguration.ReadCommandSettings);
            Assert.Equal("ClientAccessServer", notes.Last().step);
            Assert.Equal(Properties.Resources.ErrorStringNoRunningOnCAS, notes.Last().errorInfo.Message);
        }

        [Fact]
        public void ReadCertificateSettingsComparesTheIISCertificatesOfAllServers()
        {
            Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            Assert.Equal(ExchangeConfiguration.CertificateStatus.OK, configuration.certificateStatus);
            ExchangeCertificate certificate = configuration.serverList.LocalMachineServerInfo.Certificate;
            // The local server's certificate is the one Stand adds to the machine store; its
            // hostnames come back in the order checked here.
            Assert.Equal(Stand.Thumbprint, certificate.Thumbprint);
            Assert.Equal("CN=mail.corp.local", certificate.IssuerName);
            Assert.Equal(new[] { "mail.corp.local", "localhost", "*.corp.local" }, certificate.Hostnames);

            ExchangeCertificate missing = new ExchangeCertificate();
            // Binding IIS on this machine to the unknown thumbprint 0123: ReadConfiguration still
            // succeeds and records it, but LoadConfiguredCertificate finds no such certificate,
            // returns false and leaves Hostnames empty.
            Stand.Organization(text => text.Replace(Stand.Thumbprint + "\" Services=\"IMAP, POP, IIS", "0123\" Services=\"IMAP, POP, IIS"));
            Last("ExchangeConnect", Globals.exchangeConfiguration.Connect);
            Assert.True(missing.ReadConfiguration(Globals.exchangeConfiguration.psConnection, Environment.MachineName));
            Assert.Equal("0123", missing.Thumbprint);
            Assert.False(missing.LoadConfiguredCertificate());
            Assert.Empty(missing.Hostnames);

            // Only CAS2's thumbprint changes, so the two servers disagree and the status becomes
            // Mismatch.
            Stand.Organization(text => text.Replace("Server=\"CAS2\" Thumbprint=\"" + Stand.Thumbprint, "Server=\"CAS2\" Thumbprint=\"0123"));
            Assert.Equal(ExchangeConfiguration.CertificateStatus.Mismatch, Stand.Analyzed().certificateStatus);

            // With IIS dropped from the services list no certificate serves IIS, which gives
            // NotConfigured.
            Stand.Organization(text => text.Replace("IMAP, POP, IIS, SMTP", "SMTP"));
            Assert.Equal(ExchangeConfiguration.CertificateStatus.NotConfigured, Stand.Analyzed().certificateStatus);
        }

        [Fact]
        public void ReadCASArraySettingsFindsTheArrayOfTheServersAndReportsWhyALoadFails()
        {
            Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            Assert.Equal("outlook.corp.local", configuration.CASArrayFqdn);
            Assert.Equal(new[] { Environment.MachineName, "CAS2" }, configuration.casArrayList[0].Members);

            // Adding a Members attribute to the array element makes the read fail with an
            // InvalidCastException, which is reported as the read-CAS-array error with the
            // exception's own message as detail.
            Stand.Organization(text => text.Replace("SiteName=\"Default-First-Site-Name\">", "SiteName=\"Default-First-Site-Name\" Members=\"CAS2\">"));
            Last("ExchangeConnect", Globals.exchangeConfiguration.Connect);
            ErrorInfo error = Last("ExchangeReadCASArraySettings", Globals.exchangeConfiguration.ReadCASArraySettings).errorInfo;
            Assert.Equal(Properties.Resources.ErrorStringReadCASArray, error.Message);
            Assert.Equal(new InvalidCastException().Message, error.DetailedMessage);
        }

        [Fact]
        public void UpdateCommandSettingsSetsTheNewUrisAndNamesTheCommandThatFails()
        {
            string data = Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            // SetNewHostname must come before the update; every command then succeeds,
            // ECPVirtualDirectory is the last step, and both servers' URLs in the data file are
            // rewritten.
            configuration.SetNewHostname("localhost");
            List<PSWorkerCommandNotifier> notes = Stand.Run("ExchangeUpdateCommandSettings", configuration.UpdateCommandSettings);
            Assert.False(notes.Any(n => n.CommandFailed));
            Assert.Equal("ECPVirtualDirectory", notes.Last().step);
            Assert.Equal(new[] { "https://localhost/owa", "https://localhost/owa" }, Stand.Data(data, "OWAVirtualDirectory", "InternalUrl"));
            Assert.Equal(new[] { "https://localhost/Autodiscover/Autodiscover.xml", "https://localhost/Autodiscover/Autodiscover.xml" },
                         Stand.Data(data, "ClientAccessServer", "AutodiscoverServiceInternalUri"));
            // Every setting of every server was applied, so the applied count equals the sum of
            // both servers' settings.
            Assert.Equal(configuration.serverList.Cast<ExchangeServerInfo>().Sum(s => s.SettingsList.Count), configuration.NewUriAppliedCount);

            data = Stand.Organization();
            configuration = Stand.Analyzed();
            configuration.SetNewHostname("localhost");
            // The data is edited after the analysis, so the configuration still targets CAS2\owa,
            // which the set command can no longer find; the run stops at OWAVirtualDirectory,
            // ActiveSync stays marked as applied and ECP, which follows, is not.
            File.WriteAllText(data, File.ReadAllText(data).Replace("CAS2\\owa", "CAS4\\owa"));
            PSWorkerCommandNotifier failed = Stand.Run("ExchangeUpdateCommandSettings", configuration.UpdateCommandSettings).Last();
            Assert.Equal("OWAVirtualDirectory", failed.step);
            Assert.Equal(string.Format(Properties.Resources.ErrorStringUpdateCommandSetting, "OWAVirtualDirectory"), failed.errorInfo.Message);
            Assert.Contains("'CAS2\\owa (Default Web Site)' couldn't be found", failed.errorInfo.DetailedMessage);
            Assert.True(configuration.HasCommandNewUriBeenApplied("ActiveSyncVirtualDirectory"));
            Assert.False(configuration.HasCommandNewUriBeenApplied("ECPVirtualDirectory"));
        }

        [Fact]
        public void RecycleIISAppPoolsRecyclesOnEachServerAndFailsForAnUnknownOne()
        {
            string data = Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            // Each server's Recycles counter goes from 0 to 1 and the Exchange pool is left
            // running.
            Assert.False(Last("RecycleIISAppPools", configuration.RecycleIISAppPools).CommandFailed);
            Assert.Equal(new[] { "1", "1" }, Stand.Data(data, "IISAppPool", "Recycles"));
            Assert.Equal("Running", IISConnector.GetApplicationPoolStatus(ExchangeConfiguration.exchangeApplicationPoolName));

            // Moving CAS2's pool record to CAS4 leaves CAS2 without one, so recycling reports an
            // error, while the first record is recycled a second time and the moved one stays at
            // 1.
            File.WriteAllText(data, File.ReadAllText(data).Replace("IISAppPool Server=\"CAS2\"", "IISAppPool Server=\"CAS4\""));
            Assert.Equal(Properties.Resources.ErrorStringRecycleAppPools, Last("RecycleIISAppPools", configuration.RecycleIISAppPools).errorInfo.Message);
            Assert.Equal(new[] { "2", "1" }, Stand.Data(data, "IISAppPool", "Recycles"));
        }

        [Fact]
        public void VerifyNewHostnameDNSRecordNeedsAnAddress()
        {
            Stand.Organization();
            // localhost resolves to an address, while names under .invalid do not, so only the
            // second check fails and names the hostname in its message.
            Globals.exchangeConfiguration.newHostname = "localhost";
            Assert.False(Last("VerifyNewHostnameDNSRecord", Globals.exchangeConfiguration.VerifyNewHostnameDNSRecord).CommandFailed);

            Globals.exchangeConfiguration.newHostname = "no-such-host.invalid";
            ErrorInfo error = Last("VerifyNewHostnameDNSRecord", Globals.exchangeConfiguration.VerifyNewHostnameDNSRecord).errorInfo;
            Assert.Equal(string.Format(Properties.Resources.ErrorStringVerifyDnsRecord, "no-such-host.invalid"), error.Message);
        }
    }
}
