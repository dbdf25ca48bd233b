using System;
using System.Windows.Forms;
using System.Management.Automation.Runspaces;
using VelteTo.Properties;


namespace VelteTo
{
    /// <summary>
    /// Application entry point. Owns the single PowerShell runspace that the rest of the wizard
    /// reaches through Globals.
    /// </summary>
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

                // The runspace is created and opened before the wizard form exists, so every page
                // can use it from the first screen.
                Globals.powerShellRunspace = RunspaceFactory.CreateRunspace();
                Globals.powerShellRunspace.Open();

                Application.Run(new Wizard());
            }
            finally
            {
                // The null check covers a failure before the runspace was assigned; the finally
                // disposes it even if the wizard throws.
                if (Globals.powerShellRunspace != null)
                    Globals.powerShellRunspace.Dispose();
            }
        }
    }
}
