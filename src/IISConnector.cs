/*
 * Controls and queries IIS application pools through the ADSI IIS provider. It binds a
 * DirectoryEntry to the pool's path under W3SVC/AppPools, then invokes Recycle, Start or Stop, or
 * reads AppPoolState. Each method reports failure as false or "unknown" instead of throwing. Only
 * recycling takes a machine name and logs its path and any error to the shared log. Start, stop
 * and status act on the local machine and log nothing.
 */
using System;
using System.DirectoryServices;


namespace VelteTo
{
    class IISConnector
    {
        // Recycle an IIS application pool.
        public static bool RecycleApplicationPool(string appPoolName)
        {
            // Local overload: passes the local computer name.
            return RecycleApplicationPool(appPoolName, Environment.MachineName);
        }

        public static bool RecycleApplicationPool(string appPoolName, string machineName)
        {
            string adsPath = "IIS://" + machineName + "/W3SVC/AppPools/" + appPoolName;

            try
            {
                Globals.LogFile.AppendEvent("Recycling: " + adsPath);

                // using disposes the bound entry even when Invoke throws.
                using (DirectoryEntry de = new DirectoryEntry(adsPath))
                {
                    // Calls the named ADSI method with no arguments. Any exception from binding or
                    // invoking is caught below and logged.
                    de.Invoke("Recycle", null);
                    return true;
                }
            }
            catch (Exception exc)
            {
                Globals.LogFile.AppendEvent(exc.Message);
            }

            return false;
        }

        // Start an IIS application pool.
        public static bool StartApplicationPool(string appPoolName)
        {
            string adsPath = "IIS://" + Environment.MachineName + "/W3SVC/AppPools/" + appPoolName;

            try
            {
                using (DirectoryEntry de = new DirectoryEntry(adsPath))
                {
                    // Failures are swallowed with no log entry, unlike RecycleApplicationPool.
                    de.Invoke("Start", null);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        // Stop an IIS application pool.
        public static bool StopApplicationPool(string appPoolName)
        {
            string adsPath = "IIS://" + Environment.MachineName + "/W3SVC/AppPools/" + appPoolName;

            try
            {
                using (DirectoryEntry de = new DirectoryEntry(adsPath))
                {
                    de.Invoke("Stop", null);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        // Get the IIS application pool status as a string value.
        public static string GetApplicationPoolStatus(string appPoolName)
        {
            string adsPath = "IIS://" + Environment.MachineName + "/W3SVC/AppPools/" + appPoolName;

            try
            {
                using (DirectoryEntry de = new DirectoryEntry(adsPath))
                {
                    // ApplicationPoolState values
                    // 1 = starting
                    // 2 = running
                    // 3 = stopping
                    // 4 = stopped

                    int state = (int)de.InvokeGet("AppPoolState");
                    // Values outside the four listed states fall out of the switch and return
                    // "unknown", the same as a failed read.
                    switch (state)
                    {
                        case 1:
                            return "Starting";
                        case 2:
                            return "Running";
                        case 3:
                            return "Stopping";
                        case 4:
                            return "Stopped";
                    }
                }
            }
            catch
            {
            }

            return "unknown";
        }

    }
}
