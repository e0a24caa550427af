/*
 * Keeps the printer capabilities, job type and print settings used last, with async load and save
 * keyed by a string.
 */
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    public interface ILastSelectedSettings
    {
        PrinterCapabilites LastPrinterCapabilites { get; set; }
        PrintingJobType LastPrintJobType { get; set; }
        IPrintSettings LastPrintSettings { get; set; }

        Task LoadLastSettings(string key);
        Task SaveLastSettings(string key);
    }
}
