[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Resources;
    using System.Windows.Forms;
    using DRAVEVIO.FI.ConfigurationWizardAvanti;
    using DRAVEVIO.PCM;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// The host's wizard window with the plug-in loaded for an IED and shown, as the example does; it
    /// records the help calls that the plug-in makes, and clicks buttons as a user does.
    /// </summary>
    public class TestWindow : ConfigurationWizardWindow
    {
        private static ResourceManager texts = new ResourceManager("DRAVEVIO.FI.ConfigurationWizardAvanti.Dyn_WizardUITexts", typeof(ConfigurationWizardAvanti).Assembly);

        public List<string> HelpCalls = new List<string>();

        public TestWindow(IPCMNavigatorStructureObject ied)
            : base(new ConfigurationWizardAvanti(), ied)
        {
            Show();
            Application.DoEvents();
        }

        public string[] PageNames
        {
            get { return wizardControl.WizardPages.Select(p => p.Name).ToArray(); }
        }

        public string Page
        {
            get { return wizardControl.WizardPages[wizardControl.SelectedIndex].Name; }
        }

        public static string UIText(string key)
        {
            return texts.GetString(key);
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)Controls.Find(name, true).Single();
        }

        public void Press(string name)
        {
            Find<Button>(name).PerformClick();
        }

        /// <summary>
        /// Presses Next until the page is shown, five times at most.
        /// </summary>
        public void NextTo(string page)
        {
            for (int i = 0; i < 5 && Page != page; i++)
                Press("NextButton");
        }

        public new void SetWizardControlHelp(string helpFile, HelpNavigator navigator, string keyword)
        {
            HelpCalls.Add(helpFile + "|" + navigator + "|" + keyword);
            base.SetWizardControlHelp(helpFile, navigator, keyword);
        }

        public new void UnsetWizardControlHelp()
        {
            HelpCalls.Add("Unset");
            base.UnsetWizardControlHelp();
        }
    }
}
