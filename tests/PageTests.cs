/*
 * Drives the wizard window page by page for SPA and IEC 61850 IEDs, checking page order, button
 * states, the Generate page, the picture and the help file. Each test builds an IED with
 * Program.CreateIed, opens a TestWindow on it and presses buttons by name. Walk presses Next to
 * the Finish page and checks that each page change first unsets help. Tests that change the photo,
 * the logo or the Help folder on disk put them back in finally blocks.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using Crownwood.DotNetMagic.Controls;
    using DRAVEVIO.PCM;
    using DRAVEVIO.PCM.Communication;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using Example;
    using Xunit;

    /// <summary>
    /// Walking the wizard's pages with Next, Back and Finish, and what each page does on the way.
    /// </summary>
    public class PageTests
    {
        private static string binFolder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Offline SPA skips TestCommunicationPage, and IEC 61850 has no CommunicationPage.
        /// </summary>
        [Theory]
        [InlineData("SPA", false, "OnlineOfflinePage CommunicationPage GenerateConfPage FinishPage")]
        [InlineData("SPA", true, "OnlineOfflinePage CommunicationPage GenerateConfPage TestCommunicationPage FinishPage")]
        [InlineData("IEC61850", true, "OnlineOfflinePage GenerateConfPage FinishPage")]
        public void NextBackAndFinishWalkThePagesOfTheMode(string protocol, bool online, string pages)
        {
            // These make the test button on TestCommunicationPage read REF 610 revision B, which
            // enables Next there so that Walk can pass the page.
            PCMCommunicationWrapper.SimulatedIedParameters["F"] = "REF 610";
            PCMCommunicationWrapper.SimulatedIedParameters["000V228"] = "B";
            using (TestWindow window = new TestWindow(Program.CreateIed(protocol, "REF 610", false, "127.0.0.1")))
            {
                window.Find<RadioButton>(online ? "OnlineRadioButton" : "OfflineRadioButton").PerformClick();
                Assert.Equal(pages, Walk(window));
                Assert.True(window.Find<Button>("FinishButton").Visible);
                Assert.False(window.Find<Button>("NextButton").Visible);
                Assert.True(window.Find<Button>("BackButton").Enabled);

                // One Back press from FinishPage goes straight to OnlineOfflinePage, restores the
                // first page's buttons and sets the window to 440 by 450.
                window.Press("BackButton");
                Assert.Equal("OnlineOfflinePage", window.Page);
                Assert.Equal(new Size(440, 450), window.Size);
                Assert.False(window.Find<Button>("FinishButton").Visible);
                Assert.True(window.Find<Button>("NextButton").Visible);
                Assert.False(window.Find<Button>("BackButton").Enabled);

                // Walking again must give the same pages, so going back to the start leaves no
                // state that changes the path.
                Assert.Equal(pages, Walk(window));
                window.Press("FinishButton");
                Assert.Equal(DialogResult.OK, window.DialogResult);
                Assert.False(window.Visible);
            }
        }

        [Fact]
        public void GenerateOfflineRunsTheWizardImportVerbsAndEnablesNext()
        {
            IPCMNavigatorStructureObject ied = Program.CreateIed("SPA", "REF 610", false, "127.0.0.1");
            using (TestWindow window = new TestWindow(ied))
            {
                window.NextTo("GenerateConfPage");
                // Next is disabled first, so the check below shows that Generate enabled it.
                window.EnableNextButton = Status.No;
                window.Press("GenerateButton");
                // WizardImport set to done, with no Export property, shows that the offline
                // generate ran the wizard import and no export.
                Assert.Equal("done", ied.Dso.GetPropertyValue("WizardImport"));
                Assert.False(ied.Dso.HasProperty("Export"));
                Assert.True(window.Find<Button>("NextButton").Enabled);
            }
        }

        [Fact]
        public void GeneratePageNamesWhatItsButtonDoes()
        {
            // Each case is the protocol, whether Online is chosen, whether the IED is opened from
            // a system, and the text keys of the Generate button and label.
            var cases = new[]
            {
                Tuple.Create("IEC61850", true, false, "scan", "scanFromGateway"),
                Tuple.Create("IEC61850", true, true, "scan", "scanFromGateway"),
                Tuple.Create("IEC61850", false, false, "import", "importCID"),
                Tuple.Create("SPA", true, false, "generate", "generateConf")
            };
            foreach (var c in cases)
            {
                using (TestWindow window = new TestWindow(Program.CreateIed(c.Item1, "REF 610", c.Item3, "127.0.0.1")))
                {
                    if (c.Item2)
                        window.Find<RadioButton>("OnlineRadioButton").PerformClick();
                    window.NextTo("GenerateConfPage");
                    Assert.Equal(TestWindow.UIText(c.Item4), window.Find<Button>("GenerateButton").Text);
                    Assert.Equal(TestWindow.UIText(c.Item5), window.Find<Label>("GenerateLabel").Text);
                }
            }
        }

        [Fact]
        public void PictureIsTheIedsPhotoElseTheLogo()
        {
            // The photo is looked up by IED type beside the test binaries; a plain red image is
            // written there.
            string photo = Path.Combine(binFolder, "REF 610.jpg");
            // The logo lies two folders above the binaries; it is moved away below and moved back
            // in the finally block.
            string logo = Path.GetFullPath(Path.Combine(binFolder, "..", "..", "FI IED Common", "Configuration Wizard", "dravevio_logo.gif"));
            using (Bitmap red = new Bitmap(120, 90))
            {
                using (Graphics graphics = Graphics.FromImage(red))
                    graphics.Clear(Color.Red);
                red.Save(photo, ImageFormat.Jpeg);
            }
            try
            {
                using (TestWindow window = new TestWindow(Program.CreateIed("SPA", "REF 610", false, "127.0.0.1")))
                {
                    Bitmap picture = (Bitmap)window.Picture;
                    // The 120 by 90 photo is scaled to 64 wide, keeping its shape: 90 × 64 / 120 =
                    // 48.
                    Assert.Equal(new Size(64, 48), picture.Size);
                    // The colour at the centre is checked loosely, because JPEG compression shifts
                    // it.
                    Assert.True(picture.GetPixel(32, 24).R > 200 && picture.GetPixel(32, 24).G < 60);
                }
            }
            finally
            {
                File.Delete(photo);
            }
            // With the photo deleted, the IEC 61850 IED gets the 64 by 32 logo.
            using (TestWindow window = new TestWindow(Program.CreateIed("IEC61850", "REF 610", false, "127.0.0.1")))
            {
                Assert.Equal(new Size(64, 32), window.Picture.Size);
                File.Move(logo, logo + ".away");
                try
                {
                    // Next loads the logo again, so with the logo gone the page change throws
                    // wizPicNotFound.
                    PCMToolException error = Assert.Throws<PCMToolException>(() => window.Press("NextButton"));
                    Assert.Equal(TestWindow.UIText("wizPicNotFound"), error.Message);
                }
                finally
                {
                    File.Move(logo + ".away", logo);
                }
            }
        }

        [Fact]
        public void HelpFileFollowsCultureAndStandardWithEnglishAndIecFallbacks()
        {
            string help = Path.Combine(binFolder, "Help");
            string fileName = "IED Configuration Wizard RE_ 610 series.chm";
            // Ordered from the fallback to the closest match for the fi-FI culture, so each folder
            // laid outranks those before it.
            string[] folders = { "EN/IEC", "EN/ANSI", "fi/IEC", "fi/ANSI", "fi-FI/ANSI" };
            try
            {
                // Pass 0 lays no file, and each later pass adds the help file in one more folder.
                for (int laid = 0; laid <= folders.Length; laid++)
                {
                    if (laid > 0)
                        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(help, folders[laid - 1])).FullName, fileName), "");
                    IPCMNavigatorStructureObject ied = Program.CreateIed("SPA", "REF 610", false, "127.0.0.1");
                    ((PCMKernel)ied.Kernel).RegisterTool("UMS", new PCMUserManagement(new CultureInfo("fi-FI"), false));
                    using (TestWindow window = new TestWindow(ied))
                    {
                        // The expected file is the last one laid; with none laid, the EN/IEC path
                        // is expected anyway. On pass 4, for example, EN/IEC, EN/ANSI, fi/IEC and
                        // fi/ANSI exist, and fi/ANSI is expected.
                        string expected = Path.Combine(help, folders[Math.Max(laid - 1, 0)], fileName);
                        // Checks the last recorded help call, which must use the KeywordIndex
                        // navigator and the Configuration mode keyword.
                        Assert.Equal(expected + "|KeywordIndex|Configuration mode", window.HelpCalls[window.HelpCalls.Count - 1]);
                    }
                }
            }
            finally
            {
                // Removes the Help folder so that no other test finds these files.
                Directory.Delete(help, true);
            }
        }

        /// <summary>
        /// Presses Next up to the Finish page, testing the communication on the way; returns the pages passed.
        /// </summary>
        private static string Walk(TestWindow window)
        {
            List<string> pages = new List<string> { window.Page };
            // The longest path needs four Next presses; the bound of six stops the loop if
            // FinishPage is never reached.
            for (int i = 0; i < 6 && window.Page != "FinishPage"; i++)
            {
                // Next stays disabled on this page until the test button succeeds.
                if (window.Page == "TestCommunicationPage")
                    window.Press("testCommButton");
                // Cleared so that the first call after Next can be checked: each page change must
                // unset help before anything else.
                window.HelpCalls.Clear();
                window.Press("NextButton");
                Assert.Equal("Unset", window.HelpCalls[0]);
                pages.Add(window.Page);
            }
            return string.Join(" ", pages);
        }
    }
}
