/*
 * Connects to the device manager's server object with repeated attempts, bounded by a one-shot
 * System.Timers.Timer. The timer's Elapsed handler runs on a thread-pool thread while this thread
 * sleeps between attempts.
 */
using System;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter
{
    public partial class COMAdapter
    {
        /// <summary>
        /// Creates the device manager's server object and hooks its Fire event to comAdapter_Fire.
        /// While creating it fails, it tries again every sleepingTimeForRegisteringCOMAdapter seconds
        /// until timeoutForRegisteringCOMAdapter seconds have passed; devManager then stays null and
        /// initializeCOMAdapter refuses the instance.
        /// </summary>
        private void registerCOMAdapter(String name,
                                        String language,
                                        String comclass)
        {
            LogManager.Debug(this, "[ENTER registerCOMAdapter] Name: " + name + " Language: " + language + " Class: " + comclass);

            // Interval is in milliseconds, so a timeout of 30 gives 30000.
            System.Timers.Timer registerTimer = new System.Timers.Timer(this.timeoutForRegisteringCOMAdapter * 1000);
            registerTimer.AutoReset = false;
            registerTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.registerTimer_Elapsed);
            // Reset before Start, so a flag left true by an earlier call does not end the loop at
            // once.
            this.timeoutForRegisteringCOMAdapterHasReached = false;
            registerTimer.Start();

            // The flag is read only before each attempt, so a sleep that has already begun always
            // runs to its end.
            while (this.devManager == null && !this.timeoutForRegisteringCOMAdapterHasReached)
            {
                try
                {
                    this.devManager = new BlMDevMg.CBlMDevMgObjClass();
                    this.devManager.Fire += new BlMDevMg._IMobileDevicesEvent_FireEventHandler(this.comAdapter_Fire);
                }
                catch (Exception ex)
                {
                    // Reset even if construction succeeded but hooking Fire threw, so the loop
                    // condition makes the next attempt.
                    this.devManager = null;
                    LogManager.Warn(this, "COM server could not be created, next try in " + this.sleepingTimeForRegisteringCOMAdapter + " s", ex);
                    System.Threading.Thread.Sleep(this.sleepingTimeForRegisteringCOMAdapter * 1000);
                }
            }
            // Disposing the timer also stops it when registration succeeds before it fires.
            registerTimer.Dispose();

            LogManager.Debug(this, "[LEAVE registerCOMAdapter] Registered: " + (this.devManager != null));
        }
    }
}
