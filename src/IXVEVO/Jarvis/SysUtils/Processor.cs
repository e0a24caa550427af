/*
 * Processor architectures the system info reports; Unknown is the default value.
 */
namespace IXVEVO.Jarvis.SysUtils
{
    public enum Processor
    {
        Unknown,
        X86,
        X64
    }
}
