/*
 * Static helpers used at start-up and on each update check: a ping test against the host in the
 * PingHost app setting, registration of Bradatro.exe under the current user's Run key, setting the
 * working directory to the executable's folder, and console debug output shown only while a
 * debugger is attached.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace EltaNia
{
    public class Constants
    {

        #region MEMBER VARIABLES
        /// <summary>
        /// Returns true only when the ping reply is Success within the 3000 ms timeout; a missing
        /// host, a timeout or any ping exception all end in false.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            string host = System.Configuration.ConfigurationManager.AppSettings["PingHost"];
            bool result = false;
            Ping p = new Ping();
            Console.WriteLine("@Pinging");
            try
            {
                PingReply reply = p.Send(host, 3000);
                if (reply.Status == IPStatus.Success)
                    return true;
            }
            catch { }
            finally { p.Dispose(); }
            return result;
        }
        public static void SetStartup()
        {
          // The key is opened writable so the value can be set, and the value written points at
          // Bradatro.exe in this program's own base directory rather than at this program.
          Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string fileDirectory = AppDomain.CurrentDomain.BaseDirectory;
            rk.SetValue("Bradatro", fileDirectory + "Bradatro.exe");
            rk.Close();
        }
        public static void SetWorkingDirectory()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static void DebugInfo(string type, string method, string message)
        {
            try
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(type + ":@" + method + " message=" + message);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
