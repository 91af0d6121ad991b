/*
 * Refreshes the shared cloud configuration client on a repeating timer whose interval comes from
 * app settings in seconds, defaulting to three days. The constructor configures and starts the
 * timer at once, and each tick calls Refresh and logs any failure. Disposing the poller disposes
 * its timer.
 */
using Autodesk.Dorvanex.ApplicationServices;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.C4R.PAC.Core;
using System;
using System.Configuration;
using System.Timers;

namespace Autodesk.C4R.PAC
{
    internal class CloudConfigPoller : IDisposable
    {
        private static readonly int DEFAULT_POLL_CONFIG_FREQUENCY_SECS = (int)TimeSpan.FromDays(3).TotalSeconds;
        /// <summary>
        /// Each instance has its own timer, so disposing one poller leaves the others polling and a
        /// poller constructed later starts its own.
        /// </summary>
        private Timer pollerTimer = new Timer();
        private bool disposedValue = false;

        public CloudConfigPoller()
        {
            var frequencyStr = ConfigurationManager.AppSettings["PollConfigFrequencySec"];
            // A non-numeric setting makes Convert.ToInt32 throw here, so the constructor fails
            // before the timer starts.
            var frequency = !string.IsNullOrWhiteSpace(frequencyStr) ? Convert.ToInt32(frequencyStr) : DEFAULT_POLL_CONFIG_FREQUENCY_SECS;

            pollerTimer.AutoReset = true;
            // Seconds become milliseconds; the three-day default of 259200 seconds gives
            // 259200000.
            pollerTimer.Interval = frequency * 1000;
            pollerTimer.Elapsed += RefreshCloudConfig;
            pollerTimer.Start();

            Context.GetLogger().Info($"Successfully started CloudConfigPoller with {frequency} seconds interval.");
        }

        private static void RefreshCloudConfig(object src, ElapsedEventArgs e)
        {
            try
            {
                Context.GetLogger().Info("Refresh cloud config from Cloud Front.");
                PacConfigClient.Instance.Refresh();
            }
            catch (Exception ex)
            {
                // Failures are logged, and the timer keeps firing for the next attempt.
                Context.GetLogger().Error("Failed to refresh cloud config!", ex);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call with disposing true disposes the timer; later calls do nothing.
            if (!disposedValue && disposing)
            {
                pollerTimer.Dispose();
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
