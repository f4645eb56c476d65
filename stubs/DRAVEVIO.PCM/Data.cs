// Stand-in for the PCM host tool's object model, exceptions and logging: only the members
// that the plug-in, the example and the tests call.
namespace DRAVEVIO.PCM.Data.EnumTypes
{
    /// <summary>
    /// The structures of the navigator.
    /// </summary>
    public enum DataStructureType
    {
        ApplicationStructure,
        SystemConfigurationStructure
    }

    /// <summary>
    /// The kinds of data objects.
    /// </summary>
    public enum DataStructureObjectType
    {
        Object,
        ProtocolObject
    }
}

namespace DRAVEVIO.PCM.Data
{
    using System;
    using System.Collections.Generic;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// An object's data: named properties and its parent in each structure that it is in.
    /// </summary>
    public class DataStructureObject
    {
        private Dictionary<DataStructureType, DataStructureObject> parents = new Dictionary<DataStructureType, DataStructureObject>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataStructureObject(DataStructureObjectType objectType)
        {
            DataStructureObjectType = objectType;
            Properties = new Dictionary<string, object>();
        }

        #region Public members
        public DataStructureObjectType DataStructureObjectType { get; private set; }
        public Dictionary<string, object> Properties { get; private set; }

        /// <summary>
        /// The structures that the object is in.
        /// </summary>
        public ICollection<DataStructureType> DataStructureTypeCollection
        {
            get { return parents.Keys; }
        }

        public bool HasProperty(string name)
        {
            return Properties.ContainsKey(name);
        }

        public object GetPropertyValue(string name)
        {
            return Properties[name];
        }

        public void SetPropertyValue(string name, object value)
        {
            Properties[name] = value;
        }

        /// <summary>
        /// Returns the parent in the given structure, or null.
        /// </summary>
        public DataStructureObject GetParent(DataStructureType structureType)
        {
            DataStructureObject parent;
            parents.TryGetValue(structureType, out parent);
            return parent;
        }
        #endregion

        internal void SetParent(DataStructureType structureType, DataStructureObject parent)
        {
            parents[structureType] = parent;
        }
    }

    /// <summary>
    /// A command that the host offers on objects of a type.
    /// </summary>
    public class PCMVerb
    {
        private Action<IPCMNavigatorStructureObject> handler;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMVerb(string text, Action<IPCMNavigatorStructureObject> handler)
        {
            Text = text;
            this.handler = handler;
        }

        public string Text { get; private set; }

        /// <summary>
        /// Runs the verb on an object.
        /// </summary>
        public void PerformClick(IPCMNavigatorStructureObject nso)
        {
            handler(nso);
        }
    }

    /// <summary>
    /// A list of verbs.
    /// </summary>
    public class PCMVerbCollection : List<PCMVerb>
    {
    }

    /// <summary>
    /// The host's type of an object, holding its verbs.
    /// </summary>
    public class PCMObjectType
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PCMObjectType()
        {
            Verbs = new PCMVerbCollection();
        }

        public PCMVerbCollection Verbs { get; private set; }

        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            return Verbs;
        }
    }
}

namespace DRAVEVIO.PCM.Utility.Logging
{
    using System;

    /// <summary>
    /// Message categories.
    /// </summary>
    public enum Category
    {
        Information,
        Error
    }

    /// <summary>
    /// A message to the host's log, here standard error.
    /// </summary>
    public class PCMToolMessage
    {
        /// <summary>
        /// Constructor: logs the message.
        /// </summary>
        public PCMToolMessage(string message, Category category)
        {
            Console.Error.WriteLine(category + ": " + message);
        }
    }
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
    using System;
    using DRAVEVIO.PCM.Utility.Logging;

    /// <summary>
    /// An error of a tool.
    /// </summary>
    public class PCMToolException : Exception
    {
        public PCMToolException(string message)
            : base(message)
        {
        }

        public PCMToolException(string message, Category category)
            : base(message)
        {
        }

        public PCMToolException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
