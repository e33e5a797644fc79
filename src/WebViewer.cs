/*
 * Drives a browser session against a claims website: it logs in, handles a forced password change,
 * uploads every file from an upload folder and downloads report files into a download folder. Work
 * moves as a chain of DocumentCompleted handlers, each unhooking itself and hooking the next step
 * around the click it makes, so each page load advances one step. Form filling and mouse clicks at
 * fixed screen offsets run on the UI thread, while three worker threads drive the longer sequences
 * by pressing tiny hidden buttons whose text names the step. State shared between threads, such as
 * the file list, the current download URL and the counters, lives on the MedicaidMaMain object,
 * and a wait handle on it signals when a search result list is ready. Most paths end in
 * LogOutFromWebsite or Dispose, which close the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Drawing.Printing;
using System.ComponentModel;

using IeDriver;

namespace WebEcs {
    /// <summary>
    /// Each handler below removes its own subscription and adds the next, so a page load advances
    /// only the step currently hooked; removing with a freshly built delegate works because
    /// delegates compare equal by target and method. A handler that unhooks only after its page
    /// check passes stays hooked and tries again on the next load, which matters because
    /// DocumentCompleted can fire several times for one navigation when a page has frames.
    /// </summary>
    public class WebViewer : Form {

        /// <summary>
        /// Error codes passed to WriteErrorFile. This file uses URL_ACCESS_ERROR, PAGE_LOAD_ERROR
        /// and USER_LOGIN_ERROR.
        /// </summary>
        public const int UNDEFINED_ERROR = 0;
        public const int OS_VERSION_ERROR = 1;
        public const int IE_VERSION_ERROR = 2;
        public const int URL_ACCESS_ERROR = 3;
        public const int PAGE_LOAD_ERROR = 4;
        public const int USER_LOGIN_ERROR = 5;
        public const int WEBSITE_ERROR = 6;
        public const int TRANSFER_ERROR = 7;
        public const int INSTALL_ERROR = 8;
        public const int EXCEPTION_ERROR = 9;
        public const int USER_ABORT_ERROR = 10;

        /// <summary>
        /// Shared with the worker threads: they receive this same object through Thread.Start and
        /// read or write the file list, the download URL and the counters on it.
        /// </summary>
        private MedicaidMaMain main = null;

        private IContainer components = null;

        /// <summary>
        /// Owned by webDriver rather than built in InitializeComponent; this form only docks it and
        /// listens to its DocumentCompleted event.
        /// </summary>
        private WebBrowser webBrowser;
        private Button claimsButton;
        private Button reportsButton;
        private Button searchButton;
        private Button clearButton;
        private Button downloadButton;
        private Button exitButton;

        /// <summary>
        /// Full path of the file currently being offered for upload; each pass of the upload loop
        /// overwrites it, so after the loop it holds the last file.
        /// </summary>
        private string sPostUploadFile = "";

        /// <summary>
        /// Each thread is created with the form and started by the handler that reaches its step. A
        /// Thread cannot be restarted, so a second Start on the same field would throw
        /// ThreadStateException. The static methods receive main as their object argument.
        /// </summary>
        private Thread tAutoClaims = new Thread(new ParameterizedThreadStart(AutoClaims));
        private Thread tAutoReports = new Thread(new ParameterizedThreadStart(AutoReports));
        private Thread tAutoDownload = new Thread(new ParameterizedThreadStart(AutoDownload));

        /// <summary>
        /// Click targets as offsets from the form's Location, which is in screen coordinates. The
        /// constructor reassigns every pair from the screen DPI before any click is made.
        /// </summary>
        private int iLoginButtonX = 550;
        private int iLoginButtonY = 285;

        private int iChangeButtonX = 510;
        private int iChangeButtonY = 625;

        private int iUploadButton1X = 700;
        private int iUploadButton1Y = 510;

        private int iUploadButton2X = 700;
        private int iUploadButton2Y = 510;

        //-----------------------------------------------------------------
        public WebViewer(MedicaidMaMain mainIn) {
            main = mainIn;

            // Must run before InitializeComponent, which sets Dock, Size and other properties on
            // webBrowser and would hit a null field otherwise.
            webBrowser = main.webDriver.GetWebBrowser();

            InitializeComponent();

            this.webBrowser.Visible = true;
            // The hidden buttons are how the worker threads reach these methods on the UI thread;
            // each button's Text is the name a thread presses.
            this.claimsButton.Click += new System.EventHandler(this.claimsButton_Click);
            this.reportsButton.Click += new System.EventHandler(this.reportsButton_Click);
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);

            // A Graphics for window handle zero gives a device context for the screen, whose
            // LOGPIXELSX and LOGPIXELSY values are the logical DPI that selects the click offsets
            // below.
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr hdc = g.GetHdc();
            int iDpiX = NativeWin32.GetDeviceCaps(hdc, NativeWin32.LOGPIXELSX);
            int iDpiY = NativeWin32.GetDeviceCaps(hdc, NativeWin32.LOGPIXELSY);
            // The device context has to be released before the Graphics object that lent it is
            // disposed.
            g.ReleaseHdc(hdc);
            g.Dispose();

            // Login Button
            if (iDpiX == 120 && iDpiY == 120) {
                iLoginButtonX = 510;
                iLoginButtonY = 330;
            } else {
                iLoginButtonX = 550;
                iLoginButtonY = 285;
            }


            // Change Button
            if (iDpiX == 120 && iDpiY == 120) {
                iChangeButtonX = 510;
                iChangeButtonY = 625;
            } else {
                iChangeButtonX = 550;
                iChangeButtonY = 625;
            }


            // Upload File 1 Button
            if (iDpiX == 120 && iDpiY == 120) {
                iUploadButton1X = 800;
                iUploadButton1Y = 570;
            } else {
                iUploadButton1X = 700;
                iUploadButton1Y = 510;
            }

            // Upload File 2 Button
            if (iDpiX == 120 && iDpiY == 120) {
                iUploadButton2X = 800;
                iUploadButton2Y = 490;
            } else {
                iUploadButton2X = 700;
                iUploadButton2Y = 445;
            }

            // The measured DPI and the chosen offsets go to the capture log, where a click that
            // misses its target can be traced back to the branch taken.
            this.main.WriteCaptureFile("iDpiX = " + iDpiX + ", iDpiY = " + iDpiY, 0);

            this.main.WriteCaptureFile("iLoginButtonX = " + iLoginButtonX + ", iLoginButtonY = " + iLoginButtonY, 0);
            this.main.WriteCaptureFile("iChangeButtonX = " + iChangeButtonX + ", iChangeButtonY = " + iChangeButtonY, 0);
            this.main.WriteCaptureFile("iUploadButton1X = " + iUploadButton1X + ", iUploadButton1Y = " + iUploadButton1Y, 0);
            this.main.WriteCaptureFile("iUploadButton2X = " + iUploadButton2X + ", iUploadButton2Y = " + iUploadButton2Y, 0);

            // Hooked before navigating so the very first page load is caught; NavigateToWebsite
            // starts the whole chain.
            this.webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_MainPage);
            NavigateToWebsite();
        }
        //-----------------------------------------------------------------
        private void claimsButton_Click(object sender, EventArgs e) {
            // Runs on the UI thread after the claims worker presses the hidden button. The 2000 ms
            // sleep blocks this thread, so no page events are handled during it; the next handler
            // is hooked after the link is clicked.
            Thread.Sleep(2000);
            main.webDriver.ClickLink(main.webScript.sUploadBatchFilesLink, false);
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_UploadBatchFilesLinkUp);
        }
        //-----------------------------------------------------------------
        private void reportsButton_Click(object sender, EventArgs e) {
            // Same pattern as the claims button: pause, click the download responses link, then
            // wait for that page in DownloadResponsesLinkDown.
            Thread.Sleep(2000);
            main.webDriver.ClickLink(main.webScript.sDownloadResponsesLink, false);
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_DownloadResponsesLinkDown);
        }
        //-----------------------------------------------------------------
        private void searchButton_Click(object sender, EventArgs e) {
            // Pressed by AutoDownload after it has set sViewerFileTypeSearch; fills and submits
            // the search form, and the GetDownloadFiles handler then reads the results and
            // releases the waiting worker.
            Thread.Sleep(2000);
            GetDownloadFileList();
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_GetDownloadFiles);
        }
        //-----------------------------------------------------------------
        private void clearButton_Click(object sender, EventArgs e) {
            // Pressed by AutoDownload before its second search; it only clicks the clear button
            // and hooks no handler, so the worker waits a fixed 5000 ms afterwards.
            Thread.Sleep(2000);
            ClearReportListPage();
        }
        //-----------------------------------------------------------------
        private void downloadButton_Click(object sender, EventArgs e) {
            // Navigates to main.sViewerFileUrl, which AutoDownload sets just before pressing this
            // button; no handler is hooked, and the worker checks for the downloaded file itself.
            DownloadNextFile();
        }
        //-----------------------------------------------------------------
        private void exitButton_Click(object sender, EventArgs e) {
            // Pressed last by AutoDownload; logs out and closes the form.
            LogOutFromWebsite();
        }
        //-----------------------------------------------------------------
        private void webBrowser_DocumentCompleted_MainPage(object sender, WebBrowserDocumentCompletedEventArgs e) {
            //  Called automatically after accessing the web website
            if (NavigatedToWebsite()) {
                // Stays hooked while the page shows the URL-not-retrieved text, so a later load
                // can still advance; once the page is retrieved, login is submitted and the
                // login-result handler takes over.
                webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_MainPage);
                LoginToWebsite();
                webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_LoginPage);
            }
        }
        //-----------------------------------------------------------------
        private void webBrowser_DocumentCompleted_LoginPage(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Called automatically after submitting login credentials

            if (main.webDriver.CheckPageForMessage(main.webScript.sPasswordExpiredMessage)) {
                // The handler is swapped before ChangePassword clicks, so the page produced by
                // that click reaches the change-password handler instead of this one.
                webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_LoginPage);
                webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_ChangePassword);
                ChangePassword();	// Submit change password with new password credentials
                return;
            }

            // Upload takes priority: when both upload and download are requested, only the upload
            // path starts here, and the download path is entered from the UploadFile handler once
            // the upload page returns.
            if (LoggedInToWebsite()) {
                webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_LoginPage);
                if (main.CheckIfDoingUpload(main.sTransmitMode)) {
                    NavigateToUploadPageAlt();
                } else if (main.CheckIfDoingDownload(main.sTransmitMode) || main.CheckIfDoingRemittance(main.sTransmitMode)) {
                    NavigateToDownloadPageAlt();
                }
            } else {
                // For the three known failure messages LoggedInToWebsite has already written the
                // error file with USER_LOGIN_ERROR, so closing the form is all that remains.
                Dispose();
            }
        }
        //-----------------------------------------------------------------
        private void webBrowser_DocumentCompleted_ChangePassword(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Called automatically after submitting change password with new password

            if (main.webDriver.CheckPageForMessage(main.webScript.sPasswordChangeSuccessMessage)) {
                // The new password is written to the status file as soon as the success message
                // appears, before the login check that follows.
                main.WriteStatusFile(main.WEB_ECS_PASSWORD_CHANGE, main.sNewPassword);
                webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_ChangePassword);
                // After a password change the same mode choice is made as after login, and with
                // neither upload nor download requested the form is closed.
                if (LoggedInToWebsite()) {
                    if (main.CheckIfDoingUpload(main.sTransmitMode)) {
                        NavigateToUploadPageAlt();
                    } else if (main.CheckIfDoingDownload(main.sTransmitMode) || main.CheckIfDoingRemittance(main.sTransmitMode)) {
                        NavigateToDownloadPageAlt();
                    } else {
                        Dispose();
                    }
                }
            } else {
                // Any page without the success message counts as failure, is recorded with
                // PAGE_LOAD_ERROR, and closes the form.
                main.WriteActivityFile("Failed to change password");
                main.WriteCaptureFile("Failed to change password", 0);
                main.WriteErrorFile("Failed to change password", PAGE_LOAD_ERROR);
                Dispose();
            }
        }
        //-----------------------------------------------------------------
        private void webBrowser_DocumentCompleted_UploadFile(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Called automatically after submitting Upload File

            if (NavigatedToUploadPage()) {
                // Hooked after the upload clicks; it waits until the page title again equals
                // sUploadPageTitle, and any other page leaves it hooked. After checking the
                // response, download and remittance modes go on to the download pages and all
                // others log out.
                webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_UploadFile);
                UploadedEcsClaimFile();
                if (main.CheckIfDoingDownload(main.sTransmitMode) || main.CheckIfDoingRemittance(main.sTransmitMode)) {
                    NavigateToDownloadPageAlt();
                } else {
                    LogOutFromWebsite();
                }
            }

        }
        //-----------------------------------------------------------------
        private void webBrowser_DocumentCompleted_GetDownloadFiles(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Called automatically after submitting Download File Search

            webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_GetDownloadFiles);
            // Sets the wait handle even when GetDownloadFiles logged an exception, so the worker
            // in AutoDownload is released whenever a result page loads rather than waiting out its
            // minute.
            GetDownloadFiles();
            main.oViewerFileListFilled.Set();
        }
        //-----------------------------------------------------------------
        // Action routines 
        // Navigate to website 
        public void NavigateToWebsite() {
            // Remembered for the exception message, so the log names the URL that failed.
            string sItemAccessing = "";
            try {
                // A run mode of exactly "1" selects the testing URLs; any other value selects
                // production.
                if (main.sRunMode.Equals("1")) {
                    sItemAccessing = main.webScript.sLoginUrlTesting;
                    main.WriteActivityFile("Navigating to URL " + main.webScript.sLoginUrlTesting);
                    main.WriteCaptureFile("Navigating to URL " + main.webScript.sLoginUrlTesting, 0);
                    main.webDriver.NavigateToUrl(main.webScript.sLoginUrlTesting, true);
                } else {
                    sItemAccessing = main.webScript.sLoginUrlProduction;
                    main.WriteActivityFile("Navigating to URL " + main.webScript.sLoginUrlProduction);
                    main.WriteCaptureFile("Navigating to URL " + main.webScript.sLoginUrlProduction, 0);
                    main.webDriver.NavigateToUrl(main.webScript.sLoginUrlProduction, true);
                }
            } catch (Exception ee) {
                // Navigation errors are only logged; the MainPage handler then judges whatever
                // page loads.
                main.WriteExceptionError("Cannot access '" + sItemAccessing + "' ", ee);
            }
        }
        // Check that the webbroswer navigated to the website
        public bool NavigatedToWebsite() {
            // Passes the URL for the current run mode to CheckForUrlNotRetrievedError, which uses
            // it only in the error message.
            if (main.sRunMode.Equals("1")) {
                return CheckForUrlNotRetrievedError(main.webScript.sLoginUrlTesting);
            } else {
                return CheckForUrlNotRetrievedError(main.webScript.sLoginUrlProduction);
            }
        }
        // Login to website 
        public void LoginToWebsite() {
            try {
                // Edit boxes are filled through the driver, but submission is a real left click at
                // a screen point sent with mouse_event after moving the cursor there. The password
                // itself is masked in the log.
                string sPageNavigatedTo = main.webDriver.GetLocationName();
                main.WriteCaptureFile("Navigated to " + sPageNavigatedTo, 0);

                main.WriteActivityFile("Logging in to Medicaid MA website");
                main.WriteCaptureFile("Setting login edit box '" + main.webScript.sLoginNameEditBox +
                    "' with login '" + main.sUsername + "'", 0);
                main.webDriver.SetEditBoxValue(main.webScript.sLoginNameEditBox, main.sUsername);

                main.WriteCaptureFile("Setting password edit box '" + main.webScript.sPasswordEditBox +
                    "' with password '" + "********" + "'", 0);
                main.webDriver.SetEditBoxValue(main.webScript.sPasswordEditBox, main.sPassword);

                main.WriteCaptureFile("Clicking button '" + main.webScript.sSubmitButton +
                    "' to login to website", 0);

                this.Cursor = new Cursor(Cursor.Current.Handle);
                Cursor.Position = new Point(this.Location.X + iLoginButtonX, this.Location.Y + iLoginButtonY);
                // The cursor is confined to the form's bounds until Dispose releases the clip.
                Cursor.Clip = new Rectangle(this.Location, this.Size);
                // LEFTDOWN and LEFTUP together in one call give a single click at the cursor
                // position set just above.
                NativeWin32.mouse_event((uint)(NativeWin32.MOUSEEVENTF_LEFTDOWN | NativeWin32.MOUSEEVENTF_LEFTUP), Cursor.Position.X, Cursor.Position.Y, 0, 0);
            } catch (Exception ee) {
                // A failure here is only logged; the caller hooks the LoginPage handler anyway,
                // and it judges whatever page loads next.
                main.WriteExceptionError("Cannot login to website", ee);
            }
        }
        // Check that the webbroswer is in the website
        public bool LoggedInToWebsite() {

            try {
                // Failure messages are checked in order and the first found decides: bad
                // credentials, then missing username, then missing password. Any other page counts
                // as success; sHomePageTitle is written to the logs but not compared with the
                // page.
                string sPageNavigatedTo = main.webDriver.GetLocationName();
                main.WriteCaptureFile("Page after login " + sPageNavigatedTo, 0);

                if (main.webDriver.CheckPageForError(main.webScript.sLoginFailedMessage)) {
                    main.WriteActivityFile("Login was unsuccessful, login name and/or password is invalid");
                    main.WriteCaptureFile("Login was unsuccessful, login name and/or password is invalid", 0);
                    main.WriteErrorFile("Login was unsuccessful, login name and/or password is invalid", USER_LOGIN_ERROR);
                    return false;
                } else if (main.webDriver.CheckPageForError(main.webScript.sUsernameRequiredMessage)) {
                    main.WriteActivityFile("Login was unsuccessful, username required and not set");
                    main.WriteCaptureFile("Login was unsuccessful, username required and not set", 0);
                    main.WriteErrorFile("Login was unsuccessful, username required and not set", USER_LOGIN_ERROR);
                    return false;
                } else if (main.webDriver.CheckPageForError(main.webScript.sPasswordRequiredMessage)) {
                    main.WriteActivityFile("Login was unsuccessful, password required and not set");
                    main.WriteCaptureFile("Login was unsuccessful, password required and not set", 0);
                    main.WriteErrorFile("Login was unsuccessful, password required and not set", USER_LOGIN_ERROR);
                    return false;
                } else {
                    main.WriteActivityFile("Login was successful, loaded home page " + main.webScript.sHomePageTitle);
                    main.WriteCaptureFile("Login was successful, loaded home page " + main.webScript.sHomePageTitle, 0);
                    return true;
                }
            } catch (Exception ee) {
                // An exception counts as a failed login, which makes the LoginPage handler close
                // the form.
                main.WriteExceptionError("Cannot login to website", ee);
                return false;
            }
        }
        // Change password if required for Medicaid MA Web
        public void ChangePassword() {
            try {
                main.WriteActivityFile("Changing password with the Medicaid MA Transfer System" );
                main.WriteCaptureFile("Password change request made by Medicaid MA website", 0);
                main.WriteCaptureFile("Setting current password edit box '" + main.webScript.sCurrentPasswordEditBox +
                    "' with new password '" + "********" + "'", 0);
                // The current-password box gets the old password, sPassword; both new-password
                // boxes get sNewPassword, which the ChangePassword handler writes to the status
                // file on success.
                main.webDriver.SetEditBoxValue(main.webScript.sCurrentPasswordEditBox, main.sPassword);

                main.WriteCaptureFile("Setting new password edit box '" + main.webScript.sNewPasswordEditBox +
                    "' with new password '" + "********" + "'", 0);
                main.webDriver.SetEditBoxValue(main.webScript.sNewPasswordEditBox, main.sNewPassword);
               
                main.WriteCaptureFile("Setting re-enter new password edit box '" + main.webScript.sConfirmNewPasswordEditBox +
                    "' with new password '" + "********" + "'", 0);
                main.webDriver.SetEditBoxValue(main.webScript.sConfirmNewPasswordEditBox, main.sNewPassword);

                main.WriteCaptureFile("Clicking button '" + main.webScript.sSubmitNewPasswordButton +
                    "' to login to website with new password '" + "********" + "'", 0);

                // Scrolls the body to its full scroll height before clicking, so the fixed offsets
                // iChangeButtonX and iChangeButtonY are applied to the bottom of the page.
                webBrowser.Document.Window.ScrollTo(0, webBrowser.Document.Body.ScrollRectangle.Height);

                this.Cursor = new Cursor(Cursor.Current.Handle);
                Cursor.Position = new Point(this.Location.X + iChangeButtonX, this.Location.Y + iChangeButtonY);
                Cursor.Clip = new Rectangle(this.Location, this.Size);
                NativeWin32.mouse_event((uint)(NativeWin32.MOUSEEVENTF_LEFTDOWN | NativeWin32.MOUSEEVENTF_LEFTUP), Cursor.Position.X, Cursor.Position.Y, 0, 0);
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot change password for website", ee);
            }
        }
        // Navigate to upload file page
        public void NavigateToUploadPage() {
            // Direct navigation to the upload page by URL, testing or production by run mode;
            // errors are only logged.
            try {
                if (main.sRunMode.Equals("1")) {
                    main.WriteActivityFile("Navigating to file upload page '" + main.webScript.sUploadPageUrlTesting + "'");
                    main.WriteCaptureFile("Navigating to file upload page '" + main.webScript.sUploadPageUrlTesting + "'", 0);
                    main.webDriver.NavigateToUrl(main.webScript.sUploadPageUrlTesting, true);
                } else {
                    main.WriteActivityFile("Navigating to file upload page '" + main.webScript.sUploadPageUrlProduction + "'");
                    main.WriteCaptureFile("Navigating to file upload page '" + main.webScript.sUploadPageUrlProduction + "'", 0);
                    main.webDriver.NavigateToUrl(main.webScript.sUploadPageUrlProduction, true);
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot navigate to '" + main.webScript.sUploadPageTitle + "' ", ee);
            }
        }
        // Navigate alternate way to upload file page
        public void NavigateToUploadPageAlt() {
            try {
                // Starts a chain of three steps: this link, then the batch process link from
                // ManageClaimsPaymentsLinkUp, then the claims worker from
                // BatchProcessClaimsLinkUp.
                main.webDriver.ClickLink(main.webScript.sManageClaimsPaymentsLink, false);
                webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_ManageClaimsPaymentsLinkUp);
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot navigate to '" + main.webScript.sUploadPageTitle + "' ", ee);
            }
        }
        /// <summary>
        /// Unhooks itself and hooks the next step before clicking, so the page produced by the
        /// click reaches BatchProcessClaimsLinkUp.
        /// </summary>
        private void webBrowser_DocumentCompleted_ManageClaimsPaymentsLinkUp(object sender, WebBrowserDocumentCompletedEventArgs e) {
            webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_ManageClaimsPaymentsLinkUp);
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_BatchProcessClaimsLinkUp);
            main.webDriver.ClickLink(main.webScript.sBatchProcessClaimsLink, false);
        }
        /// <summary>
        /// Makes no page check; the first completed load after the batch link starts tAutoClaims,
        /// which presses the Claims button and so reaches claimsButton_Click.
        /// </summary>
        private void webBrowser_DocumentCompleted_BatchProcessClaimsLinkUp(object sender, WebBrowserDocumentCompletedEventArgs e) {
            webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_BatchProcessClaimsLinkUp);
            tAutoClaims.Start(main);
        }
        /// <summary>
        /// Unhooks unconditionally, so a wrong page ends the upload chain here with no further step
        /// hooked. If no file gets uploaded, the session logs out at once.
        /// </summary>
        private void webBrowser_DocumentCompleted_UploadBatchFilesLinkUp(object sender, WebBrowserDocumentCompletedEventArgs e) {
            webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_UploadBatchFilesLinkUp);
            if (NavigatedToUploadPage()) {
                SetProviderIdAndTransactionType();
                if (this.UploadEcsClaimFiles()) {
                    webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_UploadFile);
                } else {
                    LogOutFromWebsite();
                }
            }
        }

        /// <summary>
        /// Runs on tAutoClaims with the shared MedicaidMaMain passed to Start. "WebViewer" and
        /// "Claims" match this form's Text and the hidden button's Text.
        /// </summary>
        public static void AutoClaims(object oObject) {
            MedicaidMaMain main = (MedicaidMaMain)oObject;
            AutoDialog dialog = new AutoDialog(main);
            dialog.AutomateDialogButtonEx("WebViewer", "Claims");
        }

        //-----------------------------------------------------------------
        // Check that the webbroswer is in the Upload File page
        public bool NavigatedToUploadPage() {

            try {
                // Compares the driver's location name with sUploadPageTitle by exact,
                // case-sensitive string equality; a null location name throws and is handled as
                // false.
                string sPageNavigatedTo = main.webDriver.GetLocationName();
                main.WriteCaptureFile("Page navigated to " + sPageNavigatedTo, 0);

                if (sPageNavigatedTo.Equals(main.webScript.sUploadPageTitle)) {
                    main.WriteActivityFile("Successfully loaded Claims File Upload page " + main.webScript.sUploadPageTitle);
                    main.WriteCaptureFile("Successfully loaded Claims File Upload page " + main.webScript.sUploadPageTitle, 0);
                    return true;
                } else {
                    main.WriteActivityFile("Claims File Upload page " + main.webScript.sUploadPageTitle + " failed to load");
                    main.WriteCaptureFile("Claims File Upload page " + main.webScript.sUploadPageTitle + " failed to load", 0);
                    return false;
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot navigate to '" + main.webScript.sUploadPageTitle + "' ", ee);
                return false;
            }
        }
        // Perform Upload Selections
        public bool SetProviderIdAndTransactionType() {

            try {
                // The provider id box is set to sSubmitterId and the transaction type box to the
                // testing or production selection chosen by run mode. Returns false only when the
                // driver throws.
                main.webDriver.SetDropBoxValueAlternate(main.webScript.sUploadProviderIdSelectBox, main.sSubmitterId, true);

                if (main.sRunMode.Equals("1")) {
                    main.WriteCaptureFile("Uploading Claims in Testing Mode", 0);
                    main.webDriver.SetDropBoxValueAlternate(main.webScript.sUploadTransactionTypeSelectBox, main.webScript.sUploadSelectionTesting, false);
                } else {
                    main.WriteCaptureFile("Uploading Claims in Production Mode", 0);
                    main.webDriver.SetDropBoxValueAlternate(main.webScript.sUploadTransactionTypeSelectBox, main.webScript.sUploadSelectionProduction, false);
                }
                return true;
            } catch (Exception ee) {
                main.WriteExceptionError("Could not set selection boxes for upload", ee);
                return false;
            }
        }
        // Post upload file
        public bool UploadEcsClaimFiles() {
            try {
                // Every file in sUploadDirectory is uploaded in the order GetFiles returns them;
                // an empty folder returns false, which makes the caller log out. An exception
                // partway returns false even if earlier files were already submitted.
                DirectoryInfo di = new DirectoryInfo(main.webScript.sUploadDirectory);
                FileInfo[] fi = di.GetFiles("*.*");
                bool bUploadedOne = false;
                foreach (FileInfo nextFile in fi) {
                    sPostUploadFile = nextFile.FullName;
                    main.WriteActivityFile("Attempting to upload file '" + sPostUploadFile + "'");
                    main.WriteCaptureFile("Attempting to upload file '" + sPostUploadFile + "'", 0);

                    // The upload helper is created with this path before the edit box is clicked
                    // and waited on right after, bracketing that click.
                    AutoDialog.AutoFileUpload upload = new AutoDialog.AutoFileUpload(main, main.ieDriver, sPostUploadFile);

                    main.WriteCaptureFile("Setting edit box '" + main.webScript.sUploadFileEditBox +
                        "' with upload file '" + sPostUploadFile + "'", 0);
                    main.webDriver.ClickAndSetEditBox(main.webScript.sUploadFileEditBox, sPostUploadFile);

                    // Waits up to 30 seconds for the file dialog to be answered.
                    upload.WaitForFileUpload(30);

                    // Only the log line depends on run mode; the actual clicks use the same
                    // coordinate pairs in both modes.
                    if (main.sRunMode.Equals("1")) {
                        main.WriteCaptureFile("Clicking Upload File button '" + main.webScript.sUploadFileButtonTesting +
                        "' to upload file", 0);
                    } else {
                        main.WriteCaptureFile("Clicking Upload File button '" + main.webScript.sUploadFileButtonProduction +
                        "' to upload file", 0);
                    }

                    // Two clicks per file: first at the Upload File 1 point, then at the Upload
                    // File 2 point, each with the cursor moved and clipped to the form as at
                    // login. At 96 DPI with the form at (0, 0) they land at (700, 510) and (700,
                    // 445).
                    this.Cursor = new Cursor(Cursor.Current.Handle);
                    Cursor.Position = new Point(this.Location.X + iUploadButton1X, this.Location.Y + iUploadButton1Y);
                    Cursor.Clip = new Rectangle(this.Location, this.Size);
                    NativeWin32.mouse_event((uint)(NativeWin32.MOUSEEVENTF_LEFTDOWN | NativeWin32.MOUSEEVENTF_LEFTUP), Cursor.Position.X, Cursor.Position.Y, 0, 0);

                    this.Cursor = new Cursor(Cursor.Current.Handle);
                    Cursor.Position = new Point(this.Location.X + iUploadButton2X, this.Location.Y + iUploadButton2Y);
                    Cursor.Clip = new Rectangle(this.Location, this.Size);
                    NativeWin32.mouse_event((uint)(NativeWin32.MOUSEEVENTF_LEFTDOWN | NativeWin32.MOUSEEVENTF_LEFTUP), Cursor.Position.X, Cursor.Position.Y, 0, 0);

                    // Set only after both clicks for a file, so true means at least one file
                    // completed its clicks without an exception.
                    bUploadedOne = true;

                }
                return bUploadedOne;
            } catch (Exception ee) {
                main.WriteExceptionError("Could not upload file via post", ee);
                return false;
            }
        }
        // Check the response after a Claims File Upload
        public bool UploadedEcsClaimFile() {
            try {

                // Only a page showing sUploadSuccessMessage counts as success; then each file
                // currently in sUploadDirectory is counted and deleted, and the tracking number is
                // read and written to the status file.
                if (main.webDriver.CheckPageForMessage(main.webScript.sUploadSuccessMessage)) {

                    DirectoryInfo di = new DirectoryInfo(main.webScript.sUploadDirectory);
                    FileInfo[] fi = di.GetFiles("*.*");
                    foreach (FileInfo nextFile in fi) {
                        main.WriteActivityFile("File '" + nextFile.FullName + "' was successfully uploaded");
                        main.WriteCaptureFile("File '" + nextFile.FullName + "' was successfully uploaded", 0);
                        main.iViewerFilesUploaded++;

                        main.WriteActivityFile("Deleting '" + nextFile.FullName + "' from Norrimex upload folder");
                        main.WriteCaptureFile("Deleting '" + nextFile.FullName + "' from Norrimex upload folder", 0);
                        // Deleting keeps a later run from uploading the same files again; a file
                        // that cannot be deleted throws, which skips the tracking number and
                        // returns false.
                        nextFile.Delete();
                    }

                    // The tracking number is read by element id and stored under
                    // WEB_ECS_TRACKING_NUMBER in the status file.
                    string sTrackingNumber = main.webDriver.GetElementTextById(main.webScript.sTrackingNumberFieldId);
                    main.WriteActivityFile("The file tracking number is '" + sTrackingNumber + "'");
                    main.WriteCaptureFile("The file tracking number is '" + sTrackingNumber + "'", 0);
                    main.WriteStatusFile(main.WEB_ECS_TRACKING_NUMBER, sTrackingNumber);

                    return true;
                } else {
                    main.WriteCaptureFile("File upload may not have been successful", 0);
                    return false;
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Could not upload file via post", ee);
                return false;
            }
        }
        // Navigate to download file page
        public void NavigateToDownloadPage() {
            // Direct navigation to the download page by URL, testing or production by run mode;
            // errors are only logged.
            try {
                if (main.sRunMode.Equals("1")) {
                    main.WriteActivityFile("Navigating to file download page '" + main.webScript.sDownloadPageUrlTesting + "'");
                    main.WriteCaptureFile("Navigating to file download page '" + main.webScript.sDownloadPageUrlTesting + "'", 0);
                    main.webDriver.NavigateToUrl(main.webScript.sDownloadPageUrlTesting, true);
                } else {
                    main.WriteActivityFile("Navigating to file download page '" + main.webScript.sDownloadPageUrlProduction + "'");
                    main.WriteCaptureFile("Navigating to file download page '" + main.webScript.sDownloadPageUrlProduction + "'", 0);
                    main.webDriver.NavigateToUrl(main.webScript.sDownloadPageUrlProduction, true);
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot navigate to '" + main.webScript.sDownloadPageTitle + "' ", ee);
            }
        }
        // Navigate alternate way to download file page
        public void NavigateToDownloadPageAlt() {
            try {
                // Download and remittance modes go through the Manage Claims Payments and Batch
                // Process Claims links and then the reports worker; any other mode clicks the
                // download responses link directly. In both branches the handler is hooked before
                // its click.
                if (main.CheckIfDoingDownload(main.sTransmitMode) || main.CheckIfDoingRemittance(main.sTransmitMode)) {
                    webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_ManageClaimsPaymentsLinkDown);
                    main.webDriver.ClickLink(main.webScript.sManageClaimsPaymentsLink, false);
                } else {
                    webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_DownloadResponsesLinkDown);
                    main.webDriver.ClickLink(main.webScript.sDownloadResponsesLink, false);
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot navigate to '" + main.webScript.sDownloadPageTitle + "' ", ee);
            }
        }
        /// <summary>
        /// Unhooks itself, clicks the batch process link and only then hooks the next step.
        /// </summary>
        private void webBrowser_DocumentCompleted_ManageClaimsPaymentsLinkDown(object sender, WebBrowserDocumentCompletedEventArgs e) {
            webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_ManageClaimsPaymentsLinkDown);
            main.webDriver.ClickLink(main.webScript.sBatchProcessClaimsLink, false);
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_BatchProcessClaimsLinkDown);
        }
        /// <summary>
        /// Starts tAutoReports on the first load after the batch link, with no page check; that
        /// worker presses the Reports button.
        /// </summary>
        private void webBrowser_DocumentCompleted_BatchProcessClaimsLinkDown(object sender, WebBrowserDocumentCompletedEventArgs e) {
            webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_BatchProcessClaimsLinkDown);
            tAutoReports.Start(main);
        }
        private void webBrowser_DocumentCompleted_DownloadResponsesLinkDown(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Stays hooked until the title matches sDownloadPageTitle; then the download folder is
            // emptied and the counter set to 0 before tAutoDownload starts, so the count covers
            // this run only.
            if (NavigatedToDownloadPage()) {
                webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted_DownloadResponsesLinkDown);
                EmptyDownloadFolder();
                main.iViewerFilesDownloaded = 0;

                main.WriteCaptureFile("Begin looping through report file links for downloading", 0);
                tAutoDownload.Start(main);
            }
        }

        /// <summary>
        /// Runs on tAutoReports and presses the Reports button, which reaches reportsButton_Click
        /// on the form.
        /// </summary>
        public static void AutoReports(object oObject) {
            MedicaidMaMain main = (MedicaidMaMain)oObject;
            AutoDialog dialog = new AutoDialog(main);
            dialog.AutomateDialogButtonEx("WebViewer", "Reports");
        }
        // Check the webbroswer page is for the Claims File Download location
        public bool NavigatedToDownloadPage() {
            try {
                // Same exact title test as NavigatedToUploadPage, against sDownloadPageTitle; a
                // null location name throws and returns false.
                string sPageNavigatedTo = main.webDriver.GetLocationName();
                main.WriteCaptureFile("Page navigated to " + sPageNavigatedTo, 0);

                if (sPageNavigatedTo.Equals(main.webScript.sDownloadPageTitle)) {
                    main.WriteActivityFile("Successfully loaded Claims File Download page " + main.webScript.sDownloadPageTitle);
                    main.WriteCaptureFile("Successfully loaded Claims File Download page " + main.webScript.sDownloadPageTitle, 0);
                    return true;
                } else {
                    main.WriteActivityFile("Claims File Download page " + main.webScript.sDownloadPageTitle + " failed to load");
                    main.WriteCaptureFile("Claims File Download page " + main.webScript.sDownloadPageTitle + " failed to load", 0);
                    return false;
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot navigate to '" + main.webScript.sDownloadPageTitle + "' ", ee);
                return false;
            }
        }
        // Empty download file directory of all previously downloaded files
        public void EmptyDownloadFolder() {
            // GetFiles runs outside the try, so a missing or unreadable directory throws out to
            // DownloadResponsesLinkDown. Inside, the first file that cannot be deleted stops the
            // loop and the rest stay.
            DirectoryInfo di = new DirectoryInfo(main.webScript.sDownloadDirectory);
            FileInfo[] fi = di.GetFiles("*.*");
            try {
                main.WriteCaptureFile("Emptying download directory of previously downloaded files", 0);
                foreach (FileInfo fiNext in fi) {
                    fiNext.Delete();
                }
            } catch (Exception ee) {
                main.WriteExceptionError("Could not empty download folder", ee);
            }
        }
        // Perform the download search
        public void GetDownloadFileList() {

            try {
                // Fills provider id, transaction type from sViewerFileTypeSearch, and the from and
                // thru dates, then clicks search; the testing and production branches differ only
                // in the element names used.
                if (main.sRunMode.Equals("1")) {
                    main.WriteCaptureFile("Downloading Files in Testing Mode", 0);
                    main.WriteCaptureFile("Setting selection box '" + main.webScript.sDownloadProviderIdSelectBoxTesting +
                        "' with '" + main.sSubmitterId + "", 0);
                    main.webDriver.SetDropBoxValueAlternate(main.webScript.sDownloadProviderIdSelectBoxTesting, main.sSubmitterId, false);

                    main.WriteCaptureFile("Setting selection box '" + main.webScript.sDownloadTransactionTypeSelectBoxTesting +
                        "' with '" + main.sViewerFileTypeSearch + "", 0);
                    main.webDriver.SetDropBoxValueAlternate(main.webScript.sDownloadTransactionTypeSelectBoxTesting, main.sViewerFileTypeSearch, false);

                    main.WriteCaptureFile("Setting edit box '" + main.webScript.sDownloadFromDateEditBoxTesting +
                        "' with '" + main.sDownloadFrom + "", 0);
                    main.webDriver.SetEditBoxValue(main.webScript.sDownloadFromDateEditBoxTesting, main.sDownloadFrom);

                    main.WriteCaptureFile("Setting edit box '" + main.webScript.sDownloadToDateEditBoxTesting +
                        "' with '" + main.sDownloadThru + "", 0);
                    main.webDriver.SetEditBoxValue(main.webScript.sDownloadToDateEditBoxTesting, main.sDownloadThru);

                    main.WriteCaptureFile("Clicking button '" + main.webScript.sDownloadSearchButtonTesting +
                        "' to search for reports", 0);
                    main.webDriver.ClickButton(main.webScript.sDownloadSearchButtonTesting, false);
                } else {
                    main.WriteCaptureFile("Downloading Files in Production Mode", 0);
                    main.WriteCaptureFile("Setting selection box '" + main.webScript.sDownloadProviderIdSelectBoxProduction +
                        "' with '" + main.sSubmitterId + "", 0);
                    main.webDriver.SetDropBoxValueAlternate(main.webScript.sDownloadProviderIdSelectBoxProduction, main.sSubmitterId, false);

                    main.WriteCaptureFile("Setting selection box '" + main.webScript.sDownloadTransactionTypeSelectBoxProduction +
                        "' with '" + main.sViewerFileTypeSearch + "", 0);
                    main.webDriver.SetDropBoxValueAlternate(main.webScript.sDownloadTransactionTypeSelectBoxProduction, main.sViewerFileTypeSearch, false);

                    main.WriteCaptureFile("Setting edit box '" + main.webScript.sDownloadFromDateEditBoxProduction +
                        "' with '" + main.sDownloadFrom + "", 0);
                    main.webDriver.SetEditBoxValue(main.webScript.sDownloadFromDateEditBoxProduction, main.sDownloadFrom);

                    main.WriteCaptureFile("Setting edit box '" + main.webScript.sDownloadToDateEditBoxProduction +
                        "' with '" + main.sDownloadThru + "", 0);
                    main.webDriver.SetEditBoxValue(main.webScript.sDownloadToDateEditBoxProduction, main.sDownloadThru);

                    main.WriteCaptureFile("Clicking button '" + main.webScript.sDownloadSearchButtonProduction +
                        "' to search for reports", 0);
                    main.webDriver.ClickButton(main.webScript.sDownloadSearchButtonProduction, false);
                }

            } catch (Exception ee) {
                main.WriteExceptionError("Could not set selection boxes for Download", ee);
            }
        }
        // Clear the report page
        public void ClearReportListPage() {
            // Clicks the testing or production clear button; with no try here, a driver exception
            // reaches clearButton_Click.
            if (main.sRunMode.Equals("1")) {
                main.WriteCaptureFile("Clicking button '" + main.webScript.sDownloadClearButtonTesting +
                    "' to clear for reports", 0);
                main.webDriver.ClickButton(main.webScript.sDownloadClearButtonTesting, false);
            } else {
                main.WriteCaptureFile("Clicking button '" + main.webScript.sDownloadClearButtonProduction +
                    "' to clear for reports", 0);
                main.webDriver.ClickButton(main.webScript.sDownloadClearButtonProduction, false);
            }
        }
        // Find file links to download files
        public void GetDownloadFiles() {
            try {
                // Fills htViewerFileList, which AutoDownload then reads as file-name keys and link
                // values; alFileTypes is passed through as given.
                main.webDriver.GetFileNamesAndLinksHref(main.alFileTypes, main.htViewerFileList);
            } catch (Exception ee) {
                main.WriteExceptionError("Cannot complete file download", ee);
            }
        }
        // Download Next File 
        private void DownloadNextFile() {
            // sViewerFileUrl is written on the worker thread just before the Download button is
            // pressed, so this reads the link for the current loop entry.
            main.WriteActivityFile("Attempting to download report file '" + main.sViewerFileUrl + "'");
            main.WriteCaptureFile("Attempting to download report file '" + main.sViewerFileUrl + "'", 0);
            main.webDriver.NavigateToUrl(main.sViewerFileUrl);
        }

        /// <summary>
        /// Worker-thread loop. Each step is handed to the UI thread by raising a hidden button, and
        /// fixed sleeps stand in for waiting on the page. Only the search results are waited for.
        /// </summary>
        public static void AutoDownload(object oObject) {
            // main arrives as the object given to tAutoDownload.Start.
            MedicaidMaMain main = (MedicaidMaMain)oObject;
            AutoDialog dialog = new AutoDialog();

            // Remittance mode searches with sDownloadSelection835, any other mode with
            // sDownloadSelection999; GetDownloadFileList reads the value once the Search button
            // reaches the UI thread.
            if (main.CheckIfDoingRemittance(main.sTransmitMode)) {
                main.sViewerFileTypeSearch = main.webScript.sDownloadSelection835;
            } else {
                main.sViewerFileTypeSearch = main.webScript.sDownloadSelection999;
            }

            dialog.AutomateDialogButtonEx("WebViewer", "Search");
            // Waits for the search results to load and be read into htViewerFileList, so the loop
            // sees the new list and the UI thread no longer fills it. A search that never loads
            // is given up after a minute.
            main.oViewerFileListFilled.WaitOne(60000);

            main.WriteCaptureFile("Begin looping through report file links for downloading", 0);

            // Hashtable order is not defined, so the order of downloads can vary.
            foreach (DictionaryEntry entry in main.htViewerFileList) {
                string strFileName = entry.Key.ToString();
                // The key becomes the file name the download helper checks for, and the value
                // becomes the URL the Download button navigates to.
                string strLinkValue = entry.Value.ToString();

                main.sViewerFileUrl = strLinkValue;
                dialog.AutomateDialogButtonEx("WebViewer", "Download");

                // No event marks the end of a download; after a fixed 2000 ms the helper's
                // FileDownloaded is asked, and only a true result is counted.
                Thread.Sleep(2000);

                AutoDialog.AutoFileDownload download = new AutoDialog.AutoFileDownload(main, main.webScript.sDownloadDirectory, strFileName);

                if (download.FileDownloaded()) {
                    main.WriteActivityFile("ECS report file '" + strFileName + "' downloaded");
                    // Example: three links where the second reports false leave
                    // iViewerFilesDownloaded at 2 after the loop, counting from the 0 set before
                    // this thread started.
                    main.iViewerFilesDownloaded++;
                    main.WriteCaptureFile(main.iViewerFilesDownloaded + " Files have now been downloaded", 0);

                    Thread.Sleep(2000);
                }
            }
            // Only plain download mode, not remittance, runs a second pass: clear the results,
            // wait 5000 ms, search again with sDownloadSelectionTA1 and download that list the
            // same way, with the counter adding to the first pass's total.
            if (main.CheckIfDoingDownload(main.sTransmitMode) && !main.CheckIfDoingRemittance(main.sTransmitMode)) {
                dialog.AutomateDialogButtonEx("WebViewer", "Clear");
                Thread.Sleep(5000);

                main.sViewerFileTypeSearch = main.webScript.sDownloadSelectionTA1;
                dialog.AutomateDialogButtonEx("WebViewer", "Search");
                // The same wait handle is waited on again, this time for the second result list.
                main.oViewerFileListFilled.WaitOne(60000);

                main.WriteCaptureFile("Begin looping through report file links for downloading", 0);

                foreach (DictionaryEntry entry in main.htViewerFileList) {
                    string strFileName = entry.Key.ToString();
                    string strLinkValue = entry.Value.ToString();

                    main.sViewerFileUrl = strLinkValue;
                    dialog.AutomateDialogButtonEx("WebViewer", "Download");

                    Thread.Sleep(2000);

                    AutoDialog.AutoFileDownload download = new AutoDialog.AutoFileDownload(main, main.webScript.sDownloadDirectory, strFileName);

                    if (download.FileDownloaded()) {
                        main.WriteActivityFile("ECS report file '" + strFileName + "' downloaded");
                        main.iViewerFilesDownloaded++;
                        main.WriteCaptureFile(main.iViewerFilesDownloaded + " Files have now been downloaded", 0);

                        Thread.Sleep(2000);
                    }
                }
            }


            // Pressed in every mode once the passes finish, ending in LogOutFromWebsite on the UI
            // thread.
            dialog.AutomateDialogButtonEx("WebViewer", "Exit");
        }

        // Logout of the website 
        public void LogOutFromWebsite() {
            // The script run is sHomeUrl and sLogoutJavaScript joined with no separator. Dispose
            // follows only if the driver call does not throw, so an exception leaves the form
            // open.
            string sWebsiteLogoutJavaScript = main.webScript.sHomeUrl + main.webScript.sLogoutJavaScript;
            try {
                main.WriteActivityFile("Logout from Medicaid MA website");
                main.WriteCaptureFile("Execute JavaScript '" + sWebsiteLogoutJavaScript + "' to logout from website", 0);
                main.webDriver.ExecuteJavaScript(sWebsiteLogoutJavaScript, false);

                Dispose();
            } catch (Exception ee) {
                main.WriteExceptionError("Executing JavaScript '" + sWebsiteLogoutJavaScript + "' to logout from website", ee);
            }
        }

        // Check the error message when a url fails to retrieve because of timeout 
        public bool CheckForUrlNotRetrievedError(string sUrlAccess) {
            try {
                // Returns true when the page lacks the not-retrieved text, meaning the URL loaded;
                // with that text present it records URL_ACCESS_ERROR naming sUrlAccess and returns
                // false. An exception also returns false.
                if (main.webDriver.CheckPageForError("The requested URL could not be retrieved")) {
                    main.WriteActivityFile("The URL could not be retrieved!");
                    main.WriteCaptureFile("The URL could not be retrieved", 0);
                    main.WriteErrorFile("Cannot access '" + sUrlAccess + "' !", URL_ACCESS_ERROR);
                    return false;
                } else {
                    main.WriteActivityFile("The URL was retrieved");
                    main.WriteCaptureFile("The URL was retrieved", 0);
                    return true;
                }

            } catch (Exception ee) {
                main.WriteExceptionError("Cannot check URL retrieval", ee);
                return false;
            }
        }
        // Close any used resources
        protected override void Dispose(bool disposing) {
            // components is never assigned in this file. The cursor clip set for the clicks is
            // released.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing) {
                Cursor.Clip = Rectangle.Empty;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the six hidden buttons and lays out the form; webBrowser already exists from the
        /// constructor. The buttons are 5 by 5 pixels and are added after the browser, which fills
        /// the form, so they sit beneath it in z-order. Their Text values are the names the worker
        /// threads press.
        /// </summary>
        private void InitializeComponent() {
            this.claimsButton = new Button();
            this.reportsButton = new Button();
            this.searchButton = new Button();
            this.clearButton = new Button();
            this.downloadButton = new Button();
            this.exitButton = new Button();

            this.SuspendLayout();


            // webBrowser
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(823, 602);
            this.webBrowser.TabIndex = 0;
            // 
            // claimsButton
            // 
            this.claimsButton.BackgroundImageLayout = ImageLayout.None;
            this.claimsButton.Location = new System.Drawing.Point(1, 1);
            this.claimsButton.Name = "claimsButton";
            this.claimsButton.Size = new System.Drawing.Size(5, 5);
            this.claimsButton.TabIndex = 2;
            this.claimsButton.Text = "Claims";
            this.claimsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.claimsButton.UseVisualStyleBackColor = true;
            // 
            // reportsButton
            // 
            this.reportsButton.BackgroundImageLayout = ImageLayout.None;
            this.reportsButton.Location = new System.Drawing.Point(5, 5);
            this.reportsButton.Name = "reportsButton";
            this.reportsButton.Size = new System.Drawing.Size(5, 5);
            this.reportsButton.TabIndex = 2;
            this.reportsButton.Text = "Reports";
            this.reportsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.reportsButton.UseVisualStyleBackColor = true;
            // 
            // searchButton
            // 
            this.searchButton.BackgroundImageLayout = ImageLayout.None;
            this.searchButton.Location = new System.Drawing.Point(10, 10);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(5, 5);
            this.searchButton.TabIndex = 2;
            this.searchButton.Text = "Search";
            this.searchButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.searchButton.UseVisualStyleBackColor = true;
            // 
            // clearButton
            // 
            this.clearButton.BackgroundImageLayout = ImageLayout.None;
            this.clearButton.Location = new System.Drawing.Point(10, 10);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(5, 5);
            this.clearButton.TabIndex = 2;
            this.clearButton.Text = "Clear";
            this.clearButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.clearButton.UseVisualStyleBackColor = true;
            // 
            // downloadButton
            // 
            this.downloadButton.BackgroundImageLayout = ImageLayout.None;
            this.downloadButton.Location = new System.Drawing.Point(15, 15);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new System.Drawing.Size(5, 5);
            this.downloadButton.TabIndex = 2;
            this.downloadButton.Text = "Download";
            this.downloadButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.downloadButton.UseVisualStyleBackColor = true;
            // 
            // exitButton
            // 
            this.exitButton.BackgroundImageLayout = ImageLayout.None;
            this.exitButton.Location = new System.Drawing.Point(20, 20);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(5, 5);
            this.exitButton.TabIndex = 2;
            this.exitButton.Text = "Exit";
            this.exitButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.exitButton.UseVisualStyleBackColor = true;
            // 
            // WebViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(823, 602);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.claimsButton);
            this.Controls.Add(this.reportsButton);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.exitButton);
            this.Name = "WebViewer";
            this.Text = "WebViewer";
            this.ResumeLayout(false);
        }
    }
}
