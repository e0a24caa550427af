using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The paper sources the print page knows, by their IPP names.
    /// </summary>
    public class SupportedMediaSources
    {
        public SupportedMediaSources(IResourceInstance resourceInstance)
        {
            SupportedMediaSourceList = new[] { "auto", "main", "photo" }
                .Select(id => (IIppMediaSource)new IppMediaSource { IppIdentifier = id, LocalizedName = resourceInstance.GetString("IppMediaSource_" + id) })
                .ToList();
        }

        public List<IIppMediaSource> SupportedMediaSourceList { get; }

        public List<string> ToStringList()
        {
            return SupportedMediaSourceList.Select(s => s.IppIdentifier).ToList();
        }

        /// <summary>
        /// Fills the collection with the known sources the printer supports (all of them when it
        /// names none); of those, "auto" and the sources that have paper loaded when the printer
        /// says what is loaded.
        /// </summary>
        public void CreateCollection(ObservableCollection<IIppMediaSource> collection, List<string> supported, List<IMediaCollection> ready)
        {
            collection.Clear();
            foreach (var source in SupportedMediaSourceList.Where(s => supported == null || supported.Contains(s.IppIdentifier)))
            {
                if (ready == null || ready.Count == 0 || source.IppIdentifier == "auto" || ready.Any(m => m.MediaSource == source.IppIdentifier))
                {
                    collection.Add(source);
                }
            }
        }
    }
}
