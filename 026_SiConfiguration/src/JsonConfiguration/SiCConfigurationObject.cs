using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SiConfiguration
{
    /// <summary>
    /// A node of a JSON configuration tree, named by its key.
    /// </summary>
    [DataContract]
    public class SiCConfigurationObject
    {
        [DataMember]
        public string Key { get; set; }
    }

    /// <summary>
    /// A node holding child nodes, e.g. a section.
    /// </summary>
    [DataContract]
    public class SiCConfigurationArray : SiCConfigurationObject
    {
        [DataMember]
        public List<SiCConfigurationObject> SubNodes { get; set; } = new List<SiCConfigurationObject>();
    }

    /// <summary>
    /// A leaf node holding one setting as text.
    /// </summary>
    [DataContract]
    public class SiCConfigurationValue : SiCConfigurationObject
    {
        [DataMember]
        public string Value { get; set; }
    }
}
