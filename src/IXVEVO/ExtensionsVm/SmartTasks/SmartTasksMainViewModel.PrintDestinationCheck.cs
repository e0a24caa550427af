using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.SmartTasks;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public partial class SmartTasksMainViewModel : BindableBase
    {
        /// <summary>
        /// Returns true when the shortcut's print destination cannot be used (no printer, a remote,
        /// offline or not installed one, or one without the copies, colour or duplex asked for),
        /// after setting the error title, message and buttons the modal shows; returns false with
        /// nothing set when print is not selected.
        /// </summary>
        private async Task<bool> CheckPrintDestinationErrors(DeviceDataContract device, ShortcutViewModel sc)
        {
            Logger?.LogEnter("Enter CheckPrintDestinationErrors");
            var retVal = false;
            if (sc?.Destinations?.Print?.IsSelected == true)
            {
                // Don't show a skip button on error modal if the shortcut has a print destination but not an email or file destination
                var showPvemSkipButton = false;
                // The skip button is offered only when an email or save destination could still
                // run without printing.
                if (sc?.Destinations?.Email?.IsSelected == true || sc?.Destinations?.SaveTo?.IsSelected == true)
                {
                    showPvemSkipButton = true;
                }

                if (device == null)
                {
                    PvemErrorTitle = _resourceInstance.GetString("GenericPrinterErrorTitle/Text");
                    PvemErrorText = showPvemSkipButton
                        ? _resourceInstance.GetString("Error_NoPrinter_BodyWithSkip/Text")
                        : _resourceInstance.GetString("Error_NoPrinter_BodyWithoutSkip/Text");
                    ShowPvemSkipButton = showPvemSkipButton;
                    retVal = true;
                }
                else if (device.IsRemotePrinter)
                {
                    PvemErrorTitle = _resourceInstance.GetString("GenericPrinterErrorTitle/Text");
                    PvemErrorText = showPvemSkipButton
                        ? _resourceInstance.GetString("Error_RemotePrinter_BodyWithSkip/Text")
                        : _resourceInstance.GetString("Error_RemotePrinter_BodyWithoutSkip/Text");
                    ShowPvemSkipButton = showPvemSkipButton;
                    retVal = true;
                }
                else if (!device.IsOnline)
                {
                    // A single status refresh is attempted off the UI thread, and IsOnline is read
                    // again from the same device object, so an offline printer is reported only
                    // after that refresh.
                    await Task.Run(() => PrintingDeviceDiscoveryHelpers.RefreshPrinterStatus(device.DeviceId));
                    if (!device.IsOnline)
                    {
                        PvemErrorTitle = _resourceInstance.GetString("PrinterOfflineErrorTitle/Text");
                        PvemErrorText = showPvemSkipButton
                            ? _resourceInstance.GetString("Error_OfflinePrinter_BodyWithSkip/Text")
                            : _resourceInstance.GetString("Error_OfflinePrinter_BodyWithoutSkip/Text");
                        ShowPvemSkipButton = showPvemSkipButton;
                        retVal = true;
                    }
                }

                // Runs only when no earlier check failed, so the not-installed error never
                // overwrites the missing, remote or offline message.
                if (!retVal && device != null && device.IsOnline && !device.IsAssociated && !IsPrivatePickup())
                {
                    PvemErrorTitle = _resourceInstance.GetString("GenericPrinterErrorTitle/Text");
                    PvemErrorText = showPvemSkipButton
                        ? _resourceInstance.GetString("Error_NotInstalledPrinter_BodyWithSkip/Text")
                        : _resourceInstance.GetString("Error_NotInstalledPrinter_BodyWithoutSkip/Text");
                    // Only the not-installed error turns on the home button; this method never
                    // turns it off, so a value left from an earlier check stays in place.
                    ShowPvemHomeButton = true;
                    ShowPvemSkipButton = showPvemSkipButton;
                    retVal = true;
                }

                // Then the printer must support the copies, colour and duplex the task asks for.
                // Exceptions here are logged and the check passes, so a failed check never blocks
                // the job.
                try
                {
                    if (!retVal && device.PrintCapabilities != null)
                    {
                        // Copies count as an error only when the value parses to more than 1 on a
                        // device without copy support; an empty or non-numeric value passes.
                        if ((!device.PrintCapabilities.Copies.SupportsCopies) &&
                            int.TryParse(sc.Destinations.Print.Copies, out int printcopies) &&
                            printcopies > 1)
                        {
                            retVal = true;
                        }

                        if ((sc.Destinations.Print.Color == PrintConfigColor.Color) &&
                            (device.PrintCapabilities.SupportsColor == false))
                        {
                            retVal = true;
                        }

                        if ((sc.Destinations.Print.Duplex != PrintConfigPrintDuplex.None) &&
                            !device.PrintCapabilities.Duplex.SupportsDuplex)
                        {
                            retVal = true;
                        }

                        if (retVal)
                        {
                            PvemErrorTitle = _resourceInstance.GetString("GenericPrinterErrorTitle/Text");
                            PvemErrorText = _resourceInstance.GetString("Error_UnsupportedPrintSettings/Text");
                            ShowPvemSkipButton = showPvemSkipButton;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger?.LogException("SmartTasks CheckPrintDestinationErrors", ex);
                }
            }

            Logger?.LogExit($"Exit CheckPrintDestinationErrors: ret {retVal}");
            return retVal;
        }
    }
}
