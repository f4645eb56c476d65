/*
 * Runs the wizard's Scan against a local FTP server started with python3's pyftpdlib, then checks
 * what the plug-in imports and which messages it shows. Each test starts a Gateway that writes one
 * CID file into a folder and serves it on port 21. It then builds an IED with Program.CreateIed
 * and calls Scan, which drives the wizard window while a timer answers the password dialog and
 * collects message box texts. Disposing the Gateway stops the server before the next test starts
 * one on the same port.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using DRAVEVIO.FI.ConfigurationWizardAvanti;
    using DRAVEVIO.PCM;
    using DRAVEVIO.PCM.PCMInterfaces;
    using Example;
    using Xunit;

    /// <summary>
    /// Reading the CID file from the IEC 61850 gateway's FTP server, here pyftpdlib on this machine, and importing it.
    /// </summary>
    public class GatewayTests
    {
        /// <summary>
        /// Login given to the gateway in the tests that pass no login to Scan; in those scans any
        /// password dialog is cancelled.
        /// </summary>
        private const string DefaultUser = "<user>";
        private const string DefaultPassword = "<password>";

        /// <summary>
        /// Runs once for an IED opened from an application and once for one opened from a system.
        /// Both must end with the IED type taken from the CID and the file copied under the data
        /// folder's FIConPackImportedCID.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ScanReadsTheCidFromTheGatewayAndImportsIt(bool openedFromSystem)
        {
            using (new Gateway(Cid("IED1", "REF 610"), DefaultUser, DefaultPassword))
            {
                IPCMNavigatorStructureObject ied = Program.CreateIed("IEC61850", null, openedFromSystem, "127.0.0.1");
                // An empty list means that no message box came up during the scan.
                Assert.Empty(Scan(ied, null, null));
                // IEDType comes from the type attribute of the IED element that Cid writes.
                Assert.Equal("REF 610", ied.Dso.GetPropertyValue("IEDType"));
                Assert.True(File.Exists(Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID", "spazc40x.cid")));
            }
        }

        /// <summary>
        /// The gateway accepts only operator/secret, so the scan goes on only after the timer types
        /// this login into the password dialog.
        /// </summary>
        [Fact]
        public void RefusedLoginIsAnsweredInThePasswordDialog()
        {
            using (new Gateway(Cid("IED1", "REF 610"), "operator", "secret"))
            {
                IPCMNavigatorStructureObject ied = Program.CreateIed("IEC61850", null, false, "127.0.0.1");
                Assert.Empty(Scan(ied, "operator", "secret"));
                Assert.Equal("REF 610", ied.Dso.GetPropertyValue("IEDType"));
            }
        }

        [Fact]
        public void ErrorsAreShownAndStopTheImport()
        {
            // With no IP address, the scan stops with the unknownIP message before any connection
            // is tried.
            Assert.Equal(TestWindow.UIText("unknownIP"), Scan(Program.CreateIed("IEC61850", null, false, null), null, null).Single());
            // No gateway runs here, so the connection fails; StartsWith allows for more text after
            // the message.
            Assert.StartsWith(TestWindow.UIText("connectionFailed"), Scan(Program.CreateIed("IEC61850", null, false, "127.0.0.1"), null, null).Single());
            // Errors met after connecting are shown after the operationWasCanceled text and a
            // blank line.
            string canceled = TestWindow.UIText("operationWasCanceled") + "\n\n";
            // A CID whose IED name is empty stops the import before IEDType is set.
            using (new Gateway(Cid("", "REF 610"), DefaultUser, DefaultPassword))
            {
                IPCMNavigatorStructureObject ied = Program.CreateIed("IEC61850", null, false, "127.0.0.1");
                Assert.Equal(canceled + TestWindow.UIText("iedNameEmpty"), Scan(ied, null, null).Single());
                Assert.False(ied.Dso.HasProperty("IEDType"));
            }
            // Registering null under a tool name leaves the plug-in without that tool: SCLImport
            // for an IED opened from an application, SCLHandler for one opened from a system.
            using (new Gateway(Cid("IED1", "REF 610"), DefaultUser, DefaultPassword))
            {
                IPCMNavigatorStructureObject ied = Program.CreateIed("IEC61850", null, false, "127.0.0.1");
                ((PCMKernel)ied.Kernel).RegisterTool("SCLImport", null);
                Assert.Equal(canceled + TestWindow.UIText("sclImportToolNotFound"), Scan(ied, null, null).Single());
                ied = Program.CreateIed("IEC61850", null, true, "127.0.0.1");
                ((PCMKernel)ied.Kernel).RegisterTool("SCLHandler", null);
                Assert.Equal(canceled + TestWindow.UIText("sclHandlerNotFound"), Scan(ied, null, null).Single());
            }
        }

        /// <summary>
        /// Builds a minimal SCL document with one IED element; name and type are pasted in
        /// unescaped, so they must hold no quotes or XML markup.
        /// </summary>
        private static string Cid(string iedName, string iedType)
        {
            return "<?xml version=\"1.0\"?><SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\"><IED name=\"" + iedName + "\" type=\"" + iedType + "\" /></SCL>";
        }

        /// <summary>
        /// Chooses Online, goes to the Generate page and presses Scan, answering the password dialog with the
        /// login (cancelling it without one) and closing message boxes; returns the messages shown.
        /// </summary>
        private static List<string> Scan(IPCMNavigatorStructureObject ied, string user, string password)
        {
            // Deleting the import folder first means that the File.Exists check only sees a file
            // this scan wrote.
            string folder = Path.Combine(ied.Kernel.PCMDataLocation, "FIConPackImportedCID");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            List<string> messages = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it still runs while Press is
            // blocked inside a modal password dialog or message box.
            using (TestWindow window = new TestWindow(ied))
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                window.Find<RadioButton>("OnlineRadioButton").PerformClick();
                window.NextTo("GenerateConfPage");
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // ToArray takes a snapshot, since closing a form changes Application.OpenForms
                    // during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                    {
                        PasswordDialog dialog = form as PasswordDialog;
                        if (dialog != null)
                        {
                            dialog.Controls["userNameTextBox"].Text = user;
                            dialog.Controls["passwordTextBox"].Text = password;
                            (user != null ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                        }
                        else if (form.GetType().Name == "MessageBoxForm")
                        {
                            // The message box form keeps its text in a private field, read here by
                            // reflection; closing the form lets the plug-in go on.
                            messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                            form.Close();
                        }
                    }
                };
                timer.Start();
                // PerformClick returns only when the Generate handler, with any dialogs it opened,
                // has finished, so every message is collected by then.
                window.Press("GenerateButton");
            }
            return messages;
        }

        /// <summary>
        /// The gateway's FTP server, serving one CID file to one login.
        /// </summary>
        private class Gateway : IDisposable
        {
            private Process server;

            public Gateway(string cid, string user, string password)
            {
                // Every Gateway reuses this folder under the test binaries, so writing
                // spazc40x.cid replaces the previous test's CID.
                string folder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gateway")).FullName;
                File.WriteAllText(Path.Combine(folder, "spazc40x.cid"), cid);
                server = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("-m pyftpdlib -i 127.0.0.1 -p 21 -d \"{0}\" -u \"{1}\" -P \"{2}\"", folder, user, password)) { UseShellExecute = false });
                // Polls the port up to 100 times, 100 ms apart, so about 10 seconds. If the server
                // never answers, the constructor returns anyway and the test's scan then fails.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        new TcpClient("127.0.0.1", 21).Close();
                        return;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            public void Dispose()
            {
                // Waiting for the exit frees port 21 before the next Gateway starts its server.
                server.Kill();
                server.WaitForExit();
            }
        }
    }
}
