/*
 * Main takes a run file and a script file, builds one MedicaidMaMain and runs the WebViewer form
 * on it until that form closes. The constructor fills its own public string fields and a
 * WebScript's fields from name=value files by reflection. It then lists the script's three
 * download selections as file types and creates one WebDriver. The Write methods append lines to
 * four text files in the run file's folder under one static lock, so background threads such as
 * AutoDialog's can log alongside the form's thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using IeDriver;

namespace WebEcs {
    /// <summary>
    /// Holds one run: the settings read from the run file, the portal's script, the shared browser
    /// driver and the activity, capture, error and status files written beside the run file for
    /// the program that called this one.
    /// </summary>
    public class MedicaidMaMain {

        /// <summary>
        /// Readonly, so LoadSettings leaves these names alone even when the run file names them.
        /// </summary>
        public readonly string WEB_ECS_PASSWORD_CHANGE = "WEB_ECS_PASSWORD_CHANGE";
        public readonly string WEB_ECS_TRACKING_NUMBER = "WEB_ECS_TRACKING_NUMBER";

        // Set from the run file
        public string sRunMode = "";
        public string sTransmitMode = "";
        public string sUsername = "";
        public string sPassword = "";
        public string sNewPassword = "";
        public string sSubmitterId = "";
        public string sDownloadFrom = "";
        public string sDownloadThru = "";

        // Set while the viewer runs
        public string sViewerFileTypeSearch = "";
        public string sViewerFileUrl = "";
        public int iViewerFilesDownloaded = 0;
        public int iViewerFilesUploaded = 0;
        /// <summary>
        /// Filled in the constructor from the script's three download selections;
        /// WebDriver.GetFileNamesAndLinksHref keeps only the links whose text ends with one of
        /// these entries.
        /// </summary>
        public ArrayList alFileTypes = new ArrayList();
        public Hashtable htViewerFileList = new Hashtable();
        // Set by the viewer once a search's results are in htViewerFileList
        public AutoResetEvent oViewerFileListFilled = new AutoResetEvent(false);

        public WebScript webScript = new WebScript();
        public WebDriver webDriver = null;
        public WebDriver ieDriver = null;

        private string sOutputDirectory = "";
        private static readonly object oFileLock = new object();

        //-----------------------------------------------------------------
        public MedicaidMaMain(string sRunFile, string sScriptFile) {
            // Taken once from the run file's full path, so a relative path is resolved against the
            // working directory at start and every output file lands beside the run file.
            sOutputDirectory = Path.GetDirectoryName(Path.GetFullPath(sRunFile));
            LoadSettings(this, sRunFile);
            // The script must be loaded before the next lines copy its download selections; any
            // field the file doesn't name keeps its start value.
            LoadSettings(webScript, sScriptFile);

            alFileTypes.Add(webScript.sDownloadSelection999);
            alFileTypes.Add(webScript.sDownloadSelectionTA1);
            alFileTypes.Add(webScript.sDownloadSelection835);

            // There is one browser: both names hold the same driver.
            webDriver = new WebDriver();
            ieDriver = webDriver;
        }
        //-----------------------------------------------------------------
        [STAThread]
        static void Main(string[] args) {
            if (args.Length < 2) {
                Console.Error.WriteLine("Usage: WebEcs.exe RUNFILE SCRIPTFILE");
                return;
            }
            MedicaidMaMain main = new MedicaidMaMain(args[0], args[1]);
            // Blocks until the WebViewer closes; this STA thread's message loop is also where
            // WebDriver posts its DocumentCompleted events.
            Application.Run(new WebViewer(main));
        }
        //-----------------------------------------------------------------
        // Reads name=value lines into the public string fields of the same names
        public static void LoadSettings(object oSettings, string sFile) {
            // Each line splits at its first '=', so a value may itself hold '=': 'sUsername =
            // ab=c' sets sUsername to 'ab=c'. A line with no '=' or starting with one is skipped,
            // a name that isn't a public writable string field is ignored, and a later line for
            // the same name overwrites an earlier one.
            foreach (string sLine in File.ReadAllLines(sFile)) {
                int iEquals = sLine.IndexOf('=');
                if (iEquals < 1) {
                    continue;
                }
                FieldInfo fi = oSettings.GetType().GetField(sLine.Substring(0, iEquals).Trim());
                if (fi != null && fi.FieldType == typeof(string) && !fi.IsInitOnly) {
                    fi.SetValue(oSettings, sLine.Substring(iEquals + 1).Trim());
                }
            }
        }
        //-----------------------------------------------------------------
        // Transmit mode letters: U uploads claims, D downloads responses, R downloads remittance
        public bool CheckIfDoingUpload(string sMode) {
            // Case-insensitive letter tests, so one mode can ask for several jobs: 'ud' gives true
            // for upload and download and false for remittance.
            return sMode.ToUpper().Contains("U");
        }
        public bool CheckIfDoingDownload(string sMode) {
            return sMode.ToUpper().Contains("D");
        }
        public bool CheckIfDoingRemittance(string sMode) {
            return sMode.ToUpper().Contains("R");
        }
        //-----------------------------------------------------------------
        public void WriteActivityFile(string sActivity) {
            AppendLine("WebEcsActivity.txt", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " " + sActivity);
        }
        public void WriteCaptureFile(string sCapture, int iIndent) {
            // Each indent level adds two spaces after the timestamp, so iIndent 2 gives four.
            AppendLine("WebEcsCapture.txt", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " " + new string(' ', iIndent * 2) + sCapture);
        }
        public void WriteErrorFile(string sError, int iErrorCode) {
            AppendLine("WebEcsError.txt", iErrorCode + " " + sError);
        }
        public void WriteExceptionError(string sError, Exception ee) {
            WriteCaptureFile(sError + ": " + ee.Message, 0);
            WriteErrorFile(sError + ": " + ee.Message, WebViewer.EXCEPTION_ERROR);
        }
        public void WriteStatusFile(string sKey, string sValue) {
            // A key written twice appears twice, because lines are only ever appended and never
            // rewritten.
            AppendLine("WebEcsStatus.txt", sKey + "=" + sValue);
        }
        private void AppendLine(string sFileName, string sLine) {
            lock (oFileLock) {
                File.AppendAllText(Path.Combine(sOutputDirectory, sFileName), sLine + Environment.NewLine);
            }
        }
    }
}
