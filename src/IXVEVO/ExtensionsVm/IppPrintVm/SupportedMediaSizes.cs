using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The paper sizes the print page knows, by their IPP (PWG) names, whose last part gives the
    /// size ("na_letter_8.5x11in", "iso_a4_210x297mm"); sizes are in hundredths of a millimetre.
    /// </summary>
    public class SupportedMediaSizes
    {
        private static readonly Regex PwgSize = new Regex(@"_(\d+(?:\.\d+)?)x(\d+(?:\.\d+)?)(in|mm)\s*$");
        private const string Letter = "na_letter_8.5x11in";

        private readonly IResourceInstance _resourceInstance;

        public SupportedMediaSizes(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
            SupportedMediaSizeList = new List<IIppMediaSize>
            {
                Size(Letter, "PageSizeLetter"),
                Size("na_legal_8.5x14in", "PageSizeLegal"),
                Size("iso_a4_210x297mm", "PageSizeA4"),
                Size("na_index-4x6_4x6in", "PageSize4by6"),
                Size("na_5x7_5x7in", "PageSize5by7")
            };
        }

        public List<IIppMediaSize> SupportedMediaSizeList { get; }

        public List<string> ToStringList()
        {
            return SupportedMediaSizeList.Select(s => s.IppIdentifier).ToList();
        }

        /// <summary>
        /// Fills the collection with the known sizes the printer supports (all of them when it
        /// names none).
        /// </summary>
        public void CreateCollection(ObservableCollection<IIppMediaSize> collection, List<string> supported)
        {
            collection.Clear();
            foreach (var size in SupportedMediaSizeList.Where(s => supported == null || supported.Contains(s.IppIdentifier)))
            {
                collection.Add(size);
            }
        }

        public string GetUserFriendlyName(string mediaSizeId)
        {
            return SupportedMediaSizeList.FirstOrDefault(s => s.IppIdentifier == mediaSizeId)?.LocalizedName ?? mediaSizeId;
        }

        /// <summary>
        /// The size the name gives; Letter for a name that gives none.
        /// </summary>
        public RectSizeF GetMediaSize(string mediaSizeId)
        {
            var match = PwgSize.Match(mediaSizeId ?? string.Empty);
            if (!match.Success)
            {
                return GetMediaSize(Letter);
            }
            var unit = match.Groups[3].Value == "in" ? 2540f : 100f;
            return new RectSizeF(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) * unit, float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) * unit);
        }

        private IIppMediaSize Size(string ippIdentifier, string resourceKey)
        {
            var size = new IppMediaSize { IppIdentifier = ippIdentifier, LocalizedName = _resourceInstance.GetString(resourceKey) };
            size.MediaSize = GetMediaSize(ippIdentifier);
            return size;
        }
    }
}
