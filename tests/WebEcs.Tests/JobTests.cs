/*
 * Runs the built WebEcs.exe under mono, end to end against the Portal program, which is started
 * with dotnet on a loopback port. Each test gets a fresh instance, so it has its own work folder,
 * port and portal process. The constructor seeds the portal data, starts it and waits for it to
 * listen. Run writes run.ini and a rewritten script.ini into the work folder, then polls the
 * program. The asserts read the files the run leaves in that folder and in the portal data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The runs share one X pointer, so they go one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebEcs.Tests {
    /// <summary>
    /// Each test runs WebEcs.exe as a user does, against the portal stand-in on a free loopback
    /// port with its own data folder, and reads what the run wrote.
    /// </summary>
    public class JobTests : IDisposable {
        /// <summary>
        /// The test output folder's parent names the build configuration, so the portal and the
        /// program are loaded from the same configuration. For example, in …/bin/Release/net48/ it
        /// gives "Release".
        /// </summary>
        private static readonly string sConfiguration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
        /// <summary>
        /// Requires the tests to run from somewhere below the folder holding WebEcs.sln.
        /// </summary>
        private static readonly string sRoot = FindRoot();

        private readonly string sWork = Path.Combine(Path.GetTempPath(), "webecs-" + Guid.NewGuid().ToString("N"));
        private readonly int iPort = FreePort();
        private Process portal;

        private string Data => Path.Combine(sWork, "portal");
        private string Upload => Path.Combine(sWork, "upload");
        private string Download => Path.Combine(sWork, "download");

        public JobTests() {
            Directory.CreateDirectory(Path.Combine(Data, "reports"));
            Directory.CreateDirectory(Upload);
            Directory.CreateDirectory(Download);
            // One pipe-separated account whose name, password and submitter id 1234567 match what
            // User writes into run.ini.
            File.WriteAllText(Path.Combine(Data, "users.txt"), "provider1|Secret#1|1234567,7654321|no\n");
            // Last-write dates are checked against the 03/01/2026–03/31/2026 range in User. A, B
            // and C fall inside, and D and E each miss by one day. The tests expect Download to
            // take only A.999 and B.TA1, and Remittance to take only C.835.
            Report("A.999", 2026, 3, 10);
            Report("B.TA1", 2026, 3, 31);
            Report("C.835", 2026, 3, 1);
            Report("D.999", 2026, 4, 1);
            Report("E.835", 2026, 2, 28);
            StartPortal("");
        }
        private void StartPortal(string sOptions) {
            string sPortal = Path.Combine(sRoot, "stubs", "Portal", "bin", sConfiguration, "net10.0", "Portal.dll");
            // Options are put directly before the quoted data folder, so any non-empty option
            // string must end in a space, as in "--SearchDelay 6000 ".
            portal = Process.Start(new ProcessStartInfo("dotnet", "\"" + sPortal + "\" --urls http://127.0.0.1:" + iPort + " " + sOptions + "\"" + Data + "\"") {
                UseShellExecute = false, RedirectStandardOutput = true
            });
            // Reading the redirected stdout keeps the portal from stalling on a full pipe.
            portal.BeginOutputReadLine();
            // Waits at most 100 × 200 ms = 20 s. If the portal never listens, the code goes on
            // anyway, and the test's asserts decide the result.
            for (int i = 0; i < 100 && !Listening(iPort); i++) {
                Thread.Sleep(200);
            }
        }
        /// <summary>
        /// Runs after each test, so no portal process or work folder outlives its test.
        /// </summary>
        public void Dispose() {
            portal.Kill();
            portal.WaitForExit();
            Directory.Delete(sWork, true);
        }

        //-----------------------------------------------------------------
        [Theory]
        [InlineData("1", "/test/login")]
        [InlineData("0", "/login")]
        public void Start_UnreachablePortal_WritesUrlAccessError(string sRunMode, string sLoginPath) {
            // The port is released right away, so nothing listens there and the login URL cannot
            // be reached.
            int iClosedPort = FreePort();
            // The run is stopped as soon as the error file appears, so its return value is not
            // checked.
            Run("sRunMode=" + sRunMode + "\nsTransmitMode=D", iClosedPort, 30, "WebEcsError.txt");

            Assert.Contains("Navigating to URL http://127.0.0.1:" + iClosedPort + sLoginPath, Output("WebEcsCapture.txt"));
            Assert.Equal("3 Cannot access 'http://127.0.0.1:" + iClosedPort + sLoginPath + "' !", Output("WebEcsError.txt").Trim());
        }

        [Theory]
        [InlineData("provider1", "wrong", "login name and/or password is invalid")]
        [InlineData("", "Secret#1", "username required and not set")]
        [InlineData("provider1", "", "password required and not set")]
        public void Login_Rejected_WritesUserLoginErrorAndExits(string sUsername, string sPassword, string sMessage) {
            // With no stop file, this passes only if the program exits by itself within 60 s after
            // the rejection.
            Assert.True(Run("sRunMode=1\nsTransmitMode=D\nsUsername=" + sUsername + "\nsPassword=" + sPassword, iPort, 60, null));

            Assert.Equal("5 Login was unsuccessful, " + sMessage, Output("WebEcsError.txt").Trim());
        }

        [Fact]
        public void Upload_SendsClaimsWithTestingTypeThenLogsOut() {
            File.WriteAllText(Path.Combine(Upload, "claims1.txt"), "ISA*claim~");

            Assert.True(Run(User("1", "U"), iPort, 90, null));

            // Run mode 1 sends the type with " Test" added. The portal assigns tracking number
            // 100001 and records it with the submitter id and file name.
            Assert.Equal("100001|1234567|837P Test|claims1.txt", File.ReadAllText(Path.Combine(Data, "uploads", "received.txt")).Trim());
            Assert.Equal("ISA*claim~", File.ReadAllText(Path.Combine(Data, "uploads", "100001-claims1.txt")));
            // A successfully uploaded file is expected to leave the upload folder.
            Assert.Empty(Directory.GetFiles(Upload));
            Assert.Equal("WEB_ECS_TRACKING_NUMBER=100001", Output("WebEcsStatus.txt").Trim());
            Assert.Contains("File '" + Path.Combine(Upload, "claims1.txt") + "' was successfully uploaded", Output("WebEcsActivity.txt"));
            Assert.Contains("to logout from website", Output("WebEcsCapture.txt"));
            Assert.Empty(Directory.GetFiles(Download));
        }

        [Fact]
        public void UploadThenDownload_SendsProductionTypeThenFetchesResponses() {
            File.WriteAllText(Path.Combine(Upload, "claims1.txt"), "ISA*claim~");

            Assert.True(Run(User("0", "UD"), iPort, 150, null));

            Assert.Equal("100001|1234567|837P|claims1.txt", File.ReadAllText(Path.Combine(Data, "uploads", "received.txt")).Trim());
            Assert.Equal(new[] { "A.999", "B.TA1" }, Downloaded());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(6000)]
        public void Download_FetchesResponsesInRangeThenLogsOut(int iSearchDelay) {
            // The portal is restarted with a search delay, so the program has to wait for search
            // results rather than read them at once.
            if (iSearchDelay > 0) {
                portal.Kill();
                portal.WaitForExit();
                StartPortal("--SearchDelay " + iSearchDelay + " ");
            }
            // The file list checked later lacks this file, so the run is expected to clear what
            // was already in the download folder.
            File.WriteAllText(Path.Combine(Download, "old.999"), "from an earlier run");

            Assert.True(Run(User("1", "D"), iPort, 150, null));

            Assert.Equal(new[] { "A.999", "B.TA1" }, Downloaded());
            Assert.Equal(File.ReadAllText(Path.Combine(Data, "reports", "A.999")), File.ReadAllText(Path.Combine(Download, "A.999")));
            Assert.Contains("2 Files have now been downloaded", Output("WebEcsCapture.txt"));
            Assert.Contains("to logout from website", Output("WebEcsCapture.txt"));
            // A download-only run must not reach the upload path.
            Assert.False(File.Exists(Path.Combine(Data, "uploads", "received.txt")));
        }

        [Fact]
        public void Remittance_FetchesOnly835InRangeThenLogsOut() {
            Assert.True(Run(User("0", "R"), iPort, 90, null));

            Assert.Equal(new[] { "C.835" }, Downloaded());
            Assert.Contains("1 Files have now been downloaded", Output("WebEcsCapture.txt"));
            Assert.Contains("to logout from website", Output("WebEcsCapture.txt"));
        }

        //-----------------------------------------------------------------
        private static string User(string sRunMode, string sTransmitMode) {
            // Dates are written month/day/year. Both ends are meant to be inclusive, as the 03/01
            // and 03/31 reports show.
            return "sRunMode=" + sRunMode + "\nsTransmitMode=" + sTransmitMode + "\nsUsername=provider1\nsPassword=Secret#1\n" +
                "sSubmitterId=1234567\nsDownloadFrom=03/01/2026\nsDownloadThru=03/31/2026";
        }
        // Runs the program; true when it exits by itself. Where sUntilFile is given, the run is
        // ended once that file is written.
        private bool Run(string sRunFile, int iPortalPort, int iSeconds, string sUntilFile) {
            // Relative names in the program's arguments resolve against WorkingDirectory, so
            // run.ini, script.ini and the WebEcs*.txt outputs all sit in sWork.
            File.WriteAllText(Path.Combine(sWork, "run.ini"), sRunFile + "\n");
            // The replacements are literal. If WebScript.ini stops containing these exact texts,
            // the script keeps the old port or folders without any error.
            File.WriteAllText(Path.Combine(sWork, "script.ini"), File.ReadAllText(Path.Combine(sRoot, "src", "WebScript.ini"))
                .Replace("127.0.0.1:5080", "127.0.0.1:" + iPortalPort)
                .Replace("sUploadDirectory=upload", "sUploadDirectory=" + Upload)
                .Replace("sDownloadDirectory=download", "sDownloadDirectory=" + Download));
            string sExe = Path.Combine(sRoot, "src", "bin", sConfiguration, "net48", "WebEcs.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + sExe + "\" run.ini script.ini") {
                UseShellExecute = false, WorkingDirectory = sWork
            };
            // Mono's file dialogs keep their last folder in ~/.mono; an earlier test's folder is gone.
            start.EnvironmentVariables["HOME"] = sWork;
            using (Process program = Process.Start(start)) {
                // Polls every 250 ms until the program exits, the deadline passes or the stop file
                // has content.
                for (DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds); DateTime.Now < dtEnd && !program.HasExited; Thread.Sleep(250)) {
                    // Output returns "" for both a missing file and an empty one, so an empty stop
                    // file does not end the run.
                    if (sUntilFile != null && Output(sUntilFile) != "") {
                        break;
                    }
                }
                // HasExited is read before the kill, so a run that had to be killed reports false.
                bool bExited = program.HasExited;
                if (!bExited) {
                    program.Kill();
                    program.WaitForExit();
                }
                return bExited;
            }
        }
        private string Output(string sName) {
            string sPath = Path.Combine(sWork, sName);
            // Returns "" when the file is missing, so asserts on an absent output fail as
            // mismatches rather than exceptions.
            return File.Exists(sPath) ? File.ReadAllText(sPath) : "";
        }
        private string[] Downloaded() {
            // Ordinal order makes the result stable for comparison with the expected arrays, for
            // example "A.999" before "B.TA1".
            return Directory.GetFiles(Download).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }
        private void Report(string sName, int iYear, int iMonth, int iDay) {
            string sPath = Path.Combine(Data, "reports", sName);
            File.WriteAllText(sPath, "ISA*report " + sName + "~");
            // Noon keeps the timestamp on the intended calendar day.
            File.SetLastWriteTime(sPath, new DateTime(iYear, iMonth, iDay, 12, 0, 0));
        }
        private static string FindRoot() {
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(di.FullName, "WebEcs.sln"))) {
                di = di.Parent;
            }
            return di.FullName;
        }
        private static int FreePort() {
            // Port 0 lets the operating system pick an unused loopback port, which is read back
            // and then released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int iFree = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return iFree;
        }
        private static bool Listening(int iListenPort) {
            try {
                using (TcpClient client = new TcpClient()) {
                    // A completed connect means the portal is accepting. A refused one throws
                    // SocketException and counts as not listening.
                    client.Connect(IPAddress.Loopback, iListenPort);
                    return true;
                }
            } catch (SocketException) {
                return false;
            }
        }
    }
}
