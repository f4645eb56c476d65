// Stand-in for the PCM host tool's plug-in interfaces: only the members that the plug-in calls.
namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Crownwood.DotNetMagic.Controls;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// A configuration wizard sequence that the host loads for an object.
    /// </summary>
    public interface IPCMConfigurationWizard
    {
        void SetWizardControl(IPCMConfigurationWizardControl wizardControl);
        void SetTargetObject(IPCMNavigatorStructureObject nso);
        WizardPage[] GetWizardPages();
    }

    /// <summary>
    /// The host's wizard window, as a wizard sequence sees it.
    /// </summary>
    public interface IPCMConfigurationWizardControl
    {
        event CancelEventHandler NextClick;
        event CancelEventHandler BackClick;
        event EventHandler FinishClick;
        string Title { get; set; }
        Image Picture { get; set; }
        Status ShowBackButton { set; }
        Status ShowNextButton { set; }
        Status ShowFinishButton { set; }
        Status EnableBackButton { set; }
        Status EnableNextButton { set; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces
{
    using System;
    using System.Globalization;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;

    /// <summary>
    /// The host's kernel: data folder, navigator and tools.
    /// </summary>
    public interface IPCMKernel
    {
        string PCMDataLocation { get; }
        PCMNavigator Navigator { get; }
        bool DebugModeEnabled { get; }
        object GetToolDescriptorInstance(string name);
    }

    /// <summary>
    /// One structure of the navigator, such as the application structure.
    /// </summary>
    public interface IPCMNavigatorStructure
    {
        DataStructureType StructureType { get; }
        IPCMNavigatorStructureObject GetObject(DataStructureObject dso);
        IPCMNavigatorStructureObject GetObject(Guid guid);
    }

    /// <summary>
    /// An object as it stands in one structure of the navigator.
    /// </summary>
    public interface IPCMNavigatorStructureObject
    {
        IPCMKernel Kernel { get; }
        DataStructureObject Dso { get; }
        string Caption { get; }
        Guid GuidValue { get; }
        DataStructureType StructureType { get; }
        PCMObjectType PCMObjectType { get; }
        IPCMNavigatorStructureObject GetParent();
    }

    /// <summary>
    /// The host's user management tool.
    /// </summary>
    public interface IPCMUserManagement
    {
        CultureInfo GetCurrentCulture();
    }

    /// <summary>
    /// The host's SCL import tool for applications.
    /// </summary>
    public interface ISCLImport
    {
        void Import(string fileName, string iedName, IPCMNavigatorStructureObject nso);
    }

    /// <summary>
    /// The host's SCL handler tool for systems.
    /// </summary>
    public interface IPCMSCLHandler
    {
        void ImportSCL(IPCMNavigatorStructureObject nso, string fileName);
    }
}
