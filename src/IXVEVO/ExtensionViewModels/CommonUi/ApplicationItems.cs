using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// The app items XML: the home tiles, in their groups.
    /// </summary>
    [XmlRoot("ApplicationItems")]
    public class ApplicationItems
    {
        [XmlArray("Groups"), XmlArrayItem("Group")]
        public List<Group> Groups { get; set; }
    }
}
