// Stand-in for the PCM host tool itself: kernel, navigator, user management, SCL import tools and
// wizard window, doing only what lets the plug-in run. The host is not rebuilt.
namespace DRAVEVIO.PCM
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Xml;
    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// The kernel: data folder, navigator and named tools.
    /// </summary>
    public class PCMKernel : IPCMKernel
    {
        private Dictionary<string, object> tools = new Dictionary<string, object>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMKernel(string dataLocation)
        {
            PCMDataLocation = dataLocation;
            Navigator = new PCMNavigator();
        }

        public string PCMDataLocation { get; private set; }
        public PCMNavigator Navigator { get; private set; }
        public bool DebugModeEnabled { get; set; }

        public void RegisterTool(string name, object tool)
        {
            tools[name] = tool;
        }

        public object GetToolDescriptorInstance(string name)
        {
            object tool;
            tools.TryGetValue(name, out tool);
            return tool;
        }
    }

    /// <summary>
    /// The navigator: its structures and output window.
    /// </summary>
    public class PCMNavigator
    {
        private List<IPCMNavigatorStructure> structures = new List<IPCMNavigatorStructure>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMNavigator()
        {
            OutputWindow = new PCMOutputWindow();
        }

        public DataStructureType ActiveStructure { get; set; }
        public PCMOutputWindow OutputWindow { get; private set; }

        public PCMNavigatorStructure AddStructure(PCMKernel kernel, DataStructureType structureType)
        {
            PCMNavigatorStructure structure = new PCMNavigatorStructure(kernel, structureType);
            structures.Add(structure);
            return structure;
        }

        public IPCMNavigatorStructure[] GetStructures()
        {
            return structures.ToArray();
        }

        public IPCMNavigatorStructure GetStructure(DataStructureType structureType)
        {
            return structures.Find(s => s.StructureType == structureType);
        }
    }

    /// <summary>
    /// The output window, writing to standard output.
    /// </summary>
    public class PCMOutputWindow
    {
        public PCMOutputPane AddPane()
        {
            return new PCMOutputPane();
        }
    }

    /// <summary>
    /// A pane of the output window.
    /// </summary>
    public class PCMOutputPane
    {
        public void OutputText(string text)
        {
            Console.WriteLine(text);
        }
    }

    /// <summary>
    /// A structure of the navigator, holding its objects.
    /// </summary>
    public class PCMNavigatorStructure : IPCMNavigatorStructure
    {
        private PCMKernel kernel;
        private List<PCMNavigatorStructureObject> objects = new List<PCMNavigatorStructureObject>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMNavigatorStructure(PCMKernel kernel, DataStructureType structureType)
        {
            this.kernel = kernel;
            StructureType = structureType;
        }

        public DataStructureType StructureType { get; private set; }

        /// <summary>
        /// Puts a data object into the structure under a parent (null for the top).
        /// </summary>
        public PCMNavigatorStructureObject Add(PCMNavigatorStructureObject parent, string caption, DataStructureObject dso, PCMObjectType objectType)
        {
            PCMNavigatorStructureObject nso = new PCMNavigatorStructureObject(kernel, StructureType, parent, caption, dso, objectType);
            dso.SetParent(StructureType, parent == null ? null : parent.Dso);
            objects.Add(nso);
            return nso;
        }

        public IPCMNavigatorStructureObject GetObject(DataStructureObject dso)
        {
            return objects.Find(o => o.Dso == dso);
        }

        public IPCMNavigatorStructureObject GetObject(Guid guid)
        {
            return objects.Find(o => o.GuidValue == guid);
        }
    }

    /// <summary>
    /// An object as it stands in one structure.
    /// </summary>
    public class PCMNavigatorStructureObject : IPCMNavigatorStructureObject
    {
        private PCMNavigatorStructureObject parent;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMNavigatorStructureObject(IPCMKernel kernel, DataStructureType structureType, PCMNavigatorStructureObject parent, string caption, DataStructureObject dso, PCMObjectType objectType)
        {
            Kernel = kernel;
            StructureType = structureType;
            this.parent = parent;
            Caption = caption;
            Dso = dso;
            PCMObjectType = objectType;
            GuidValue = Guid.NewGuid();
        }

        public IPCMKernel Kernel { get; private set; }
        public DataStructureObject Dso { get; private set; }
        public string Caption { get; private set; }
        public Guid GuidValue { get; private set; }
        public DataStructureType StructureType { get; private set; }
        public PCMObjectType PCMObjectType { get; private set; }

        public IPCMNavigatorStructureObject GetParent()
        {
            return parent;
        }
    }

    /// <summary>
    /// The user management tool, answering from its settings.
    /// </summary>
    public class PCMUserManagement : IPCMUserManagement
    {
        private CultureInfo culture;
        private bool useIEC;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMUserManagement(CultureInfo culture, bool useIEC)
        {
            this.culture = culture;
            this.useIEC = useIEC;
        }

        public CultureInfo GetCurrentCulture()
        {
            return culture;
        }

        public bool UseIEC()
        {
            return useIEC;
        }
    }

    /// <summary>
    /// The SCL import tools: stores the type of the file's IED on the object as "SCLIedType".
    /// The host's real import builds the IED's whole model.
    /// </summary>
    public class SCLImportTool : ISCLImport, IPCMSCLHandler
    {
        public void Import(string fileName, string iedName, IPCMNavigatorStructureObject nso)
        {
            ImportSCL(nso, fileName);
        }

        public void ImportSCL(IPCMNavigatorStructureObject nso, string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement ied = (XmlElement)document.GetElementsByTagName("IED")[0];
            nso.Dso.SetPropertyValue("SCLIedType", ied.GetAttribute("type"));
            nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("Imported IED " + ied.GetAttribute("name") + " from " + fileName);
        }
    }

    /// <summary>
    /// The host's wizard window: loads a wizard sequence for an object, hands the sequence's calls on to
    /// its wizard control and shows the help that the current page hands over on F1.
    /// </summary>
    public class ConfigurationWizardWindow : WizardDialog, IPCMConfigurationWizardControl
    {
        private IPCMConfigurationWizard wizard;
        private string helpFile;
        private HelpNavigator helpNavigator;
        private string helpKeyword;

        /// <summary>
        /// Constructor: loads the wizard sequence for the object.
        /// </summary>
        public ConfigurationWizardWindow(IPCMConfigurationWizard wizard, IPCMNavigatorStructureObject nso)
        {
            this.wizard = wizard;
            StartPosition = FormStartPosition.CenterScreen;
            wizard.SetWizardControl(this);
            wizard.SetTargetObject(nso);
            wizardControl.WizardPages.AddRange(wizard.GetWizardPages());
            wizardControl.SelectedIndex = 0;
        }

        #region IPCMConfigurationWizardControl
        public event System.ComponentModel.CancelEventHandler NextClick
        {
            add { wizardControl.NextClick += value; }
            remove { wizardControl.NextClick -= value; }
        }

        public event System.ComponentModel.CancelEventHandler BackClick
        {
            add { wizardControl.BackClick += value; }
            remove { wizardControl.BackClick -= value; }
        }

        public event EventHandler FinishClick
        {
            add { wizardControl.FinishClick += value; }
            remove { wizardControl.FinishClick -= value; }
        }

        public string Title
        {
            get { return wizardControl.Title; }
            set { wizardControl.Title = value; }
        }

        public System.Drawing.Image Picture
        {
            get { return wizardControl.Picture; }
            set { wizardControl.Picture = value; }
        }

        public Status ShowBackButton { set { wizardControl.ShowBackButton = value; } }
        public Status ShowNextButton { set { wizardControl.ShowNextButton = value; } }
        public Status ShowFinishButton { set { wizardControl.ShowFinishButton = value; } }
        public Status EnableBackButton { set { wizardControl.EnableBackButton = value; } }
        public Status EnableNextButton { set { wizardControl.EnableNextButton = value; } }
        #endregion

        #region Help
        /// <summary>
        /// Sets the help that F1 shows.
        /// </summary>
        public void SetWizardControlHelp(string helpFile, HelpNavigator navigator, string keyword)
        {
            this.helpFile = helpFile;
            helpNavigator = navigator;
            helpKeyword = keyword;
        }

        /// <summary>
        /// Clears the help that F1 shows.
        /// </summary>
        public void UnsetWizardControlHelp()
        {
            helpFile = null;
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (helpFile != null)
            {
                Help.ShowHelp(this, helpFile, helpNavigator, helpKeyword);
                hevent.Handled = true;
            }
            base.OnHelpRequested(hevent);
        }
        #endregion

        /// <summary>
        /// Disposes the wizard sequence when the window closes.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            ((IDisposable)wizard).Dispose();
        }
    }
}
