/*
 * Holds process-wide state: the app title and script file names, the shared log, the Exchange
 * configuration, status icons, the PowerShell runspace and the background thread that runs
 * PowerShell commands. InitializeImages and InitializeWorkerThread must run before the icons or
 * PostAsyncPSCommand are used, because those fields stay null until then. StopWorkerThread shuts
 * the worker down and waits for it. The utility region reads the current user's distinguished name
 * through secur32, and the executable's name, which LogFile uses to name its file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using System.Management.Automation.Runspaces;


namespace VelteTo
{
    class Globals
    {
        public const string appTitle = "SyviTec Internal Name Tool";
        public const string updateScriptFileName = "UpdateExchangeInternalNameScript.ps1";
        public const string rollbackScriptFileName = "RollbackExchangeInternalNameScript.ps1";

        public static Bitmap greenCheck;
        public static Bitmap warning16x16;
        public static Bitmap error16x16;
        public static Bitmap greenLight;
        public static Bitmap yellowLight;
        public static Bitmap blankLight;
        public static Bitmap blueLight;
        public static Bitmap redLight;
        public static Bitmap bulletPoint;

        public static Runspace powerShellRunspace;
        public static PSWorkerThread psWorkerThreadObject;
        public static Thread psWorkerThreadHandle;
        public enum ExecuteType { SaveScriptsOnly, All };
        public static ExecuteType executeType;

        public static LogFile LogFile
        {
            get { return logFile; }
        }

        /// <summary>
        /// The static initializers create the configuration and the log once per process. The log
        /// has no file until LogFile.Open runs, so appends made before that are dropped.
        /// </summary>
        public static ExchangeConfiguration exchangeConfiguration = new ExchangeConfiguration();
        private static LogFile logFile = new LogFile();
        public static string lastErrorMessage = "";

        // Set to true to process the script without making any changes.
        public static bool simulateExchange = false;

        public static bool InitializeImages()
        {
            greenCheck = Properties.Resources.GreenCheck;
            // Uses each bitmap's top-left pixel colour as its transparent colour, so every pixel
            // of exactly that colour becomes see-through.
            greenCheck.MakeTransparent(greenCheck.GetPixel(0, 0));

            warning16x16 = Properties.Resources.Warning16x16;
            warning16x16.MakeTransparent(warning16x16.GetPixel(0, 0));

            error16x16 = Properties.Resources.Error16x16;
            error16x16.MakeTransparent(error16x16.GetPixel(0, 0));

            greenLight = Properties.Resources.GreenLight;
            greenLight.MakeTransparent(greenLight.GetPixel(0, 0));

            yellowLight = Properties.Resources.YellowLight;
            yellowLight.MakeTransparent(yellowLight.GetPixel(0, 0));

            blankLight = Properties.Resources.BlankLight;
            blankLight.MakeTransparent(blankLight.GetPixel(0, 0));

            blueLight = Properties.Resources.BlueLight;
            blueLight.MakeTransparent(blueLight.GetPixel(0, 0));

            redLight = Properties.Resources.RedLight;
            redLight.MakeTransparent(redLight.GetPixel(0, 0));

            bulletPoint = Properties.Resources.BulletPoint;
            bulletPoint.MakeTransparent(bulletPoint.GetPixel(0, 0));

            // Returns true unconditionally.
            return true;
        }

        public static bool InitializeWorkerThread()
        {
            psWorkerThreadObject = new PSWorkerThread();
            // The thread runs PSWorkerThread.Run. New threads are foreground threads by default,
            // so the process stays alive until Run returns.
            psWorkerThreadHandle = new Thread(psWorkerThreadObject.Run);
            psWorkerThreadHandle.Start();
            return true;
        }

        public static void StopWorkerThread()
        {
            // Signals shutdown before Join; otherwise Join would wait for Run to return on its
            // own.
            if (psWorkerThreadObject != null)
                psWorkerThreadObject.InitiateShutdown();

            if (psWorkerThreadHandle != null)
                psWorkerThreadHandle.Join();
        }

        /// <summary>
        /// Requires InitializeWorkerThread to have run; before that the worker object is null and
        /// this call throws.
        /// </summary>
        public static void PostAsyncPSCommand(string command, WizardPage notifierCallback)
        { 
            // Do the command on the worker thread instead of the GUI thread.
            psWorkerThreadObject.AddCommandToQueue(command, notifierCallback);
        }


        #region Utility Functions
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        public extern static
        int GetUserNameEx(int nameFormat, System.Text.StringBuilder userName, ref
        int userNameSize);

        // Returns the fully qualified distinguished name of the current user,
        // or an empty string on error.
        public static string GetCurrentUserDN()
        {
            try
            {
                // On non-NT platforms the API is not called and the empty string is returned.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                    int size = sb.Capacity;
                    // size starts at the buffer's capacity of 1024 characters and is passed by
                    // reference. A zero return means failure and falls through to the empty
                    // string.
                    if (GetUserNameEx(1 /* NameFullyQualifiedDN */, sb, ref size) != 0)
                    {
                        return sb.ToString();
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        public static string GetAppName()
        {
            // The executable's name without folder or extension, which LogFile uses as the log
            // file's base name.
            return Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        }


        public static string GetAppFileName()
        {
            return Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        }

        #endregion Utility Functions
    }
}
