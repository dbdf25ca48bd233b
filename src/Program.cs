/*
 * Entry point: opens a PowerShell runspace, loads images, starts the worker thread, determines the
 * Exchange version and opens the log before showing the wizard, then stops the worker and closes
 * the log once the wizard closes. The finally block disposes the runspace even when any of these
 * steps throws.
 */
using System;
using System.Windows.Forms;
using System.Management.Automation.Runspaces;
using VelteTo.Properties;


namespace VelteTo
{
    static class Program
    {

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Globals.powerShellRunspace = RunspaceFactory.CreateRunspace();
                Globals.powerShellRunspace.Open();

                Globals.InitializeImages();
                Globals.InitializeWorkerThread();

                Globals.exchangeConfiguration.DetermineExchangeVersion();

                Globals.LogFile.Open();
                Globals.LogFile.logdisplay = true;
                Application.Run(new WizardSheet());
                Globals.StopWorkerThread();
                Globals.LogFile.Close();
            }
            finally
            {
                if (Globals.powerShellRunspace != null)
                    Globals.powerShellRunspace.Dispose();
            }
        }
    }
}
