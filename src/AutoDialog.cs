using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using IeDriver;

namespace WebEcs {
    /// <summary>
    /// Presses buttons of the program's open forms from background threads: WebViewer's hidden
    /// step buttons, and the Open and Save buttons of the browser's file dialogs. Every wait is
    /// bounded, and each click is raised on the form's own thread.
    /// </summary>
    public class AutoDialog {

        private const int WAIT_SECONDS = 30;

        private MedicaidMaMain main = null;

        //-----------------------------------------------------------------
        public AutoDialog() {
        }
        public AutoDialog(MedicaidMaMain mainIn) {
            main = mainIn;
        }
        //-----------------------------------------------------------------
        // Raises the click of the button with sButtonText on the form titled sTitle, without
        // waiting for its handler, which may open a modal dialog.
        public bool AutomateDialogButtonEx(string sTitle, string sButtonText) {
            Button button = WaitForButton(sTitle, sButtonText);
            if (button == null) {
                Capture(main, "Could not find button '" + sButtonText + "' on '" + sTitle + "'");
                return false;
            }
            Capture(main, "Pressing button '" + sButtonText + "' on '" + sTitle + "'");
            button.BeginInvoke(new MethodInvoker(button.PerformClick));
            return true;
        }
        //-----------------------------------------------------------------
        // Waits for the open form titled sTitle that holds a button with sButtonText.
        private static Button WaitForButton(string sTitle, string sButtonText) {
            for (DateTime dtEnd = DateTime.Now.AddSeconds(WAIT_SECONDS); DateTime.Now < dtEnd; Thread.Sleep(250)) {
                ArrayList alForms;
                try {
                    alForms = new ArrayList(Application.OpenForms);
                } catch (InvalidOperationException) {
                    continue;
                }
                foreach (Form form in alForms) {
                    Control button = form.Text == sTitle && form.IsHandleCreated ? FindControl(form, c => c is Button && c.Text == sButtonText) : null;
                    if (button != null) {
                        return (Button)button;
                    }
                }
            }
            return null;
        }
        private static Control FindControl(Control parent, Predicate<Control> match) {
            foreach (Control child in parent.Controls) {
                Control found = match(child) ? child : FindControl(child, match);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
        // Answers a file dialog: its "File name:" box gets sPath, then sButtonText is pressed.
        private static bool AnswerFileDialog(MedicaidMaMain main, string sTitle, string sButtonText, string sPath) {
            Button button = WaitForButton(sTitle, sButtonText);
            if (button == null) {
                Capture(main, "The '" + sTitle + "' dialog did not open");
                return false;
            }
            Capture(main, "Answering '" + sTitle + "' with '" + sPath + "'");
            Form dialog = button.FindForm();
            dialog.Invoke(new MethodInvoker(delegate {
                Control label = FindControl(dialog, c => c is Label && c.Text == "File name:");
                Control box = FindControl(label.Parent, c => c is ComboBox && Math.Abs(c.Top - label.Top) < label.Height);
                box.Text = sPath;
                button.PerformClick();
            }));
            return true;
        }
        private static void Capture(MedicaidMaMain main, string sCapture) {
            if (main != null) {
                main.WriteCaptureFile(sCapture, 0);
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Answers the "Choose File to Upload" dialog that a click on the page's file box opens.
        /// Created before that click; its thread waits for the dialog.
        /// </summary>
        public class AutoFileUpload {
            private Thread tAnswer;

            public AutoFileUpload(MedicaidMaMain main, WebDriver driver, string sFile) {
                tAnswer = new Thread(delegate () { AnswerFileDialog(main, "Choose File to Upload", "Open", Path.GetFullPath(sFile)); });
                tAnswer.IsBackground = true;
                tAnswer.Start();
            }
            public bool WaitForFileUpload(int iSeconds) {
                return tAnswer.Join(iSeconds * 1000);
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Answers the "Save As" dialog that a report's download opens, saving it as sName in
        /// sDirectory.
        /// </summary>
        public class AutoFileDownload {
            private MedicaidMaMain main;
            private string sPath;

            public AutoFileDownload(MedicaidMaMain mainIn, string sDirectory, string sName) {
                main = mainIn;
                sPath = Path.GetFullPath(Path.Combine(sDirectory, sName));
            }
            // True once the file is in the download folder
            public bool FileDownloaded() {
                if (!AnswerFileDialog(main, "Save As", "Save", sPath)) {
                    return false;
                }
                for (DateTime dtEnd = DateTime.Now.AddSeconds(WAIT_SECONDS); DateTime.Now < dtEnd; Thread.Sleep(250)) {
                    if (File.Exists(sPath)) {
                        return true;
                    }
                }
                Capture(main, "File '" + sPath + "' was not saved");
                return false;
            }
        }
    }
}
