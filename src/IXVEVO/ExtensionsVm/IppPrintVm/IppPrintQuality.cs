/*
 * Pairs a print quality value with its display text, as PrintQualityMapping fills it.
 */
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A print quality.
    /// </summary>
    public class IppPrintQuality : IIppPrintQuality
    {
        public PrintQualitySupported PrintQualityEnum { get; set; }

        public string LocalizedName { get; set; }
    }
}
