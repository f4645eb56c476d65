/*
 * Opens the wizard for an SPA IED and an IEC 61850 IED, then checks the title, the page list and
 * the first page shown.
 */
namespace Tests
{
    using DRAVEVIO.PCM;
    using Example;
    using Xunit;

    /// <summary>
    /// Opening the wizard for an IED.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void OpensWithTheIedsTitleAndPages()
        {
            using (TestWindow window = new TestWindow(Program.CreateIed("SPA", "REF 610", false, "127.0.0.1")))
            {
                Assert.Equal("REF 610 " + TestWindow.UIText("configurationWizard"), window.Title);
                // SPA lists all five pages, though offline mode later skips TestCommunicationPage.
                Assert.Equal(new[] { "OnlineOfflinePage", "CommunicationPage", "GenerateConfPage", "TestCommunicationPage", "FinishPage" }, window.PageNames);
                Assert.Equal("OnlineOfflinePage", window.Page);
            }
            using (TestWindow window = new TestWindow(Program.CreateIed("IEC61850", null, false, "127.0.0.1")))
            {
                // With no IED type given, the title starts with IED1 instead.
                Assert.Equal("IED1 " + TestWindow.UIText("configurationWizard"), window.Title);
                Assert.Equal(new[] { "OnlineOfflinePage", "GenerateConfPage", "FinishPage" }, window.PageNames);
            }
        }
    }
}
