using System;
using System.ComponentModel;
using System.Diagnostics;
using LicenseTypes;
using Licensing;

namespace App.Startup
{
    internal static class Initializer
    {
        /// <summary>
        /// Runs before a licensed object is built; throws once the current process has run longer
        /// than the trial's TrialLimit.Runtime_Minutes.
        /// </summary>
        internal static void Prepare()
        {
            TimeSpan running = DateTime.Now - Process.GetCurrentProcess().StartTime;
            if (running.TotalMinutes > CodecLicenseProvider.Limits[(int)TrialLimit.Runtime_Minutes])
            {
                throw new LicenseException(typeof(Initializer), null, "The NetworkLib trial allows one hour a run.");
            }
        }
    }
}
