// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what the stack knows of printer models.
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public interface ICharacteristicsService
    {
        /// <summary>
        /// Whether the program supports printers of this model (or series) name.
        /// </summary>
        Task<bool> IsModelSupported(string modelName);
    }
}
