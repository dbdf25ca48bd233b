/*
 * xUnit tests that run the wizard as a whole and check its parts one by one: the program's entry
 * point started on its own STA thread, with the wizard's pages read back on the form's own thread;
 * swapping the host inside a service URI; the update and rollback PowerShell scripts; decoding
 * ASN.1 data with definite and indefinite lengths; reading Exchange version strings; case-blind
 * lookup of result properties; and the layout of the log file. Tests that read the organization
 * data or write the log call Stand.Organization first, and the entry-point test then checks the
 * program's Globals after the wizard has closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VelteTo.Tests
{
    public class CoreTests
    {
        [Fact]
        public void MainStartsTheWizardWithItsEightStepsAndClosesTheLog()
        {
            Stand.Organization();
            // The entry point is invoked by reflection on a separate STA thread, the apartment
            // Windows Forms needs, so that this thread stays free to poll for the wizard; the Join
            // below expects Main to return once the wizard closes.
            Thread main = new Thread(() => typeof(WizardSheet).Assembly.EntryPoint.Invoke(null, null));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();

            WizardSheet sheet = null;
            // Polls up to 600 times at 50 ms, about 30 seconds, for the wizard form to appear in
            // Application.OpenForms.
            for (int i = 0; i < 600 && sheet == null; i++)
            {
                Thread.Sleep(50);
                sheet = Application.OpenForms.OfType<WizardSheet>().FirstOrDefault();
            }
            Assert.NotNull(sheet);
            // Controls are read inside sheet.Invoke so that they are touched only on the thread
            // that created them; the step names are the pages' actionLabel texts, in the order of
            // the sheet's Controls collection.
            string[] steps = (string[])sheet.Invoke(new Func<string[]>(() =>
                sheet.Controls.OfType<WizardPage>().Select(page => page.actionLabel.Text).ToArray()));
            Assert.Equal(new[] { "Welcome", "License Agreement", "Prerequisites", "Analyze Exchange", "Configure Settings",
                                 "Run Options", "Update Exchange", "Completion" }, steps);
            // The wizard opens on the welcome page, and the prerequisites page already lists the
            // Exchange Organization Management requirement while the welcome page is showing.
            Assert.True((bool)sheet.Invoke(new Func<bool>(() => Stand.Page<WelcomePage>(sheet).Visible)));
            Assert.Contains("Exchange Organization Management", (string)sheet.Invoke(new Func<string>(() =>
                Stand.Page<PrerequisitesPage>(sheet).Controls["prereqList"].Text)));

            // Closing the sheet must end Main within 30 seconds, stop the PowerShell worker
            // thread, leave the shared runspace Closed and leave a log holding both StartSession
            // and EndSession.
            sheet.Invoke(new MethodInvoker(sheet.Close));
            Assert.True(main.Join(30000));
            Assert.False(Globals.psWorkerThreadHandle.IsAlive);
            Assert.Equal(RunspaceState.Closed, Globals.powerShellRunspace.RunspaceStateInfo.State);
            string log = File.ReadAllText(Globals.LogFile.FileName);
            Assert.Contains("StartSession", log);
            Assert.Contains("EndSession", log);
        }

        [Fact]
        public void BuildNewUriChangesTheHostAlone()
        {
            ExchangeCommandInfo owa = new ExchangeCommandInfo("OWAVirtualDirectory", "");
            ExchangeSettingInfo withPort = new ExchangeSettingInfo(owa, "CAS1", "https://mail.corp.local:444/owa?x=1", "CAS1\\owa", "0.10 (14.0.100.0)");
            Assert.Equal("mail.corp.local", withPort.Hostname);
            Assert.True(withPort.BuildNewUri("new.corp.local"));
            // The expected value keeps the protocol, the port ":444" and the path and query
            // "/owa?x=1", and replaces only "mail.corp.local".
            Assert.Equal("https://new.corp.local:444/owa?x=1", withPort.NewUri);

            // With no port or path, the new URI is the protocol plus the new host alone.
            ExchangeSettingInfo hostOnly = new ExchangeSettingInfo(owa, "CAS1", "http://mail.corp.local", "CAS1\\owa", "");
            Assert.True(hostOnly.BuildNewUri("new.corp.local"));
            Assert.Equal("http://new.corp.local", hostOnly.NewUri);

            // Without a scheme the text is not an absolute URI, so Hostname stays empty,
            // BuildNewUri returns false and NewUri keeps the old text unchanged.
            ExchangeSettingInfo notUri = new ExchangeSettingInfo(owa, "CAS1", "mail.corp.local/owa", "CAS1\\owa", "");
            Assert.Equal("", notUri.Hostname);
            Assert.False(notUri.BuildNewUri("new.corp.local"));
            Assert.Equal("mail.corp.local/owa", notUri.NewUri);
        }

        [Fact]
        public void ScriptsHoldTheSetLinesOfTheCheckedSettingsAndRecycleEachServer()
        {
            Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            Assert.True(configuration.SetNewHostname("localhost"));
            // Clearing one CAS2 setting must take its Set line out of the update script, while
            // CAS2's app pools are still recycled, as the loop below checks.
            configuration.serverList["CAS2"]["ECPVirtualDirectory"].UpdateEnabled = false;
            Assert.True(configuration.CreateUpdateScript());
            Assert.True(configuration.CreateRollbackScript());

            // The first server is this machine, so identities are built from
            // Environment.MachineName; the update script sets the new URL and the rollback script
            // the old one, with backtick-escaped quotes inside the $command string.
            string owaIdentity = Environment.MachineName + "\\owa (Default Web Site)";
            Assert.Contains("$command = \"Set-OWAVirtualDirectory -Identity `\"" + owaIdentity + "`\" -InternalUrl `\"https://localhost/owa`\"\"\r\nUpdateSetting $command", configuration.updateScript);
            Assert.Contains("Set-OWAVirtualDirectory -Identity `\"" + owaIdentity + "`\" -InternalUrl `\"https://mail.corp.local/owa`\"", configuration.rollbackScript);
            Assert.DoesNotContain("CAS2\\ecp", configuration.updateScript);
            Assert.Contains(Environment.MachineName + "\\ecp", configuration.updateScript);
            // Both scripts must recycle the app pools on each server, load the Exchange 2010
            // snap-in and check membership of the Organization Management role group; they may
            // hold no double underscore anywhere and no "{" before the first "#>", which ends a
            // PowerShell block comment.
            foreach (string script in new[] { configuration.updateScript, configuration.rollbackScript })
            {
                Assert.Contains("RecycleAppPool \"" + Environment.MachineName + "\"", script);
                Assert.Contains("RecycleAppPool \"CAS2\"", script);
                Assert.Contains("Add-PSSnapin \"Microsoft.Exchange.Management.PowerShell.E2010\"", script);
                Assert.Contains("Get-RoleGroupMember", script);
                Assert.Contains("IIS://\" + $server + \"/W3SVC/AppPools/MSExchangeAutodiscoverAppPool", script);
                Assert.Contains("\"Exchange Organization Management\" role group", script);
                Assert.DoesNotContain("__", script);
                Assert.DoesNotContain("{", script.Substring(0, script.IndexOf("#>")));
            }
            Assert.Contains("update script", configuration.updateScript);
            Assert.Contains("rollback script", configuration.rollbackScript);
        }

        [Fact]
        public void Asn1ReadsDefiniteLengthsContextTagsAndObjectIdentifiers()
        {
            // SEQUENCE (long-form length) { OID 2.5.29.17, [2] "a.b", OCTET STRING of 130 bytes }
            byte[] data = new byte[] { 0x30, 0x81, 0x8F, 0x06, 0x03, 0x55, 0x1D, 0x11, 0x82, 0x03, 0x61, 0x2E, 0x62, 0x04, 0x81, 0x82 }
                .Concat(new byte[130]).ToArray();
            // Lengths check out: the OID takes 5 bytes, the [2] string 5, and the octet string 3
            // header bytes (04 81 82, the long form for 130) plus 130, so the sequence holds 143
            // bytes (0x8F); 3 header bytes plus 143 give EncodedSize 146, the whole array.
            ASN1 root = new ASN1();
            Assert.True(root.Parse(data));
            Assert.True(root.IsSequence);
            Assert.Equal(3, root.ChildCount);
            // Children are reached both by number and by a string path: "0" is the first child and
            // "[2]" the child with context tag 2; an index out of range ("5") or a path below a
            // primitive ("0.1") gives a null instance instead of throwing.
            Assert.Equal("2.5.29.17", root["0"].ToString());
            Assert.True(root[1].IsPrimitivePrivateContext(2));
            Assert.Equal("a.b", root["[2]"].ToString(ASN1.Ia5String));
            Assert.Equal(130, root[2].ValueSize);
            Assert.Equal(data.Length, root.EncodedSize);
            Assert.True(root.FindObjectIdentifier("2.5.29.17").IsObjectIdentifier);
            Assert.True(root["5"].IsNullInstance);
            Assert.True(root["0.1"].IsNullInstance);

            // A failed parse (20 of the 146 bytes) reports truncation through LastErrorMessage and
            // leaves no children, even though the earlier parse had filled the same object.
            Assert.False(root.Parse(data.Take(20).ToArray()));
            Assert.Equal("A value has been truncated.", root.LastErrorMessage);
            Assert.Equal(0, root.ChildCount);
        }

        [Fact]
        public void Asn1ReadsNestedIndefiniteLengthsAndRefusesANegativeLength()
        {
            // SEQUENCE (indefinite) { SEQUENCE (indefinite) { INTEGER 1 } INTEGER 2 }
            byte[] data = new byte[] { 0x30, 0x80, 0x30, 0x80, 0x02, 0x01, 0x01, 0x00, 0x00, 0x02, 0x01, 0x02, 0x00, 0x00 };
            // An indefinite length (0x80) ends at two zero bytes: the inner sequence's EncodedData
            // keeps its own 00 00, the outer ValueSize 10 is the inner 7 bytes plus the 3 of
            // INTEGER 2 without the outer end marker, and EncodedSize counts all 14.
            ASN1 root = new ASN1();
            Assert.True(root.Parse(data));
            Assert.Equal(2, root.ChildCount);
            Assert.Equal(new byte[] { 0x30, 0x80, 0x02, 0x01, 0x01, 0x00, 0x00 }, root[0].EncodedData);
            Assert.Equal(new byte[] { 0x02, 0x01, 0x02 }, root[1].EncodedData);
            Assert.Equal(10, root.ValueSize);
            Assert.Equal(data.Length, root.EncodedSize);

            // Length byte 0x84 says four length bytes follow; FF FF FF F0 read as a 32-bit signed
            // number is negative, so Parse must return false.
            Assert.False(root.Parse(new byte[] { 0x04, 0x84, 0xFF, 0xFF, 0xFF, 0xF0 }));
        }

        [Fact]
        public void ParseExchangeVersionReadsTheMajorVersionInEachForm()
        {
            // The major version is found in each form shown: a plain dotted version, a number
            // followed by one in parentheses, and "Version 15.0 (Build ...)"; 8 maps to 2007, 14
            // to 2010 and 15 to 2013, while 6, 114 and null give NotSupported.
            Assert.Equal(ExchangeConfiguration.ExchangeVersions.Exchange2007, ExchangeConfiguration.ParseExchangeVersion("8.3.83.6"));
            Assert.Equal(ExchangeConfiguration.ExchangeVersions.Exchange2010, ExchangeConfiguration.ParseExchangeVersion("0.10 (14.0.100.0)"));
            Assert.Equal(ExchangeConfiguration.ExchangeVersions.Exchange2013, ExchangeConfiguration.ParseExchangeVersion("Version 15.0 (Build 516.32)"));
            Assert.Equal(ExchangeConfiguration.ExchangeVersions.NotSupported, ExchangeConfiguration.ParseExchangeVersion("6.5.7638.1"));
            Assert.Equal(ExchangeConfiguration.ExchangeVersions.NotSupported, ExchangeConfiguration.ParseExchangeVersion("Version 114.0"));
            Assert.Equal(ExchangeConfiguration.ExchangeVersions.NotSupported, ExchangeConfiguration.ParseExchangeVersion(null));
        }

        [Fact]
        public void PSResultObjectLooksUpNamesWithoutCaseAndTheFirstOneWins()
        {
            // Names are matched without case, so "name" added after "Name" does not replace the
            // first value; the indexer gives "" for a missing name where GetValue gives null, and
            // an array value comes back as object[].
            PSResultObject result = new PSResultObject();
            result.Add("Name", "CAS1");
            result.Add("name", "CAS2");
            result.Add("Members", new object[] { "CAS1" });
            Assert.Equal("CAS1", result["NAME"]);
            Assert.Equal("", result["Missing"]);
            Assert.Null(result.GetValue("Missing"));
            Assert.IsType<object[]>(result.GetValue("members"));
        }

        [Fact]
        public void LogFileWritesEachSectionAndErrorsWithTheirDetail()
        {
            Stand.Organization();
            // The expected layout is a separator line, the session start, the section start, one
            // line not checked here, the error's message and detail on lines of their own, the
            // section end marked failed because EndSection got false, and the session end.
            LogFile log = new LogFile();
            Assert.True(log.Open());
            log.StartSection("ReadServiceSettings");
            log.AppendEvent(new ErrorInfo("Could not read.", "Access denied"));
            log.EndSection(false);
            log.Close();

            string[] lines = File.ReadAllLines(log.FileName);
            Assert.Equal("//////////////////////////////////////////////////////", lines[0]);
            Assert.EndsWith("UTC - StartSession", lines[1]);
            Assert.EndsWith("UTC - StartReadServiceSettings", lines[2]);
            Assert.Equal(new[] { "Could not read.", "Access denied" }, lines.Skip(4).Take(2));
            Assert.EndsWith("UTC - EndReadServiceSettings...failed", lines[6]);
            Assert.EndsWith("UTC - EndSession", lines[7]);
        }
    }
}
