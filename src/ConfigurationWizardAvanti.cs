/*
 * Runs a multi-page configuration wizard for one object in the navigator. The pages are an
 * online/offline choice, the pages supplied by a separate communication wizard, a page that
 * generates, imports or scans a configuration, a communication test page that appears only when
 * communication pages exist, and a finish page. The host passes in its wizard control and then the
 * target object, and this class builds the page array and moves Next and Back itself using
 * per-page offset tables and a stack of the indices it jumped from. In online mode for IEC61850
 * protocols it downloads a configuration file from the device with a small FTP client built on raw
 * sockets and imports it through SCL tools. The test page reads two identification parameters with
 * an asynchronous parameter job and waits on an event that the job callbacks signal.
 */
namespace DRAVEVIO.FI.ConfigurationWizardAvanti
{
    using DRAVEVIO.PCM.Communication;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Windows.Forms;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.Communication;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using System.Xml;
    
    /// <summary>
    /// The class has its own WizardControl and pages, but the host drives it through the
    /// IPCMConfigurationWizard calls. The pages are handed to the host's control, and the class
    /// subscribes to that control's Next, Back and Finish events.
    /// </summary>
    public class ConfigurationWizardAvanti : WizardDialog, IPCMConfigurationWizard, IDisposable
    {

        #region Constants
        /// <summary>
        /// Init joins this folder name with a language folder, a standard folder and HELP_FILE_NAME
        /// when it searches for the help file.
        /// </summary>
        const string HELP_FILE_PATH = "Help";
        const string HELP_FILE_NAME = "IED Configuration Wizard RE_ 610 series.chm";
        #endregion
        #region Private members

        /// <summary>
        /// This static manager is shared by every instance and supplies all captions, labels and
        /// message texts that are looked up by key in this class.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.FI.ConfigurationWizardAvanti.Dyn_WizardUITexts",
        Assembly.GetExecutingAssembly());

        private WizardPage OnlineOfflinePage;
        private GroupBox ConfigurationModeGroupBox;
        private Label label1;
        private RadioButton OnlineRadioButton;
        private RadioButton OfflineRadioButton;
        private WizardPage GenerateConfPage;
        private Label GenerateLabel;
        private Button GenerateButton;
        private WizardPage FinishPage;
        private String sIED;
        private string actualRevision;
        private string actualType;
        /// <summary>
        /// Holds the page index from which each Next jump was made by this class. BackClick pops it
        /// to return to the same page, so every push in NextClick has to be matched by a pop on the
        /// way back.
        /// </summary>
        private Stack BackIndex;
        /// <summary>
        /// Holds how many extra pages Next skips from each page in online mode. Next moves from
        /// page i to i + offset[i] + 1, so a value of 1 jumps over the following page.
        /// </summary>
        private int[] WizardPageOnlineOffsetValues;
        /// <summary>
        /// Offline counterpart of the online offset table. InitializeWizardPageArray fills it for
        /// the same page layout.
        /// </summary>
        private int[] WizardPageOfflineOffsetValues;
        private IPCMNavigatorStructureObject nso;
        private PCMCommunicationWrapper communicationWrapper;
        /// <summary>
        /// jobDesc and jobStatus are written by the parameter-job callbacks and read by
        /// ReadIdentificationParameters after mre is signalled. They are volatile so the waiting
        /// thread reads the values the callback stored.
        /// </summary>
        private volatile PCMParameterDescription[] jobDesc;
        private volatile ParameterJobStatus jobStatus;
        private IPCMConfigurationWizardControl parentWizard;
        /// <summary>
        /// Created in Init. It is reset before each parameter job and set by either job callback,
        /// which lets ReadIdentificationParameters block with a timeout.
        /// </summary>
        private System.Threading.ManualResetEvent mre;
        private string ConnectivityPackagePath;
        private IPCMConfigurationWizard communicationWizard;
        /// <summary>
        /// Holds the full page list in display order. Its indices are the ones used by the offset
        /// tables and by BackIndex.
        /// </summary>
        private WizardPage[] wizardPages;
        /// <summary>
        /// Holds the pages from the communication wizard. Its length sets the index range where
        /// NextClick and BackClick leave navigation to the wizard control.
        /// </summary>
        private WizardPage[] importedWizardPages;
        private WizardPage TestCommunicationPage;
        private HelpProvider helpProvider1;
        private Label TestResultLabel;
        private int bytes;
        /// <summary>
        /// clientSocket is the FTP control connection, and cSocket is the data connection opened
        /// per transfer by CreateDataSocket. Cleanup closes both of them and sets them to null.
        /// </summary>
        private Socket clientSocket;
        private Socket cSocket;
        /// <summary>
        /// Holds the three-digit code of the last FTP reply, parsed by ReadFTPReply. Every FTP step
        /// checks this field immediately after it sends a command.
        /// </summary>
        private int retValue;
        private string reply;
        /// <summary>
        /// Sets the size of the receive buffer. FTPDownload reads file data in chunks of at most
        /// 512 bytes, and ReadFTPLine uses the same buffer one byte at a time.
        /// </summary>
        private static int BLOCK_SIZE = 512;
        private Button testCommButton;
        private Label testCommLabel;
        private Label label2;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// An empty string here makes ReadGatewayConfiguration store the downloaded file beside the
        /// executing assembly instead.
        /// </summary>
        private string PCMDataLocation = "";
        private int numOfCommunicationWizardPages = 0;
        private string ConPackRootPath = "";
        /// <summary>
        /// Mirrors OnlineRadioButton and chooses which offset table NextClick uses and whether the
        /// Generate button scans the device.
        /// </summary>
        private bool onlinePathSelected = false;
        private string timeOut = "";
        private string communicationFailed = "";
        /// <summary>
        /// Port 21 is the standard FTP control port that ConnectToDongle connects to.
        /// </summary>
        private int remotePort = 21;
        /// <summary>
        /// When this flag is true, the FTP helpers write their traffic to new output panes in the
        /// navigator. ReadGatewayConfiguration sets it only when the kernel is in debug mode.
        /// </summary>
        private bool debug = false;
        private byte[] buffer = new byte[BLOCK_SIZE];
        private Encoding ASCII = Encoding.ASCII;
        #endregion

        #region Public methods and functions
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigurationWizardAvanti()
        {

            
            // The path starts from the folder of the assembly that called this constructor, not of
            // this assembly.
            string cPath;
            cPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            // If that folder sits inside a folder named PCMFrame (case ignored), its grandparent
            // is used instead. For example, X\PCMFrame\Bin becomes X.
            if (string.Compare(Directory.GetParent(cPath).Name, "PCMFrame", true) == 0)
            {
                cPath = Directory.GetParent(cPath).Parent.FullName;
            }
            ConnectivityPackagePath = cPath;
            // These texts are cached here so that the test-page failure paths can show them
            // without further lookups.
            timeOut = resourceManager.GetString("timeout");
            communicationFailed = resourceManager.GetString("communicationError");
            BackIndex = new Stack();
            InitializeComponent();
            // The communication wizard supplies the middle pages. SetTargetObject and
            // SetWizardControl forward their arguments to it.
            communicationWizard = new DRAVEVIO.PCM.Communication.CommunicationConfigWizard();
        }
         
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            
            // Child components are disposed only on an explicit dispose and not during
            // finalization. The base class disposes the form either way.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            
        }

        /// <summary>
        /// Sets the nav object and points the wizard to the specific file.
        /// </summary>
        /// <param name="nso">The NavigatorStructureObject to be associated with this wizard sequence</param>
        public void SetTargetObject(IPCMNavigatorStructureObject nso)
        {
            // SetWizardControl must run before this method because parentWizard.Title is assigned
            // below. Init at the end then builds the help path from the object set here.
            sIED = "";
            this.nso = nso;
            PCMDataLocation = nso.Kernel.PCMDataLocation;
            communicationWizard.SetTargetObject(nso);
            if (nso != null)
                if (nso.Dso.HasProperty("IEDType"))
                    sIED = nso.Dso.GetPropertyValue("IEDType").ToString();
            // The title uses the IEDType property when it is present and non-empty, and otherwise
            // the object's caption. If both are missing, the title is left unchanged.
            if (sIED != "")
                parentWizard.Title = sIED + " " + resourceManager.GetString("configurationWizard");
            else
                if (nso.Caption!=null)
                    parentWizard.Title = nso.Caption + " " + resourceManager.GetString("configurationWizard");
            Init();
        }
         
        /// <summary>
        /// Returns an array with all of the WizardPages that this class will use.
        /// This array should be used to initialize the IPCMConfigurationWizardControl that
        /// this sequence is associated with.
        /// </summary>
        /// <returns>An array of all WizardPages this sequence will use.</returns>
        public WizardPage[] GetWizardPages()
        {         
            // The page array has to be built before it is loaded into the control, because
            // AddWizardPagesToWizardControl adds exactly the array held in wizardPages.
            InitializeWizardPageArray();
            AddWizardPagesToWizardControl();
            return wizardPages;
        }
         
        /// <summary>
        /// Sets the IPCMConfigurationWizardControl for this sequence.
        /// </summary>
        /// <param name="wizardControl">IPCMConfigurationWizardControl containing this sequence</param>
        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl)
        {
            // The handlers attached here run for every page change in the host control, and they
            // do the custom Next and Back navigation.
            parentWizard = wizardControl;
            parentWizard.NextClick += new CancelEventHandler(this.wizardControl_NextClick);
            parentWizard.BackClick += new CancelEventHandler(this.wizardControl_BackClick);
            parentWizard.FinishClick += new EventHandler(this.wizardControl_FinishClick);

            communicationWizard.SetWizardControl(parentWizard);
            // The Finish button stays hidden until FinishPage_Enter shows it.
            parentWizard.ShowFinishButton = Crownwood.DotNetMagic.Controls.Status.No;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the pages and controls and applies layout, texts and help settings from the
        /// form's resources. The page set added here is later replaced by
        /// AddWizardPagesToWizardControl.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationWizardAvanti));
            this.OnlineOfflinePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this.ConfigurationModeGroupBox = new System.Windows.Forms.GroupBox();
            this.OfflineRadioButton = new System.Windows.Forms.RadioButton();
            this.OnlineRadioButton = new System.Windows.Forms.RadioButton();
            this.GenerateConfPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.GenerateButton = new System.Windows.Forms.Button();
            this.GenerateLabel = new System.Windows.Forms.Label();
            this.FinishPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label2 = new System.Windows.Forms.Label();
            this.TestCommunicationPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.TestResultLabel = new System.Windows.Forms.Label();
            this.testCommLabel = new System.Windows.Forms.Label();
            this.testCommButton = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.OnlineOfflinePage.SuspendLayout();
            this.ConfigurationModeGroupBox.SuspendLayout();
            this.GenerateConfPage.SuspendLayout();
            this.FinishPage.SuspendLayout();
            this.TestCommunicationPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.HeaderPanel.Dock")));
            this.wizardControl.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.HeaderPanel.Location")));
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.HeaderPanel.Size")));
            this.wizardControl.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl.HeaderPanel.TabIndex")));
            this.helpProvider1.SetHelpKeyword(this.wizardControl, resources.GetString("wizardControl.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.wizardControl, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("wizardControl.HelpNavigator"))));
            this.wizardControl.SelectedIndex = 0;
            this.helpProvider1.SetShowHelp(this.wizardControl, ((bool)(resources.GetObject("wizardControl.ShowHelp"))));
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.TrailerPanel.Dock")));
            this.wizardControl.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.TrailerPanel.Location")));
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.TrailerPanel.Size")));
            this.wizardControl.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl.TrailerPanel.TabIndex")));
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.OnlineOfflinePage,
            this.GenerateConfPage,
            this.TestCommunicationPage,
            this.FinishPage});
            // 
            // OnlineOfflinePage
            // 
            resources.ApplyResources(this.OnlineOfflinePage, "OnlineOfflinePage");
            this.OnlineOfflinePage.Controls.Add(this.label1);
            this.OnlineOfflinePage.Controls.Add(this.ConfigurationModeGroupBox);
            this.OnlineOfflinePage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.OnlineOfflinePage, resources.GetString("OnlineOfflinePage.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.OnlineOfflinePage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("OnlineOfflinePage.HelpNavigator"))));
            this.OnlineOfflinePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.Name = "OnlineOfflinePage";
            this.OnlineOfflinePage.SelectBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.OnlineOfflinePage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.OnlineOfflinePage, ((bool)(resources.GetObject("OnlineOfflinePage.ShowHelp"))));
            this.OnlineOfflinePage.Enter += new System.EventHandler(this.OnlineOfflinePage_Enter);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ConfigurationModeGroupBox
            // 
            this.ConfigurationModeGroupBox.Controls.Add(this.OfflineRadioButton);
            this.ConfigurationModeGroupBox.Controls.Add(this.OnlineRadioButton);
            resources.ApplyResources(this.ConfigurationModeGroupBox, "ConfigurationModeGroupBox");
            this.ConfigurationModeGroupBox.Name = "ConfigurationModeGroupBox";
            this.ConfigurationModeGroupBox.TabStop = false;
            // 
            // OfflineRadioButton
            // 
            this.OfflineRadioButton.Checked = true;
            this.helpProvider1.SetHelpKeyword(this.OfflineRadioButton, resources.GetString("OfflineRadioButton.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.OfflineRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("OfflineRadioButton.HelpNavigator"))));
            resources.ApplyResources(this.OfflineRadioButton, "OfflineRadioButton");
            this.OfflineRadioButton.Name = "OfflineRadioButton";
            this.helpProvider1.SetShowHelp(this.OfflineRadioButton, ((bool)(resources.GetObject("OfflineRadioButton.ShowHelp"))));
            this.OfflineRadioButton.TabStop = true;
            // 
            // OnlineRadioButton
            // 
            this.helpProvider1.SetHelpKeyword(this.OnlineRadioButton, resources.GetString("OnlineRadioButton.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.OnlineRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("OnlineRadioButton.HelpNavigator"))));
            resources.ApplyResources(this.OnlineRadioButton, "OnlineRadioButton");
            this.OnlineRadioButton.Name = "OnlineRadioButton";
            this.helpProvider1.SetShowHelp(this.OnlineRadioButton, ((bool)(resources.GetObject("OnlineRadioButton.ShowHelp"))));
            this.OnlineRadioButton.CheckedChanged += new System.EventHandler(this.OnlineRadioButton_CheckedChanged);
            // 
            // GenerateConfPage
            // 
            resources.ApplyResources(this.GenerateConfPage, "GenerateConfPage");
            this.GenerateConfPage.Controls.Add(this.GenerateButton);
            this.GenerateConfPage.Controls.Add(this.GenerateLabel);
            this.GenerateConfPage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.GenerateConfPage, resources.GetString("GenerateConfPage.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.GenerateConfPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("GenerateConfPage.HelpNavigator"))));
            this.GenerateConfPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.GenerateConfPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.GenerateConfPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.GenerateConfPage.Name = "GenerateConfPage";
            this.GenerateConfPage.SelectBackColor = System.Drawing.Color.Empty;
            this.GenerateConfPage.Selected = false;
            this.GenerateConfPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.GenerateConfPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.GenerateConfPage, ((bool)(resources.GetObject("GenerateConfPage.ShowHelp"))));
            this.GenerateConfPage.Enter += new System.EventHandler(this.GenerateConfPage_Enter);
            // 
            // GenerateButton
            // 
            this.helpProvider1.SetHelpKeyword(this.GenerateButton, resources.GetString("GenerateButton.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.GenerateButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("GenerateButton.HelpNavigator"))));
            resources.ApplyResources(this.GenerateButton, "GenerateButton");
            this.GenerateButton.Name = "GenerateButton";
            this.helpProvider1.SetShowHelp(this.GenerateButton, ((bool)(resources.GetObject("GenerateButton.ShowHelp"))));
            this.GenerateButton.Click += new System.EventHandler(this.GenerateButton_Click);
            // 
            // GenerateLabel
            // 
            resources.ApplyResources(this.GenerateLabel, "GenerateLabel");
            this.GenerateLabel.Name = "GenerateLabel";
            // 
            // FinishPage
            // 
            resources.ApplyResources(this.FinishPage, "FinishPage");
            this.FinishPage.Controls.Add(this.label2);
            this.FinishPage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.FinishPage, resources.GetString("FinishPage.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.FinishPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("FinishPage.HelpNavigator"))));
            this.FinishPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.FinishPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.FinishPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.FinishPage.Name = "FinishPage";
            this.FinishPage.SelectBackColor = System.Drawing.Color.Empty;
            this.FinishPage.Selected = false;
            this.FinishPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.FinishPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.FinishPage, ((bool)(resources.GetObject("FinishPage.ShowHelp"))));
            this.FinishPage.Enter += new System.EventHandler(this.FinishPage_Enter);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // TestCommunicationPage
            // 
            resources.ApplyResources(this.TestCommunicationPage, "TestCommunicationPage");
            this.TestCommunicationPage.Controls.Add(this.TestResultLabel);
            this.TestCommunicationPage.Controls.Add(this.testCommLabel);
            this.TestCommunicationPage.Controls.Add(this.testCommButton);
            this.TestCommunicationPage.FullPage = false;
            this.helpProvider1.SetHelpKeyword(this.TestCommunicationPage, resources.GetString("TestCommunicationPage.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.TestCommunicationPage, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("TestCommunicationPage.HelpNavigator"))));
            this.TestCommunicationPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.TestCommunicationPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.TestCommunicationPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.TestCommunicationPage.Name = "TestCommunicationPage";
            this.TestCommunicationPage.SelectBackColor = System.Drawing.Color.Empty;
            this.TestCommunicationPage.Selected = false;
            this.TestCommunicationPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.TestCommunicationPage.SelectTextColor = System.Drawing.Color.Empty;
            this.helpProvider1.SetShowHelp(this.TestCommunicationPage, ((bool)(resources.GetObject("TestCommunicationPage.ShowHelp"))));
            this.TestCommunicationPage.Enter += new System.EventHandler(this.TestCommunicationPage_Enter);
            // 
            // TestResultLabel
            // 
            resources.ApplyResources(this.TestResultLabel, "TestResultLabel");
            this.TestResultLabel.Name = "TestResultLabel";
            // 
            // testCommLabel
            // 
            resources.ApplyResources(this.testCommLabel, "testCommLabel");
            this.testCommLabel.Name = "testCommLabel";
            // 
            // testCommButton
            // 
            this.helpProvider1.SetHelpKeyword(this.testCommButton, resources.GetString("testCommButton.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this.testCommButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("testCommButton.HelpNavigator"))));
            resources.ApplyResources(this.testCommButton, "testCommButton");
            this.testCommButton.Name = "testCommButton";
            this.helpProvider1.SetShowHelp(this.testCommButton, ((bool)(resources.GetObject("testCommButton.ShowHelp"))));
            this.testCommButton.Click += new System.EventHandler(this.testCommButton_Click);
            // 
            // ConfigurationWizardAvanti
            // 
            resources.ApplyResources(this, "$this");
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationWizardAvanti";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.OnlineOfflinePage.ResumeLayout(false);
            this.ConfigurationModeGroupBox.ResumeLayout(false);
            this.GenerateConfPage.ResumeLayout(false);
            this.FinishPage.ResumeLayout(false);
            this.TestCommunicationPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Private methods and functions

        
        /// <summary>
        /// Initializes the form.
        /// </summary>
        private void Init()
        {
            // Splitting the package path on the separator and dropping the last two pieces gives
            // the root two levels up. For example, C:\A\B\C splits into four pieces, and joining
            // the first two gives C:\A.
            string s = Path.DirectorySeparatorChar.ToString();
            char[] separator = s.ToCharArray();
            string[] array = null;
            array = ConnectivityPackagePath.Split(separator);

            if (array.Length > 0)
                ConPackRootPath = String.Join(s, array, 0, array.Length - 2);
         
            // The event starts unsignalled, so a WaitOne before a job callback blocks until the
            // timeout.
            mre = new System.Threading.ManualResetEvent(false);
            string helpFile = "";
            // The order of help file selection is
            // .\Help\LANG\STANDARD\ search for given standard
            // .\Help\LANG\IEC\ if not found search for IEC 
            // .\Help\EN\STANDARD\ if not found search for English
            // .\Help\EN\IEC\
            try
            {
                if (nso != null)
                {
                    // First candidate is Help\<language>\<standard>\file, with both folder names
                    // taken from the user management tool.
                    helpFile = Path.Combine(Path.Combine(Path.Combine(Path.Combine(ConnectivityPackagePath, HELP_FILE_PATH), GetLanguage()), GetStandard()), HELP_FILE_NAME);
                    if (!File.Exists(helpFile))
                    {
                        // Second candidate keeps the language but uses the IEC folder.
                        helpFile = Path.Combine(Path.Combine(Path.Combine(Path.Combine(ConnectivityPackagePath, HELP_FILE_PATH), GetLanguage()), "IEC"), HELP_FILE_NAME);
                        if (!File.Exists(helpFile))
                        {
                            // Third candidate uses the EN folder with the detected standard.
                            helpFile = Path.Combine(Path.Combine(Path.Combine(Path.Combine(ConnectivityPackagePath, HELP_FILE_PATH), "EN"), GetStandard()), HELP_FILE_NAME);
                        }
                        if (!File.Exists(helpFile))
                        {
                            // Last candidate is EN\IEC. If this file is also missing, the path is
                            // kept anyway and assigned as the help namespace.
                            helpFile = Path.Combine(Path.Combine(Path.Combine(Path.Combine(ConnectivityPackagePath, HELP_FILE_PATH), "EN"), "IEC"), HELP_FILE_NAME);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building paths or querying the tools is wrapped as a
                // PCMToolException and propagates out of SetTargetObject.
                throw new PCMToolException(ex);
            }
            // Every page handler later passes this namespace to SetWizardControlHelp, so it has to
            // be set before the first page is entered.
            helpProvider1.HelpNamespace = helpFile;
            return;
             
        }
         
        /// <summary>
        /// Initializes the wizardPages array and the pageOffset array.  If the specialized configuration wizard
        /// returns 0 wizard pages, than we know we are just pointing to a CID file.  In this case, we have a specialized
        ///  set of pages.
        /// </summary>
        private void InitializeWizardPageArray()
        {
            // When the communication wizard returns no pages, the shorter layout below is used
            // without a test page.
            importedWizardPages = communicationWizard.GetWizardPages();
            numOfCommunicationWizardPages = importedWizardPages.Length;
            // With no imported pages the layout is [OnlineOffline, Generate, Finish]. The online
            // offsets are [0,1,0] and the offline offsets are [0,0,1], so offline Next goes 0 to 1
            // to 2.
            if (numOfCommunicationWizardPages == 0)
            {
                //no specialized pages exist
                wizardPages = new WizardPage[3];
                wizardPages[0] = OnlineOfflinePage;
                wizardPages[1] = GenerateConfPage;
                wizardPages[2] = FinishPage;
                WizardPageOfflineOffsetValues = new int[3];
                WizardPageOnlineOffsetValues = new int[3];
                WizardPageOnlineOffsetValues[1] = 1;
                WizardPageOfflineOffsetValues[2] = 1;
            }
            else
            {
                // With n imported pages the layout is OnlineOffline, the n pages, Generate, Test
                // and Finish, which is n + 4 entries. For example, n = 2 gives six pages with
                // Generate at index 3.
                wizardPages = new WizardPage[4 + importedWizardPages.GetLength(0)];
                wizardPages[0] = OnlineOfflinePage;
                for (int i = 0; i < importedWizardPages.GetLength(0); ++i)
                {
                    wizardPages[i + 1] = importedWizardPages[i];
                }
                wizardPages[importedWizardPages.GetLength(0) + 1] = GenerateConfPage;
                wizardPages[importedWizardPages.GetLength(0) + 2] = TestCommunicationPage;
                wizardPages[importedWizardPages.GetLength(0) + 3] = FinishPage;
                WizardPageOnlineOffsetValues = new int[wizardPages.Length];
                for (int i = 0; i < WizardPageOnlineOffsetValues.Length; ++i)
                {
                    WizardPageOnlineOffsetValues[i] = 0;
                }
                WizardPageOfflineOffsetValues = new int[wizardPages.Length];
                for (int i = 0; i < WizardPageOfflineOffsetValues.Length; ++i)
                {
                    WizardPageOfflineOffsetValues[i] = 0;
                }
                // Only the Generate page, at index n + 1, gets offset 1 in both modes. From index
                // 3 (when n = 2), Next jumps to 5 and passes over the Test page.
                WizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 1] = 1;
                WizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 1] = 1;
            }
        }


        /// <summary>
        /// Clears out the pages on the wizard control and replaces them
        /// with the ones in this sequence.
        /// </summary>
        private void AddWizardPagesToWizardControl()
        {
            // Clearing first keeps the designer's initial pages from staying alongside the built
            // array. Selecting index 0 starts the wizard at the online/offline page.
            wizardControl.WizardPages.Clear();
            wizardControl.WizardPages.AddRange(wizardPages);
            wizardControl.SelectedIndex = 0;
        }

        /// <summary>
        /// sets the DRAVEVIO logo
        /// </summary>
        private void SetDRAVEVIOLogo()
        {
            // Uses the same two-level trim as Init, applied to the package path, to reach a shared
            // folder that holds the logo image.
            string s = Path.DirectorySeparatorChar.ToString();
            char[] separator = s.ToCharArray();
            string[] array = null;
            array = ConnectivityPackagePath.Split(separator);
            string imgPath = "";
            if (array.Length > 0)
                imgPath = String.Join(s, array, 0, array.Length - 2);
            try
            {

                // Image.FromFile throws FileNotFoundException when the file is missing, which is
                // the only exception caught here. Other load errors propagate.
                Image img = Image.FromFile(Path.Combine(imgPath, "FI IED Common", "Configuration Wizard", "dravevio_logo.gif"));
                // The logo is scaled to a 64 by 32 thumbnail, and the original image is disposed
                // once the thumbnail is made.
                parentWizard.Picture = img.GetThumbnailImage(64, 32, null, IntPtr.Zero);
                img.Dispose();
            }
            catch (FileNotFoundException ex)
            {
                PCMToolMessage pcmToolMessage = new PCMToolMessage(ex.Message, Category.Error);
                // A missing logo ends in a PCMToolException carrying the resource text, so
                // SetWizardRelayImage's fallback can itself throw.
                throw new PCMToolException(resourceManager.GetString("wizPicNotFound"));
            }
        }

        /// <summary>
        /// Sets the Relay Image
        /// </summary>
        private void SetWizardRelayImage()
        {
            // The default name is used when the object has no IEDType property; otherwise the
            // picture is <IEDType>.jpg in the package folder.
            string imgFileName = "RE_";

            if (nso.Dso.HasProperty("IEDType"))
                imgFileName = nso.Dso.GetPropertyValue("IEDType").ToString();
            try
            {

                Image img = Image.FromFile(Path.Combine(ConnectivityPackagePath, imgFileName + ".jpg"));
                // The new picture takes the size of the picture currently shown, so the host must
                // already display a picture before this call.
                Size size = parentWizard.Picture.Size;
                parentWizard.Picture = img.GetThumbnailImage(size.Width, size.Height, null, IntPtr.Zero);
                img.Dispose();
            }
            catch (FileNotFoundException ex)
            {
                PCMToolMessage pcmToolMessage = new PCMToolMessage(ex.Message, Category.Error);
                // When the relay picture file is missing, the method falls back to the logo.
                SetDRAVEVIOLogo();
            }

        }

        /// <summary>
        /// If the user wants to generate a configuration from the PC or read it from the device, this function
        /// gets called when Next is pressed, and passes the boolean onlineSelected as true or false.
        /// </summary>
        private void ChangeOnlineOffline(bool onlineSelected)
        {
            // Only the flag is stored here. NextClick and the Generate page read it later.
            onlinePathSelected = onlineSelected;

        }
        
        /// <summary>
        /// Get protocol type of the used data structure
        /// </summary>
        /// <param name="nso"> the used structure object </param>
        /// <returns> protocol as string </returns>
        private string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            bool protocolFound = false;
            IPCMNavigatorStructureObject ns = null;
            string protocolName = String.Empty;
            // Protocol properties are searched in the application structure, so when another
            // structure is active the same data object is first looked up there.
            if (!nso.Kernel.Navigator.ActiveStructure.Equals(DataStructureType.ApplicationStructure))
            {
                // if active structure is not application structure try to open application structure first
                IPCMNavigatorStructure[] structures = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure appStructure = null;
                foreach (IPCMNavigatorStructure nStructure in structures)
                {
                    if (nStructure.StructureType.Equals(DataStructureType.ApplicationStructure))
                    {
                        appStructure = nStructure;
                        break;
                    }
                }
                try
                {
                    // If the data object has no application-structure counterpart, or the lookup
                    // throws, no protocol is reported.
                    if (((DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DataStructureType.ApplicationStructure))
                    {
                        ns = appStructure.GetObject(nso.Dso);
                    }
                    else
                        return "";
                }
                catch
                {
                    return "";
                }

            }
            else
                ns = nso;




            // The loop walks up the parents until an object carries ProtocolName. It stops with an
            // empty result at the top of the tree or on reaching a protocol object.
            while (!protocolFound)
            {
                if (ns == null)
                    break;

                // The protocol object check comes before the property check, so a ProtocolName on
                // the protocol object itself is never read.
                if (ns.Dso.DataStructureObjectType.Equals(DataStructureObjectType.ProtocolObject))
                    break;

                if (ns.Dso.HasProperty("ProtocolName"))
                {
                    protocolName = (string)ns.Dso.GetPropertyValue("ProtocolName");
                    protocolFound = true;
                }
                ns = ns.GetParent();
            }
            return protocolName;
        }

        /// <summary>
        /// Parses the IED name from SCL file
        /// (Uses XmlTextReader to read SCL)
        /// 
        /// Note: Only works with SCL files, not for others (*.CID etc)
        /// </summary>
        /// <param name="filePath"> Filepath for the IED name parse </param>
        /// <returns> IED name as string </returns>
        private string GetIEDNameFromSCL(string filePath)
        {
            XmlTextReader xmlReader = new XmlTextReader(filePath);
            // With a null resolver, external resources referenced by the file are not fetched
            // while it is read.
            xmlReader.XmlResolver = null;
            string iedName = "";
            try
            {
                while (xmlReader.Read())
                {
                    // The name of the first element named IED that has any attributes is taken. If
                    // that element lacks a name attribute, GetAttribute returns null.
                    if ((xmlReader.LocalName == "IED") && (xmlReader.HasAttributes))
                    {
                        iedName = xmlReader.GetAttribute("name");
                        break;
                    }
                }
            }
            catch
            {
            }
            // Parse errors are swallowed, so a malformed file yields whatever was found before the
            // error, usually an empty name.
            xmlReader.Close();
            return iedName;
        }

        /// <summary>
        /// Imports the CID IED configuration
        /// </summary>
        /// <param name="sclFileName">Filename of the CID file</param>
        /// <returns></returns>
        private bool ImportFile(string sclFileName)
        {
            bool retVal = true;
            bool updated = false;
            Guid newGuid;
            IPCMKernel kernel = null;
            DataStructureType structureType;
            string iedName = "";

            // An empty IED name cancels the import below with a message before any tool is called.
            iedName = GetIEDNameFromSCL(sclFileName);

            // Store default values if there
            if (nso.Dso.HasProperty("IEDType"))
                nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));

            // The guid, kernel and structure type are kept so the object can be looked up again
            // after import replaces it in the navigator.
            newGuid = nso.GuidValue;
            kernel = nso.Kernel;
            structureType = nso.StructureType;

            if (iedName == "")
            {
                System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("iedNameEmpty"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            

            // The import route depends on the object's structure. Application structures use the
            // SCLImport tool, and system configuration structures use the SCLHandler tool. Any
            // other structure type skips importing and only reloads the object.
            if (nso.StructureType == DataStructureType.ApplicationStructure)
            {

                // for applications
                ISCLImport sclImport = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");

                if (sclImport == null)
                {
                    System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclImportToolNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                try
                {
                    // The IED name parsed from the file tells the import which IED in the SCL file
                    // to use.
                    sclImport.Import(sclFileName, iedName, nso);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + ex.Message, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    retVal = false;
                }
            }
            else if (nso.StructureType == DataStructureType.SystemConfigurationStructure)
            {
                // for systems
                // try using new SCLHandler
                try
                {
                    // get the importer
                    // reflection is used as making dependency to DRAVEVIO.PCM.SCLHandlerCommon 
                    // causes PCM tool to crash at startup
                    object importMode = null;
                    object techKeyMode = null;
                    object ioModelMode = null;

                    Assembly sclHandlerAssembly;
                    // Type loads fail with null results if the assembly is absent. The resulting
                    // exception lands in the outer catch and switches to the interface-based
                    // handler.
                    sclHandlerAssembly = Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
                    Type importTypeEnumType = sclHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
                    Type ioModelTypeEnumType = sclHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
                    Type techKeyEnumType = sclHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

                    if (importTypeEnumType.IsEnum == true)
                    {
                        // For a static enum field, GetValue ignores its argument, so the string
                        // only fills the parameter. The result is the boxed enum member.
                        importMode = importTypeEnumType.GetField("Update").GetValue("Update");
                    }

                    if (ioModelTypeEnumType.IsEnum == true)
                    {
                        ioModelMode = ioModelTypeEnumType.GetField("DontImportUnknown").GetValue("DontImportUnknown");
                    }

                    if (techKeyEnumType.IsEnum == true)
                    {
                        techKeyMode = techKeyEnumType.GetField("UseSCLNames").GetValue("UseSCLNames");
                    }

                    // These are the positional constructor arguments for SCLImportOptions: three
                    // enum modes, then null, false and true. Their order has to match that
                    // constructor.
                    object[] importOptionParams = { importMode, techKeyMode, ioModelMode, null, false, true };

                    object importOptions = sclHandlerAssembly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions", true, BindingFlags.Default, null, importOptionParams, null, null);


                    object importer = nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    // A missing handler ends the import here, without trying the interface-based
                    // handler below.
                    if (importer == null)
                    {
                        System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    try
                    {
                        // The current directory is set to the application base before each import
                        // call.
                        System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
                        importer.GetType().InvokeMember("ImportSCL", BindingFlags.InvokeMethod, null, importer, new object[] { nso, sclFileName, importOptions });
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + ex.Message, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        retVal = false;
                        //	reopen navigator structure
                        nso = kernel.Navigator.GetStructure(structureType).GetObject(newGuid); //"id" is newGuid or earlier unchanged guid
                        // An exception thrown by ImportSCL itself does not lead to the fallback
                        // handler. The object is reloaded and false is returned.
                        return false;
                    }
                    updated = true;
                }
                catch
                {
                    // Only failures in preparing the reflection call reach this catch, which
                    // leaves updated false so the older interface is tried.
                    updated = false;
                }

                // The fallback casts the same SCLHandler tool instance to IPCMSCLHandler and calls
                // ImportSCL directly.
                if (updated == false)
                {
                    // previous not worked, try the old one
                    IPCMSCLHandler imp = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (imp == null)
                    {
                        System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    try
                    {
                        System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
                        imp.ImportSCL(nso, sclFileName);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + ex.Message, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        retVal = false;
                    }
                }

            }
            // The object is looked up again by its guid so that later steps use the navigator
            // object after import, not the stale reference.
            nso = kernel.Navigator.GetStructure(structureType).GetObject(newGuid); //"id" is newGuid or earlier unchanged guid

            // find out the imported relay type and store it to the IED type setting
            if (retVal == true)
            {
                if (nso != null && nso.Dso != null)
                {
                    // After a successful import, the imported SCLIedType is copied into IEDType so
                    // later titles and images use it. A failure to set it is ignored.
                    if (nso.Dso.HasProperty("SCLIedType"))
                    {
                        object sclDevType = null;

                        sclDevType = nso.Dso.GetPropertyValue("SCLIedType");
                        try
                        {
                            nso.Dso.SetPropertyValue("IEDType", sclDevType);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // If the reloaded object or its data object is missing, false is returned even
                    // though the import call succeeded.
                    PCMToolMessage pcmToolMessage = new PCMToolMessage(resourceManager.GetString("incompleteNso"), Category.Error);
                    return false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// This function determines the language of the help file.
        /// It does this by getting the current culture name from the user manager.  If no help folder exists
        /// for the full culture name, only its two-letter language part is used.
        /// </summary>
        /// <returns>The culture or language name, or "EN" if it could not be determined.</returns>
        private string GetLanguage()
        {
            string retstring = "";
            try
            {
                IPCMUserManagement UMS;
                // Any failure in this block, such as a missing tool or an invalid cast, leaves the
                // result empty and yields EN.
                UMS = (IPCMUserManagement)nso.Kernel.GetToolDescriptorInstance("UMS");
                retstring = UMS.GetCurrentCulture().Name;
                // If Help has no folder for the full culture name (for example fi-FI), the first
                // two letters (fi) are used without checking that folder exists. Init then falls
                // back if the file is missing.
                if (!Directory.Exists(Path.Combine(Path.Combine(ConnectivityPackagePath, HELP_FILE_PATH), retstring)))
                    retstring = UMS.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch
            {
            }
            if (retstring == "")
                return "EN";
            else
                return retstring;
        }

        /// <summary>
        /// This function determines whether the application is running in IEC or ANSI.  It does this by
        /// accessing a method in UMS that may not be available.
        /// The failure to find this method can be safely ignored.
        /// </summary>
        /// <returns>"IEC" or "ANSI," depending on the standard that the user is logged in with.</returns>
        private string GetStandard()
        {
            // The result defaults to IEC, so a tool without UseIEC, or any exception, gives IEC.
            bool retbool = true;
            try
            {
                IPCMUserManagement UMS;
                UMS = (IPCMUserManagement)nso.Kernel.GetToolDescriptorInstance("UMS");
                System.Type type = UMS.GetType();
                if (null != type.GetMethod("UseIEC"))
                {
                    BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.Instance | BindingFlags.InvokeMethod;
                    // UseIEC is called by reflection because it may not be declared on the tool's
                    // interface. The invoke returns the boolean result boxed.
                    retbool = (bool)type.InvokeMember("UseIEC", flags, null, UMS, null);
                }
                else
                {
                    if (nso.Kernel.DebugModeEnabled == true)
                    {
                        PCMToolException message = new PCMToolException("UseIEC() missing in DRAVEVIO.PCM.PCMInterfaces\n",
                            Category.Information);
                    }
                }
            }
            
            catch
            {
           }
            if (retbool == true)
                return "IEC";
            else
                return "ANSI";
        }

        /// <summary>
        /// Invokes functions UnsetWizardControlHelp and SetWizardControlHelp in the UI to set new HelpButtonClicked handlers
        /// </summary>
        /// <param name="helpFile">The name of the help file; this is passed back to plug-in UI</param>
        /// <param name="helpNavigator">The HelpNavigator enum which corresponds to the help search method used in the new help file</param>
        /// <param name="helpKeyword">The keyword corresponding to this page, as supplied to the help file</param>
        private void SetWizardControlHelp(string helpFile, System.Windows.Forms.HelpNavigator helpNavigator, string helpKeyword)
        {
            System.Type type = parentWizard.GetType();
            // The methods are looked up on the host control's runtime type and are called only
            // when both exist. Otherwise help handling is left as it is.
            if (null != type.GetMethod("UnsetWizardControlHelp") && null != type.GetMethod("SetWizardControlHelp"))
            {
                BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.Instance | BindingFlags.InvokeMethod;
                object[] SetWizardControlHelpParams =
                    {
                        helpFile,
                        helpNavigator,
                        helpKeyword
                    };
                // Unset runs before Set, so the handler for the previous page is removed before
                // the one for the new page is added.
                type.InvokeMember("UnsetWizardControlHelp", flags, null, parentWizard, null);
                type.InvokeMember("SetWizardControlHelp", flags, null, parentWizard, SetWizardControlHelpParams);
            }
        }

        /// <summary>
        /// Invokes method UnsetWizardControlHelp in the UI to clear the old HelpButtonClicked handlers
        /// </summary>
        private void UnsetWizardControlHelp()
        {
            System.Type type = parentWizard.GetType();
            // This runs at the start of every Next and Back so the old page's help handler is gone
            // before the next page's Enter installs a new one.
            if (null != type.GetMethod("UnsetWizardControlHelp"))
            {
                BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.Instance | BindingFlags.InvokeMethod;
                type.InvokeMember("UnsetWizardControlHelp", flags, null, parentWizard, null);
            }
        }

        /// <summary>
        /// This explicit implementation re-implements IDisposable, so a dispose made through an
        /// IDisposable reference only drops these four references and does not run Dispose(bool).
        /// </summary>
        void IDisposable.Dispose()
        {
            nso = null;
            communicationWizard = null;
            communicationWrapper = null;
            parentWizard = null;
        }

        private void ReadIdentificationParameters()
        {
            // A new wrapper session is opened for every test and ended on every exit path below.
            communicationWrapper = new PCMCommunicationWrapper();
            communicationWrapper.BeginSession(nso, "127.0.0.1", "ObjectTypeWizard", "xx");
            // Both callbacks store their results in jobStatus and jobDesc and signal mre,
            // whichever one fires.
            communicationWrapper.PCMParameterJobReadyEventHandler = new DRAVEVIO.PCM.Communication.PCMParameterJobReadyEvent(ParameterJobReadyEvent);
            communicationWrapper.PCMParameterJobStatusEventHandler = new DRAVEVIO.PCM.Communication.PCMParameterJobStatusEvent(ParameterStatusEvent);
            PCMParameterDescription[] retValue;
            // The first job reads a single parameter whose value is stored as the device type.
            retValue = new PCMParameterDescription[] { new PCMParameterDescription("F") };

            mre.Reset();
            // During the job the wrapper retries 20 times with a 3000 ms delay, which is 60 s in
            // total and matches the 60000 ms wait. The values are then set back to 1.
            communicationWrapper.RetryCount = 20;
            communicationWrapper.RetryDelay = 3000;
            communicationWrapper.StartParameterReadJob(retValue, ParameterJobControl.First);
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // A false result means neither callback fired within 60 s, which is reported as a
            // timeout.
            bool result = mre.WaitOne(60000, false);
            communicationWrapper.RetryCount = 1;
            communicationWrapper.RetryDelay = 1;
            if (result)
            {
                // Only Successful continues. An InProgress status from the status callback, or any
                // other status, ends the session with the communication-failure text.
                switch (jobStatus)
                {
                    case ParameterJobStatus.InProgress:
                       
                        communicationWrapper.EndSession();
                        TestResultLabel.Text = communicationFailed;
                        Cursor.Current = cursor;
                        return;
                    case ParameterJobStatus.Successful:
                        try
                        {
                            // A null value or null array throws here, and the catch reports that
                            // the type scan failed.
                            string IEDType = jobDesc[0].Value.ToString().Trim();
                            actualType = IEDType;
                        }
                        catch
                        {
                            communicationWrapper.EndSession();
                            TestResultLabel.Text = resourceManager.GetString("iedTypeScanFail");
                            Cursor.Current = cursor;
                            return;
                        }
                        break;
                    default:
                        communicationWrapper.EndSession();
                        TestResultLabel.Text = communicationFailed;
                        Cursor.Current = cursor;
                        return;
                }
            }
            else
            {
                communicationWrapper.EndSession();
                TestResultLabel.Text = timeOut;
                Cursor.Current = cursor;
                return;
            }
            // The second job reads one more parameter whose value is stored as the firmware
            // revision.
            retValue = new PCMParameterDescription[] { new PCMParameterDescription("000V228") };
            mre.Reset();
            communicationWrapper.RetryCount = 20;
            communicationWrapper.RetryDelay = 3000;
            communicationWrapper.StartParameterReadJob(retValue, ParameterJobControl.First);
            result = mre.WaitOne(60000, false);
            communicationWrapper.RetryCount = 1;
            communicationWrapper.RetryDelay = 1;
            if (result)
            {
                switch (jobStatus)
                {
                    case ParameterJobStatus.InProgress:
                        communicationWrapper.EndSession();
                        TestResultLabel.Text = communicationFailed;
                        Cursor.Current = cursor;
                        break;
                    case ParameterJobStatus.Successful:
                        try
                        {
                            string firmwareRevision = jobDesc[0].Value.ToString().Trim();
                            this.actualRevision = firmwareRevision;
                            communicationWrapper.EndSession();
                            // The label shows the scan text followed by the type, a space and the
                            // revision. Next is enabled only when the type is exactly one of the
                            // three listed strings.
                            TestResultLabel.Text = resourceManager.GetString("scanCompleteCommEstablished") + this.actualType + " " + this.actualRevision;
                            //activate next button if type is RE_610
                            if ((this.actualType == "REU 610") || (this.actualType == "REF 610") || (this.actualType == "RET 610"))
                            {
                                //activate Next button
                                parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Yes;
                            }
                            else
                            {
                                //deactivate Next button

                                parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.No;
                            }
                            Cursor.Current = cursor;
                        }
                        catch
                        {
                            communicationWrapper.EndSession();
                            TestResultLabel.Text = resourceManager.GetString("iedRevisionScanFail");
                            Cursor.Current = cursor;
                            return;
                        }
                        break;
                    default:
                        communicationWrapper.EndSession();
                        TestResultLabel.Text = communicationFailed;
                        Cursor.Current = cursor;
                        break;
                }
            }
            else
            {
                communicationWrapper.EndSession();
                TestResultLabel.Text = timeOut;
                Cursor.Current = cursor;
            }
        }

        #endregion
        #region PCMParameterJobReadyEventHandler

               
        /// <summary>
        /// <para>Handles the <see cref="T:PCMParameterJobReadyEvent"/>.</para>
        /// <para>Is called, when a parameter job completes.</para>
        /// </summary>
        /// <param name="status">The job status.</param>
        /// <param name="description">The parameter description array containing the parameters with values.</param>
        private void ParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            // This callback records only final statuses. InProgress reports are left to
            // ParameterStatusEvent.
            if (status != ParameterJobStatus.InProgress)
            {
                this.jobStatus = status;
                this.jobDesc = description;
                mre.Set();
            }
        }


        /// <summary>
        /// <para>Handles the <see cref="T:PCMParameterJobStatusEvent"/>.</para>
        /// <para>Is called for every parameter reported during a status job.</para>
        /// </summary>
        /// <param name="status">The job status.</param>
        /// <param name="description"> The parameter descriptions containing the value.</param>
        /// <param name="count">The number of reported parameters.</param>
        /// <param name="totalCount">The total number of parameters to be reported.</param>
        private void ParameterStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount)
        {
            // An InProgress report also wakes the waiting thread, which then treats the job as
            // failed because the status is not Successful.
            if (status == ParameterJobStatus.InProgress)
            {
                this.jobStatus = status;
                this.jobDesc = description;
                mre.Set();
            }
        }


        #endregion
        #region GenerateConfPage

        /// <summary>
        /// This function reads the configuration from IED.
        /// </summary>
        private void ReadGatewayConfiguration()
        {
            bool useFTP = false;
            string dest = "";

            // The downloaded file goes into a FIConPackImportedCID subfolder of the data location,
            // or of the assembly's folder when no data location is set.
            if (PCMDataLocation != "")
                dest = Path.Combine(Path.Combine(PCMDataLocation, "FIConPackImportedCID"), "spazc40x.cid");
            else
                dest = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FIConPackImportedCID"), "spazc40x.cid");

            string ip = "";
            string userID = "<user>";
            string pass = "<password>";


            // The FTP download runs only for protocols whose name starts with IEC61850. For other
            // protocols this method does nothing.
            if (GetProtocol(nso).StartsWith("IEC61850"))
                useFTP = true;

            if (useFTP)
            {
                // Debug output is switched on only when the kernel reports debug mode. It is never
                // switched off here.
                if (nso.Kernel != null)
                    if (nso.Kernel.DebugModeEnabled)
                        SetDebugMode(true);
                try
                {
                    // The IP address is read from the object's parent in the application
                    // structure. A missing property or any lookup error shows the unknown-IP
                    // message and stops.
                    if (nso.Dso.GetParent(DataStructureType.ApplicationStructure).HasProperty("IP"))
                        ip = (string)nso.Dso.GetParent(DataStructureType.ApplicationStructure).GetPropertyValue("IP");
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(this, resourceManager.GetString("unknownIP"), resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(this, resourceManager.GetString("unknownIP"), resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;

                }

                try
                {
                    //try connection
                    ConnectToDongle(ip);

                    
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(this, resourceManager.GetString("connectionFailed") +
                        "\n" + ex.Message, resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Connection failures close whatever sockets exist before returning.
                    Cleanup();

                    return;
                }


                try
                {
                    //try authentication
                    FTPAuthentication(userID, pass);                 
                }
                 
                catch (Exception ex)
                {
                    // The dialog repeats until a login succeeds or the dialog is closed with
                    // something other than OK, which closes the sockets and stops.
                    bool retry = true;
                    PasswordDialog dialog = new PasswordDialog();
                    dialog.StartPosition = FormStartPosition.CenterParent;
                    // ask the user for credentials until login succeeds or the dialog is cancelled
                    while (retry)
                    {
                        retry = false;
                        dialog.ShowDialog();
                        if (dialog.DialogResult == DialogResult.OK)
                        {
                            //try Authentication
                            try
                            {
                                FTPAuthentication(dialog.GetUserName(), dialog.GetPassword());
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show(dialog, resourceManager.GetString("loginFailed") +
                                    "\n" + ex.Message, resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                retry = true;
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(dialog, resourceManager.GetString("loginFailed") +
                                "\n" + ex.Message, resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            Cleanup();
                            return;
                        }
                    }
                }

                try
                {

                    // Directory creation and deletion of an old file are best-effort. Errors are
                    // ignored, and the download then fails if the file cannot be written.
                    if (PCMDataLocation != "")
                    {
                        if (!Directory.Exists(Path.Combine(PCMDataLocation, "FIConPackImportedCID")))
                            Directory.CreateDirectory(Path.Combine(PCMDataLocation, "FIConPackImportedCID"));
                    }
                    else
                    {
                        if (!Directory.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FIConPackImportedCID")))
                            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FIConPackImportedCID"));
                    }
                    // The old file is deleted because FTPDownload opens an existing file without
                    // truncating it.
                    if (File.Exists(dest))
                        File.Delete(dest);
                }
                catch
                {

                    // Nothing..
                }
                try
                {

                    // This is a non-resuming binary download of the named remote file. The
                    // connection is then closed with QUIT.
                    FTPDownload("spazc40x.cid", dest, false);
                    FTPClose();
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(this, resourceManager.GetString("getConfFailed") +
                       "\n" + ex.Message, resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    Cleanup();
                    return;
                }

                // The download is imported straight away. ImportFile shows its own messages, and
                // its return value is not checked here.
                ImportFile(dest);
                



            }
        }
        #endregion
        #region Events and Delegates
        /// <summary>
        /// The button and label texts depend on the protocol and mode. IEC61850 online offers a
        /// scan, IEC61850 offline offers an import, and any other protocol offers generation.
        /// </summary>
        private void GenerateConfPage_Enter(object sender, EventArgs e)
        {
            if (GetProtocol(nso).StartsWith("IEC61850"))
            {
                if (onlinePathSelected)
                {
                    GenerateButton.Text = resourceManager.GetString("scan");
                    GenerateLabel.Text = resourceManager.GetString("scanFromGateway");
                }
                else
                {
                    GenerateButton.Text = resourceManager.GetString("import");
                    GenerateLabel.Text = resourceManager.GetString("importCID");
                }
            }
            else
            {
                GenerateButton.Text = resourceManager.GetString("generate");
                GenerateLabel.Text = resourceManager.GetString("generateConf");
            }

            // Each page Enter refreshes the picture and installs that page's help keyword and
            // navigator.
            SetWizardRelayImage();


            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(GenerateConfPage),
              helpProvider1.GetHelpKeyword(GenerateConfPage));
        }
        #endregion
        #region Events and Delegates
        private void TestCommunicationPage_Enter(object sender, EventArgs e)
        {
            // The old result is cleared and Next is disabled, so Next can only come back on
            // through a successful scan of a supported type.
            TestResultLabel.Text = "";
            parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.No;
            SetWizardRelayImage();
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(TestCommunicationPage),
              helpProvider1.GetHelpKeyword(TestCommunicationPage));
        }
        #endregion
        #region Events and Delegates
        private void OnlineOfflinePage_Enter(object sender, EventArgs e)
        {
            // Use a smaller form
            Size sz = new Size();
            // The host form is resized to 440 by 450 each time this page is entered.
            sz.Width = 440;
            sz.Height = 450;
            ((WizardPage)sender).FindForm().Size = sz;
            SetWizardRelayImage();

            // Default values for onlinePath)
            try
            {
                // The flag is synced with the radio button in case CheckedChanged did not fire,
                // for example when the default offline choice was never changed.
                ChangeOnlineOffline(OnlineRadioButton.Checked);
            }
            catch
            {
                // No specific configuration pages defined, ignore
            }
            // This is the first page, so Back is disabled here. The NextClick handler turns it
            // back on.
            parentWizard.EnableBackButton = Crownwood.DotNetMagic.Controls.Status.No;
            parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Yes;
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(OnlineOfflinePage),
              helpProvider1.GetHelpKeyword(OnlineOfflinePage));
        }
        #endregion
        #region Events and Delegates
        
        private void GenerateButton_Click(object sender, EventArgs e)
        {

            // The online IEC61850 route downloads the configuration from the device. Every other
            // case runs the object's own import verbs.
            if (GetProtocol(nso).StartsWith("IEC61850") && onlinePathSelected)
            {

                ReadGatewayConfiguration();
            }
            else
            {
              
                PCMVerbCollection vc = new PCMVerbCollection();
                IPCMKernel kernel = null;
                Guid newGuid;
                DataStructureType structureType;
                newGuid = nso.GuidValue;
                kernel = nso.Kernel;
                structureType = nso.StructureType;
                
                if (nso.PCMObjectType != null)
                    vc = nso.PCMObjectType.GetVerbs(nso);
                // Every verb whose text starts with WizardImport is clicked on the object, in the
                // order GetVerbs returns. If the object has no type, the collection stays empty.
                for (int i = 0; i < vc.Count; ++i)
                {
                    if (vc[i].Text.StartsWith("WizardImport"))
                    {
                        vc[i].PerformClick(nso);
                    }
                }
                // The object is looked up again by guid after the verbs run, as ImportFile does
                // after an import.
                nso = kernel.Navigator.GetStructure(structureType).GetObject(newGuid);
            }
            // Next is enabled whatever the outcome of the generation, import or scan above.
            parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Yes;
        }
        #endregion
        #region Events and Delegates
        
        private void testCommButton_Click(object sender, EventArgs e)
        {
            ReadIdentificationParameters();
        }
      

        #endregion
        #region Events and Delegates

        
        private void wizardControl_NextClick(object sender, CancelEventArgs e)
        {
            // The sender is cast to WizardControl, so the host control has to raise this event
            // with a WizardControl as sender.
            WizardControl wc = (WizardControl)sender;

            UnsetWizardControlHelp();
            if (onlinePathSelected == true)
            {
               

                // With two imported pages: from 0 the target is 1, so index 0 is pushed and the
                // jump is made. From 1 the target 2 is inside 2..n, so the default Next runs with
                // no push. From 2 index 2 is pushed and the jump goes to 3. From 3 (offset 1)
                // index 3 is pushed and the jump goes to 5.
                int edgeBracket = wizardControl.SelectedIndex + WizardPageOnlineOffsetValues[wizardControl.SelectedIndex] + 1;
                // Targets from 2 up to the number of imported pages are left to the control's own
                // Next. All other targets are jumped to here, and e.Cancel stops the control from
                // moving again.
                if (edgeBracket <= 1 || edgeBracket > importedWizardPages.GetLength(0))
                {
                    BackIndex.Push(wizardControl.SelectedIndex);
                    wc.SelectedIndex += WizardPageOnlineOffsetValues[wizardControl.SelectedIndex] + 1;
                    e.Cancel = true;
                }

            }
            else //use offline
            {
                // The offline branch uses the same target rule with the offline offset table.
                int edgeBracket = wizardControl.SelectedIndex + WizardPageOfflineOffsetValues[wizardControl.SelectedIndex] + 1;

                if (edgeBracket <= 1 || edgeBracket > importedWizardPages.GetLength(0))
                {
                    BackIndex.Push(wizardControl.SelectedIndex);
                    wc.SelectedIndex += WizardPageOfflineOffsetValues[wc.SelectedIndex] + 1;
                        
                    e.Cancel = true;
                }



            }
            // showing back button
                parentWizard.ShowBackButton = Crownwood.DotNetMagic.Controls.Status.Yes;
                parentWizard.EnableBackButton = Crownwood.DotNetMagic.Controls.Status.Yes;
        }
        #endregion
        #region Events and Delegates

        private void wizardControl_BackClick(object sender, CancelEventArgs e)
        {
            WizardControl wc = (WizardControl)sender;
            UnsetWizardControlHelp();
            // Leaving the last page hides Finish again, which FinishPage_Enter had shown.
            if (wc.SelectedIndex == wc.WizardPages.Count - 1)
            {
                parentWizard.ShowFinishButton = Crownwood.DotNetMagic.Controls.Status.No;
            }
            

            // The current index decides whether to pop. Indices inside 2..n go back by default,
            // and others return to the index pushed by NextClick. With two imported pages, Back
            // goes from 5 to 3, 3 to 2, 2 to 1 by default, and 1 to 0.
            int edgeBracket = wc.SelectedIndex;
            if (edgeBracket <= 1 || edgeBracket > importedWizardPages.GetLength(0))
            {
                wc.SelectedIndex = (int)BackIndex.Pop();
                e.Cancel = true;
            }
            parentWizard.ShowNextButton = Crownwood.DotNetMagic.Controls.Status.Yes;
            parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Yes;
        }
        #endregion
        #region Events and Delegates
        
       
        /// <summary>
        /// The online/offline choice can be changed at any time on the first page. The flag always
        /// follows this radio button.
        /// </summary>
        private void OnlineRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeOnlineOffline(((RadioButton)sender).Checked);
        }
        #endregion
        #region Events and Delegates
        
        /// <summary>
        /// Finishing needs no work beyond what the earlier pages did.
        /// </summary>
        private void wizardControl_FinishClick(object sender, System.EventArgs e)
        {
            
        }
        #endregion

        #region Events and Delegates
        private void FinishPage_Enter(object sender, EventArgs e)
        {
            // On the last page Finish replaces Next, and Back stays available.
            parentWizard.ShowFinishButton = Crownwood.DotNetMagic.Controls.Status.Yes;
            parentWizard.EnableBackButton = Crownwood.DotNetMagic.Controls.Status.Yes;
            parentWizard.ShowNextButton = Crownwood.DotNetMagic.Controls.Status.No;
            SetWizardRelayImage();
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(FinishPage),
              helpProvider1.GetHelpKeyword(FinishPage));
        }
        #endregion
        #region Debug and Developer Functions

        
        private void SetDebugMode(bool debugOn)
        {

            if (debugOn)
                debug = true;
            else
                debug = false;
        }
        #endregion
        #region FTP related functions

        
        private void ConnectToDongle(string ip)
        {
            // The control connection is always IPv4 TCP. IPAddress.Parse throws on a malformed IP
            // before any connection attempt, and the caller's catch reports it.
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Construct the remote end point i.e remote host and port
            IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ip), remotePort);
            
            try
            {
                //Try connecting
                clientSocket.Connect(ep);
            }
            catch (Exception)
            {
                throw new IOException("Couldn't connect to remote server");
            }

            ReadFTPReply();

            // The server has to greet with code 220. Any other code closes the connection and
            // throws with the server's text.
            if (retValue != 220)
            {
                FTPClose();
                // Substring(4) removes the three-digit code and the following separator, leaving
                // the server's message.
                throw new IOException(reply.Substring(4));
            }
            if (debug)
                nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("Connected to " + ip);

        }

        private void FTPAuthentication(string username, string pass)
        {
            if (debug)
                nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("USER " + username);
            // 230 after USER means the login is already complete. 331 means a password is
            // required. Any other code fails.
            SendFTPCommand("USER " + username);

            if (retValue != 331 && retValue != 230)
            {

                throw new IOException(reply.Substring(4));

            }
            if (retValue != 230)
            {
                // The debug output shows a mask instead of the password.
                if (debug)
                    nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("PASS xxx");
                SendFTPCommand("PASS " + pass);

                // After PASS, both 230 and 202 are accepted as a completed login.
                if (retValue != 230 && retValue != 202)
                {

                    throw new IOException(reply.Substring(4));

                }
            }
        }

        private void SetBinaryMode(bool mode)
        {
            if (mode)
            {
                SendFTPCommand("TYPE I");

            }
            else
            {
                SendFTPCommand("TYPE A");
            }
            if (retValue != 200)
            {

                throw new IOException(reply.Substring(4));
            }
        }

        private void FTPDownload(string remFileName, string locFile, bool resume)
        {
            string lfileName = "";
          
                lfileName = locFile;

            // Binary mode is set before each download so the file bytes arrive unchanged.
            SetBinaryMode(true);

            if (lfileName.Equals(""))
            {
                lfileName = remFileName;
            }

            // An empty target file is created first because the stream below is opened with
            // FileMode.Open, which needs the file to exist.
            if (!File.Exists(lfileName))
            {
                Stream st = File.Create(lfileName);
                st.Close();
            }
            FileStream output = new FileStream(lfileName, FileMode.Open);
            try
            {
                if (debug)
                    nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("File stream open");

                // The passive data connection is opened before REST and RETR, so the server
                // already knows where to send the data.
                CreateDataSocket();
                long offset = 0;

                // When resuming, the local file length is the restart point. If the server does
                // not answer REST with 350, the offset falls back to 0 and the file is written
                // from the start.
                if (resume)
                {
                    offset = output.Length;

                    if (offset > 0)
                    {
                        SendFTPCommand("REST " + offset);
                        if (retValue != 350)
                        {
                            //Server doesnt support resuming..reset the size
                            offset = 0;
                        }
                    }
                    if (offset > 0)
                    {
                        if (debug)
                        {
                            nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("seeking to " + offset);
                        }
                        long npos = output.Seek(offset, SeekOrigin.Begin);

                        if (debug)
                            nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("new pos=" + npos);

                    }
                }
                // RETR has to be answered with 150 or 125 before data is read. Otherwise the
                // transfer is abandoned with the server's text.
                SendFTPCommand("RETR " + remFileName);


                if (retValue != 150 && retValue != 125)
                {

                    throw new IOException(reply.Substring(4));


                }
                while (true)
                {
                    // Receive blocks until data arrives. It returns 0 once the server closes the
                    // data connection, which ends the file.
                    bytes = cSocket.Receive(buffer, buffer.Length, 0);


                    output.Write(buffer, 0, bytes);


                    if (bytes <= 0)
                    {
                        break;
                    }
                }
            }
            finally
            {
                output.Close();
            }
            if (debug)
                nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("File stream closed");
            // The data socket is closed before the final reply is read, because the server sends
            // its completion reply after the data connection ends.
            if (cSocket.Connected)
            {
                cSocket.Close();
                cSocket = null;
                if (debug)
                    nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("Data socket closed");
            }

            // The transfer must end with 226 or 250.
            ReadFTPReply();
            if (retValue != 226 && retValue != 250)
            {

                throw new IOException(reply.Substring(4));
            }
        }

        private void FTPClose()
        {
            // QUIT is sent only while a control connection exists. Its reply is read by
            // SendFTPCommand, and both sockets are then closed.
            if (clientSocket != null)
            {
                SendFTPCommand("QUIT");
            }
            Cleanup();
            if (debug)
                nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("Closed");
        }

        private void ReadFTPReply()
        {
            // The reply code comes from the first three characters of the last line. A line that
            // does not start with three digits throws FormatException.
            reply = ReadFTPLine();
            retValue = Int32.Parse(reply.Substring(0, 3));

        }

        private void Cleanup()
        {
            // The data socket is closed before the control socket. Each reference is set to null
            // so repeated calls do nothing.
            if (cSocket != null)
            {
                cSocket.Close();
                cSocket = null;
            }
            if (clientSocket != null)
            {
                clientSocket.Close();
                clientSocket = null;
                if (debug)
                    nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("Socket closed");

            }

        }
        /// <summary>
        /// Reads the control connection one byte at a time until a newline arrives or the
        /// connection returns no data, so the byte after the line is never consumed.
        /// </summary>
        private string ReadFTPLine()
        {
            string rstr = "";

            while (true)
            {
                // Read bytes sent by the server
                bytes = clientSocket.Receive(buffer, 1, 0);
                rstr += ASCII.GetString(buffer, 0, bytes);
                if (bytes < 1 || rstr.EndsWith("\n"))
                {
                    break;
                }

            }

            char[] seperator = { '\n' };

            // A line such as 220 Ready\r\n splits into [220 Ready\r, empty], and the
            // second-to-last piece is the line without its \n. The trailing \r stays in the
            // result.
            string[] seps = rstr.Split(seperator);

            if (rstr.Length > 2)
            {
                rstr = seps[seps.Length - 2];


            }
            else
            {
                rstr = seps[0];
            }
            // Lines of a multi-line reply have a dash as the fourth character (for example
            // 230-Welcome), so reading continues recursively until a line like 230 OK has a space
            // there.
            if (!rstr.Substring(3, 1).Equals(" "))
            {
                return ReadFTPLine();
            }
            // In debug mode every complete piece, that is all pieces except the trailing empty
            // one, is echoed before the line is returned.
            if (debug)
            {
                //Write the remaining lines before returning a line
                for (int i = 0; i < seps.Length - 1; i++)
                {
                    nso.Kernel.Navigator.OutputWindow.AddPane().OutputText(seps[i]);

                }
            }

            return rstr;
        }



        /// <summary>
        /// Each command ends with CRLF and is sent as ASCII, and the server's reply is read
        /// immediately, so every caller finds the reply in retValue and reply.
        /// </summary>
        private void SendFTPCommand(string command)
        {
            // Convert string to equivallent bytes
            Byte[] bytCmd = Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());

            // Send the data/command to the server
            clientSocket.Send(bytCmd, bytCmd.Length, 0);

            ReadFTPReply();

        }

        private void CreateDataSocket()
        {
            //Send PASV command to the server. It will return port number to which clent has to connect
            SendFTPCommand("PASV");

            // PASV must be answered with 227, and the reply has to carry six comma-separated
            // numbers in parentheses.
            if (retValue != 227)
            {
                throw new IOException(reply.Substring(4));
            }
            // The port is taken from the part of the reply between the parentheses.

            int index1 = reply.IndexOf('(');
            int index2 = reply.IndexOf(')');
            // The text inside the parentheses is taken, for example h1,h2,h3,h4,19,137.
            string ipData = reply.Substring(index1 + 1, index2 - index1 - 1);
            int[] parts = new int[6];

            int len = ipData.Length;
            int partCount = 0;
            string buf = "";
            int n = 0;
            // Digits collect in buf, and each comma or the final character turns buf into the next
            // number. Any character other than a digit or comma is rejected as malformed.
            while ((n < len) && (partCount <= 6))
            {
                char ch = char.Parse(ipData.Substring(n, 1));
                if (char.IsDigit(ch))
                    buf += ch;
                else
                    if (ch != ',')
                {
                    throw new IOException("Malformed PASV reply: " + reply);
                }


                // if the current char is not a digit or we're at the end
                // of the string convert te buffer to a number.
                if (ch == ',' || n + 1 == len)
                {
                    try
                    {
                        parts[partCount++] = Int32.Parse(buf);
                        buf = "";
                    }
                    catch (Exception)
                    {
                        throw new IOException("Malformed PASV reply: " + reply);
                    }
                }

                n++;
            }

            // The data connection is on a port equal to ((parts[4]*256)+parts[5])
            // on the server it connected to.
            IPAddress ipAddress = ((IPEndPoint)clientSocket.RemoteEndPoint).Address;
            // The port is the fifth number times 256 plus the sixth, so 19,137 gives 4864 + 137 =
            // 5001. The host numbers are ignored, and the data connection goes to the address of
            // the control connection.
            int port = (parts[4] << 8) + parts[5];
            // The data socket is kept in cSocket so that FTPDownload reads from it and Cleanup can
            // close it.
            cSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Construct the remote end point
            IPEndPoint ep = new IPEndPoint(ipAddress, port);

            try
            {
                //Connect the cSocket
                cSocket.Connect(ep);
                if (debug)
                    nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("Data Socket connected");
            }
            catch (Exception)
            {
                throw new IOException("Can't connect to remote server");
            }
        }
        

        #endregion

    }

}
