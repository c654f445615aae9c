/*
 * Hidden WinForms form whose timer, every 300000 ms (five minutes), reads the local version from
 * version.json, asks the server for its version, and, when the server's is higher, stops running
 * Bradatro processes, downloads and unpacks the update zip over the application folder, and starts
 * Bradatro.exe again. currentVersionNo is static state written by readCurrentVersion and read by
 * runUpdate, so each tick calls them in that order. All of this runs on the UI thread inside the
 * tick, including a five-second sleep and the download.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using EltaNia.Models;
using EltaNia.Services;
using System.IO;
using System.Diagnostics;
using System.Security.Policy;
using System.IO.Compression;

namespace EltaNia
{
    public partial class Updater : Form
    {
        #region MEMBER VARIABLES

        /// <summary>
        /// Stays null until version.json is read and parsed; a null value blocks any update in
        /// runUpdate.
        /// </summary>
        public static System.Version currentVersionNo;

        public bool isUpdate = false;
        string fileAddress = @"C:\Users\sample.user\Desktop\Bradatro.zip";
        string fileDirectory = Application.StartupPath;
        string fileName = "\\TestFile.zip";
        
        #endregion

        #region CONSTRUCTORS
        public Updater()
        {
            InitializeComponent();
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Clears visibility on load so the form, already set to start minimized, stays off screen.
        /// </summary>
        private void Updater_Load(object sender, EventArgs e)
        {
            if (this.Visible == true)
            {
                this.Visible = false;
            }
        }
        /// <summary>
        /// Resets currentVersionNo first so a missing or unreadable file leaves it null rather than
        /// stale; only the first entry of Result is used.
        /// </summary>
        public void readCurrentVersion()
        {
            currentVersionNo = null;
            try
            {
                string jsonResponse;
                using (var reader = new StreamReader(fileDirectory + "\\version.json"))
                {
                    jsonResponse = reader.ReadToEnd();
                }
                Models.Version versionObj = JsonConvert.DeserializeObject<Models.Version>(jsonResponse);

                if (versionObj.Result.Length == 0)
                {
                    Console.WriteLine("Current Version is null");
                }
                else
                {
                    // TryParse leaves null for a malformed string such as "1.2a", which then
                    // blocks updating.
                    System.Version.TryParse(versionObj.Result[0].Version, out currentVersionNo);
                    Console.WriteLine("Current Version from file =" + versionObj.Result[0].Version.ToString()+currentVersionNo);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Proceeds only with connectivity, a nonempty server result and a known current version;
        /// any exception, including from GetVersion, is printed and swallowed so the timer keeps
        /// running.
        /// </summary>
        public void runUpdate()
        {
            try
            {
                if (Constants.CheckForInternetConnection())
                {
                    Models.Version versionObj = ServerQueries.GetVersion();

                    if (versionObj.Result.Length == 0)
                    {

                    }
                    else
                    {
                        System.Version serverVersion;
                        System.Version.TryParse(versionObj.Result[0].Version, out serverVersion);
                        // System.Version compares component by component, so 1.10.0 beats 1.9.0
                        // although it sorts lower as text; a failed server parse gives null, which
                        // never compares greater.
                        if (currentVersionNo != null && serverVersion > currentVersionNo)
                        {
                            // These locals shadow the fields of the same names; the zip URL comes
                            // from the UpdateFile app setting and the zip is saved beside the
                            // executable.
                            string fileAddress = System.Configuration.ConfigurationManager.AppSettings["UpdateFile"];
                            string fileDirectory = Application.StartupPath;
                            string fileName = "\\TestFile.zip";
                            Console.WriteLine(fileDirectory);
                            Console.WriteLine(fileName);
                            try
                            {
                                Thread.Sleep(5000);
                                if (!File.Exists(fileDirectory + fileName))
                                {
                                    File.Delete(fileDirectory + fileName);
                                    // Order matters: Bradatro is stopped before the download and
                                    // file replacement so its files can be overwritten, and
                                    // started only afterwards.
                                    stopProcess(fileDirectory, "Bradatro.exe");
                                    downloadFile(fileAddress, fileDirectory, fileName);

                                    restartProcess(fileDirectory, "Bradatro.exe");
                                }
                                else
                                {
                                    stopProcess(fileDirectory, "Bradatro.exe");
                                    downloadFile(fileAddress, fileDirectory, fileName);
                                    restartProcess(fileDirectory, "Bradatro.exe");
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }

                        }
                        else
                        {
                            Console.WriteLine(serverVersion + "" + currentVersionNo);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
          
        }

        /// <summary>
        /// Starts Bradatro.exe from the given directory only when no process named Bradatro is
        /// running, so a call after a failed stop does not launch a second copy.
        /// </summary>
        public static void restartProcess(string fileDirectory, string fileName)
        {
            try
            {
                Process[] _process = Process.GetProcessesByName("Bradatro");
                for (int i = 0; i < _process.Length; i++)
                {
                    Console.WriteLine(_process[i].Id);
                }
                Console.WriteLine("PROCESS LENGHT" + _process.Length);
                if (_process.Length == 0)
                {
                    Process.Start(fileDirectory+"\\Bradatro.exe");
                }
            }
            catch (Exception ex)
            {
                Console.Write("Process Failed to Kill and  Start" + ex.ToString());
            }
        }
        /// <summary>
        /// Kills every process named Bradatro and waits for each to exit so its files are released
        /// before replaceFiles runs; an exception on one process ends the loop and is only logged.
        /// </summary>
        public static void stopProcess(string fileDirectory, string fileName)
        {
            try
            {
                Process[] _process = Process.GetProcessesByName("Bradatro");
                for (int i = 0; i < _process.Length; i++)
                {
                    Console.WriteLine(_process[i].Id);
                }
                Console.WriteLine("PROCESS LENGHT" + _process.Length);
                for (int i = 0; i < _process.Length; i++)
                {
                    _process[i].Kill();
                    _process[i].WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Console.Write("Process Failed to Kill and  Start" + ex.ToString());
            }

        }
        
        /// <summary>
        /// Downloads the zip to directory plus fileName, extracts it into a fresh temp subfolder,
        /// moves its contents over the application folder and deletes the zip; a failure is logged
        /// and leaves earlier steps in place.
        /// </summary>
        public static void downloadFile(string fileAddress,string fileDirectory,string fileName)
        {
            try
            {

            var wc = new WebClient();

                // download the file using the webClient

                // where to save the download file(add here the path that you want to save the file)
                var saveDirectory = fileDirectory+"\\temp";

                // Removes a temp folder left by an earlier run, because ExtractToDirectory throws
                // when a file it writes already exists.
                deleteTempDirectory(saveDirectory);
                wc.DownloadFile(
                  // param1 = link of file
                  fileAddress,
                  // param2 = Path to save
                  fileDirectory+fileName
                );
               System.IO.Compression.ZipFile.ExtractToDirectory(fileDirectory+fileName, saveDirectory);
                replaceFiles(fileDirectory, saveDirectory);
                File.Delete(fileDirectory+fileName);
            }
            catch (Exception e)
            {
                Console.WriteLine("error" + e.Message);
            }
        }


        public static void deleteTempDirectory(string tempDirectory)
        {
            try
            {
                if (Directory.Exists(tempDirectory))
                {
                    Directory.Delete(tempDirectory, true);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Recursively moves each file from tempDirectory to the same name under fileDirectory,
        /// deleting an existing target first since File.Move does not overwrite; each subfolder is
        /// created under the target if needed and handled the same way, so temp\lib\a.dll ends up
        /// as lib\a.dll in the application folder.
        /// </summary>
        public static void replaceFiles(string fileDirectory, string tempDirectory)
        {
            foreach (var f in Directory.GetFiles(tempDirectory))
            {

                var fileInfo = new FileInfo(f);
                if (File.Exists(Path.Combine(fileDirectory, fileInfo.Name)))
                {
                    try
                    {
                        File.Delete(Path.Combine(fileDirectory, fileInfo.Name));
                        // A failure on one file is logged and the loop goes on with the remaining
                        // files.
                        File.Move(fileInfo.FullName, Path.Combine(fileDirectory, fileInfo.Name));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error" + e.Message);
                    }
                }
                else
                {
                    try
                    {
                        File.Move(fileInfo.FullName, Path.Combine(fileDirectory, fileInfo.Name));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error" + e.Message);
                    }
                }
            }
            foreach (var d in Directory.GetDirectories(tempDirectory))
                replaceFiles(Directory.CreateDirectory(Path.Combine(fileDirectory, Path.GetFileName(d))).FullName, d);
            // The recursive delete also removes any file that could not be moved.
            Directory.Delete(tempDirectory, true);

        }
        /// <summary>
        /// Exceptions are swallowed so a failed check never stops the timer; the next attempt comes
        /// on the next tick.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                readCurrentVersion();
                runUpdate();
             }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
