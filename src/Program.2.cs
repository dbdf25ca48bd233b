using System;
using System.Windows.Forms;

namespace VelteTo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The worker must be running before any page queues commands, and pages read the
            // images in InitializePages.
            Globals.InitializeImages();
            Globals.InitializeWorkerThread();

            // This runs before the log file is opened below.
            Globals.exchangeConfiguration.DetermineExchangeVersion();

            Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Globals.LogFile.Open();
			Globals.LogFile.logdisplay = true;
			Application.Run(new WizardSheet());
			// This stops only after the form closes, so commands still queued then are discarded.
			Globals.StopWorkerThread();
			Globals.LogFile.Close();
        }
    }
}
