using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Lets the user choose files to open or a file to save.
    /// </summary>
    public interface IHPPicker
    {
        Task<List<IHPFile>> PickOpen(bool multiple, List<string> fileTypes, FilePickerLocation location);

        Task<IHPFile> PickSave(string suggestedName, List<string> fileTypes, FilePickerLocation location);
    }
}
