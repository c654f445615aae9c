/*
 * Entry point that fixes the working directory, writes the Run entry, exits when more than one
 * process named EltaNia is running, and otherwise runs the hidden Updater form whose timer drives
 * update checks.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace EltaNia
{
    class UpdaterMain
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Set Working Directory
            Constants.SetWorkingDirectory();
            Constants.SetStartup();
            var updaterProcesses = Process.GetProcessesByName("EltaNia");
            if (updaterProcesses.Length > 1)
            {
                Environment.Exit(0);
                return;
            }
            Application.Run(new Updater());
        }

        
    }
}
