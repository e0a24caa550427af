/*
 * The XmlEnum attributes fix the serialized names, so the XML text comes from these attributes
 * rather than from the member names.
 */
using System.Xml.Serialization;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public enum SortType
    {
        [XmlEnum(Name = "Default")]
        Default,
        [XmlEnum(Name = "User")]
        User,
    }
}
