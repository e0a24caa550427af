using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// A group of app items in the app items XML.
    /// </summary>
    [XmlType("Group")]
    public class Group
    {
        [XmlAttribute]
        public string ResourceId { get; set; }

        [XmlAttribute]
        public string TooltipId { get; set; }

        [XmlAttribute]
        public string Glyph { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool ShowSeparatorLine { get; set; }

        /// <summary>
        /// The side menu the group belongs to, such as PrinterInformation; a group without one is on
        /// the home page.
        /// </summary>
        [XmlAttribute]
        public string MasterDetailGroup { get; set; }

        [XmlArray("GroupedItems"), XmlArrayItem("AppItem")]
        public List<AppItem> GroupedItems { get; set; }
    }
}
