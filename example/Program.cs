namespace Example
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using DRAVEVIO.FI.ConfigurationWizardAvanti;
    using DRAVEVIO.PCM;
    using DRAVEVIO.PCM.Communication;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// Does the host's part: builds a small application structure with one IED, loads the configuration
    /// wizard for the IED into the host's wizard window and shows it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments: protocol name (SPA), IED type (REF 610), and "system" to open the IED from the
        /// system configuration structure. Prints the IED's properties at exit.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string protocol = args.Length > 0 ? args[0] : "SPA";
            string iedType = args.Length > 1 ? args[1] : "REF 610";
            IPCMNavigatorStructureObject ied = CreateIed(protocol, iedType, args.Length > 2 && args[2] == "system", "127.0.0.1");
            PCMCommunicationWrapper.SimulatedIedParameters["F"] = iedType;
            PCMCommunicationWrapper.SimulatedIedParameters["000V228"] = "B";
            Application.Run(new ConfigurationWizardWindow(new ConfigurationWizardAvanti(), ied));
            foreach (KeyValuePair<string, object> property in ied.Dso.Properties)
                Console.WriteLine(property.Key + " = " + property.Value);
        }

        /// <summary>
        /// Builds a kernel with its tools, and a project holding a gateway or bus of the protocol (with the
        /// IP address, if any) that holds the IED; returns the IED from the application structure or,
        /// with system, from the system configuration structure.
        /// </summary>
        public static IPCMNavigatorStructureObject CreateIed(string protocol, string iedType, bool system, string ip)
        {
            PCMKernel kernel = new PCMKernel(Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PCMData")).FullName);
            kernel.RegisterTool("UMS", new PCMUserManagement(new CultureInfo("en-US"), true));
            kernel.RegisterTool("SCLImport", new SCLImportTool());
            kernel.RegisterTool("SCLHandler", new SCLImportTool());
            PCMObjectType iedObjectType = new PCMObjectType();
            iedObjectType.Verbs.Add(new PCMVerb("WizardImport configuration", delegate(IPCMNavigatorStructureObject nso)
            {
                nso.Dso.SetPropertyValue("WizardImport", "done");
                nso.Kernel.Navigator.OutputWindow.AddPane().OutputText("WizardImport: configuration of " + nso.Caption + " imported");
            }));
            iedObjectType.Verbs.Add(new PCMVerb("Export configuration", nso => nso.Dso.SetPropertyValue("Export", "done")));
            DataStructureObject gateway = new DataStructureObject(DataStructureObjectType.Object);
            gateway.SetPropertyValue("ProtocolName", protocol);
            if (ip != null)
                gateway.SetPropertyValue("IP", ip);
            DataStructureObject ied = new DataStructureObject(DataStructureObjectType.Object);
            if (iedType != null)
                ied.SetPropertyValue("IEDType", iedType);
            PCMNavigatorStructure application = kernel.Navigator.AddStructure(kernel, DataStructureType.ApplicationStructure);
            PCMNavigatorStructureObject project = application.Add(null, "Project", new DataStructureObject(DataStructureObjectType.Object), null);
            PCMNavigatorStructureObject iedObject = application.Add(application.Add(project, protocol, gateway, null), "IED1", ied, iedObjectType);
            if (!system)
                return iedObject;
            PCMNavigatorStructure systemStructure = kernel.Navigator.AddStructure(kernel, DataStructureType.SystemConfigurationStructure);
            kernel.Navigator.ActiveStructure = DataStructureType.SystemConfigurationStructure;
            PCMNavigatorStructureObject substation = systemStructure.Add(null, "Substation", new DataStructureObject(DataStructureObjectType.Object), null);
            return systemStructure.Add(substation, "IED1", ied, iedObjectType);
        }
    }
}
