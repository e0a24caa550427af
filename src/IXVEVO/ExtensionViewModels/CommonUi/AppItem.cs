using System.ComponentModel;
using System.Xml.Serialization;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// One home tile as the app items XML describes it: its look, and when it is offered.
    /// </summary>
    [XmlType("AppItem")]
    public class AppItem
    {
        [XmlAttribute]
        public string SortId { get; set; }

        [XmlAttribute]
        public bool IsEnabled { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool IsDisableForOem { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool IsLocked { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool ShowSeparatorLine { get; set; }

        [XmlAttribute]
        public string TileColorString { get; set; }

        [XmlAttribute]
        public string TextColorString { get; set; }

        [XmlAttribute]
        public string TileGlyphString { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool TileImageValue { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool GreyTitleIfOfflineDevice { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool IsScanSupportRequired { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool OverrideTileBehavior { get; set; }

        /// <summary>
        /// The key name of the extension whose command the item runs; the application capabilities
        /// fill it in.
        /// </summary>
        [XmlIgnore]
        public string Extension { get; set; }
    }
}
