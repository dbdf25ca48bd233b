using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelteTo.Tests
{
    /// <summary>
    /// The install state of an Exchange 2010 client access server, set up as the README's start
    /// command does: the registry entry, the certificate in the local machine's store, a fresh copy
    /// of the sample organization with this machine's name, and a working folder of its own.
    /// </summary>
    static class Stand
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        public static readonly string Thumbprint = "C6E4FC78AB3686AE3450848BFFB3321EB484C456";

        static Stand()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "velteto-tests-registry"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Microsoft Exchange v14"))
                key.SetValue("DisplayVersion", "14.3.123.4");

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(new X509Certificate2(File.ReadAllBytes(Path.Combine(Root, "stubs/mail.corp.local.crt"))));
            store.Close();
        }

        /// <summary>
        /// A new working folder with a fresh organization; edit changes the sample's text first.
        /// </summary>
        public static string Organization(Func<string, string> edit = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "velteto-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            string text = File.ReadAllText(Path.Combine(Root, "stubs/organization.xml"));
            string path = Path.Combine(folder, "organization.xml");
            File.WriteAllText(path, (edit == null ? text : edit(text)).Replace("__MACHINE__", Environment.MachineName));
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_DATA", path);
            Globals.exchangeConfiguration = new ExchangeConfiguration();
            Globals.exchangeConfiguration.DetermineExchangeVersion();
            return path;
        }

        /// <summary>
        /// Runs one of ExchangeConfiguration's commands as the worker does; returns what it notified.
        /// </summary>
        public static List<PSWorkerCommandNotifier> Run(string command, Action<PSThreadCommand> step)
        {
            Recorder recorder = new Recorder();
            PSThreadCommand threadCommand = new PSThreadCommand();
            threadCommand.command = command;
            threadCommand.notifierCallback = recorder;
            step(threadCommand);
            return recorder.Notes;
        }

        /// <summary>
        /// Connects and reads what AnalyzePage reads after the permission check.
        /// </summary>
        public static ExchangeConfiguration Analyzed()
        {
            ExchangeConfiguration configuration = Globals.exchangeConfiguration;
            foreach (PSWorkerCommandNotifier note in Run("ExchangeConnect", configuration.Connect)
                .Concat(Run("ExchangeReadCommandSettings", configuration.ReadCommandSettings))
                .Concat(Run("ExchangeReadCertificateSettings", configuration.ReadCertificateSettings))
                .Concat(Run("ExchangeReadCASArraySettings", configuration.ReadCASArraySettings)))
                Assert.False(note.CommandFailed, note.command);
            return configuration;
        }

        public static T Page<T>(WizardSheet sheet) where T : WizardPage
        {
            return sheet.Controls.OfType<T>().Single();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Shows a page of the sheet the way WizardSheet.MoveNextPage does.
        /// </summary>
        public static void Show(WizardSheet sheet, WizardPage page)
        {
            foreach (WizardPage other in sheet.Controls.OfType<WizardPage>())
                other.Visible = false;
            page.ActivatingPage(true);
            page.Visible = true;
            page.PageActivated(true);
        }

        public static string[] Data(string path, string element, string attribute)
        {
            return System.Xml.Linq.XDocument.Load(path).Root.Elements(element).Select(e => (string)e.Attribute(attribute)).ToArray();
        }
    }

    public class Recorder : WizardPage
    {
        public List<PSWorkerCommandNotifier> Notes = new List<PSWorkerCommandNotifier>();

        protected override void AsyncCommandNotification(PSWorkerCommandNotifier commandNotifier)
        {
            Notes.Add(commandNotifier);
        }
    }

    /// <summary>
    /// Answers the wizard's message boxes while a test waits on the UI thread, and keeps their text.
    /// </summary>
    sealed class Ui : IDisposable
    {
        public List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public Ui()
        {
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = Answer;
                }
            };
            timer.Start();
        }

        public void WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
