// Stand-in for the PCM host tool's communication layer and its communication wizard. The IED is a
// device and is not rebuilt: its parameters come from a table that the program fills.
namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    /// <summary>
    /// The state of a parameter job.
    /// </summary>
    public enum ParameterJobStatus
    {
        InProgress,
        Successful,
        Failed
    }

    /// <summary>
    /// How a parameter job is queued.
    /// </summary>
    public enum ParameterJobControl
    {
        First
    }

    /// <summary>
    /// A parameter to read, and its value once read.
    /// </summary>
    public class PCMParameterDescription
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMParameterDescription(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
    }
}

namespace DRAVEVIO.PCM.Communication
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using Crownwood.DotNetMagic.Controls;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.Communication;

    public delegate void PCMParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description);

    public delegate void PCMParameterJobStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, int count, int totalCount);

    /// <summary>
    /// A communication session with an IED, here a simulated one.
    /// </summary>
    public class PCMCommunicationWrapper
    {
        /// <summary>
        /// The simulated IED's parameters, by name.
        /// </summary>
        public static readonly Dictionary<string, object> SimulatedIedParameters = new Dictionary<string, object>();

        private bool sessionOpen;

        public PCMParameterJobReadyEvent PCMParameterJobReadyEventHandler;
        public PCMParameterJobStatusEvent PCMParameterJobStatusEventHandler;
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }

        public void BeginSession(IPCMNavigatorStructureObject nso, string address, string clientName, string password)
        {
            sessionOpen = true;
        }

        public void EndSession()
        {
            sessionOpen = false;
        }

        /// <summary>
        /// Reads the parameters on a worker thread and reports the job as ready: successful when the
        /// session is open and every parameter is there, else failed.
        /// </summary>
        public void StartParameterReadJob(PCMParameterDescription[] descriptions, ParameterJobControl control)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                ParameterJobStatus status = sessionOpen ? ParameterJobStatus.Successful : ParameterJobStatus.Failed;
                foreach (PCMParameterDescription description in descriptions)
                {
                    object value;
                    if (SimulatedIedParameters.TryGetValue(description.Name, out value))
                        description.Value = value;
                    else
                        status = ParameterJobStatus.Failed;
                }
                PCMParameterJobReadyEventHandler(status, descriptions);
            });
        }
    }

    /// <summary>
    /// The host's communication wizard: one page for the IED's communication settings, none for an
    /// IEC 61850 IED, which only points to a CID file.
    /// </summary>
    public class CommunicationConfigWizard : IPCMConfigurationWizard
    {
        private IPCMNavigatorStructureObject nso;
        private IPCMConfigurationWizardControl wizardControl;

        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl)
        {
            this.wizardControl = wizardControl;
        }

        public void SetTargetObject(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
        }

        public WizardPage[] GetWizardPages()
        {
            for (DataStructureObject dso = nso.Dso; dso != null; dso = dso.GetParent(DataStructureType.ApplicationStructure))
            {
                if (dso.HasProperty("ProtocolName"))
                {
                    if (((string)dso.GetPropertyValue("ProtocolName")).StartsWith("IEC61850"))
                        return new WizardPage[0];
                    break;
                }
            }
            WizardPage page = new WizardPage();
            page.Name = "CommunicationPage";
            Label label = new Label();
            label.Text = "Communication settings of the IED.";
            label.SetBounds(16, 16, 390, 40);
            page.Controls.Add(label);
            return new WizardPage[] { page };
        }
    }
}
