/*
 * Turns a print navigation into a print page. PrintPage gets the file from FileToPrint, switches
 * non-PDF documents to photo jobs, chooses the printer and builds a PrintIppViewModel for a
 * PrintViewController. FileToPrint takes the file from the navigation parameter when it holds one
 * and otherwise shows an open panel; a cancelled panel yields no page. The remote-print activity
 * list and the printer's web page are registered here too, with menu items that navigate to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.IppPrintVm;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionsVm.RemotePrintAC;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using Print;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// Printing: the print page for documents (PageId.FilePicker, FilePickerIppPreview for remote
        /// printers) and photos (PageId.PrintChooseSource), of the file the caller names (a path, the
        /// setup's first print, a Smart Task's files with its CustomPrintArgs) or else the one the user
        /// picks in the open panel; the remote-print activity list and the printer's web page, from
        /// the menu.
        /// </summary>
        private void AddPrintPages()
        {
            // Both document entries share one handler; the job type is only a starting point,
            // since PrintPage may turn it into a photo job.
            _pages[PageId.FilePicker] = param => PrintPage(param, PrintingJobType.Document);
            _pages[PageId.FilePickerIppPreview] = param => PrintPage(param, PrintingJobType.Document);
            _pages[PageId.PrintChooseSource] = param => PrintPage(param, PrintingJobType.Photo);
            _pages[PageId.RemotePrintActivityCenter] = async param =>
            {
                var vm = Hand(new RemotePrintACViewModel(AppDelegate.DeviceManager, AppDelegate.FileSystem, AppDelegate.SystemUtilities.SystemInfo, _logger));
                // The view model is initialised before the controller is made, with the navigation
                // parameter passed through unchanged.
                await vm.Init(null, null, null, ResourceModule.GetRegisteredInstance(ResourceModuleId.ActivityCenter), _titleBar, param);
                return new RemotePrintActivityViewController(vm);
            };
            _pages[PageId.PrinterHomePageEws] = param =>
            {
                // With no selected device or model, the page resolves to null instead of a
                // controller.
                var device = BaseViewController.SelectedDevice?.Device?.DeviceModel;
                return Task.FromResult<NSViewController>(device == null ? null : new PrinterHomePageEwsViewController(device, new HttpProvider(_logger)));
            };
            AddMenuItem("Print activity", () => _titleBar.NavigateTo(PageId.RemotePrintActivityCenter));
            AddMenuItem("Printer's web page", () => _titleBar.NavigateTo(PageId.PrinterHomePageEws));
        }

        private async Task<NSViewController> PrintPage(object param, PrintingJobType jobType)
        {
            var file = await FileToPrint(param, jobType);
            if (file == null)
            {
                return null;
            }
            // A picture prints as a photo: its preview, and the job in the picture's format.
            if (jobType == PrintingJobType.Document && !string.Equals(Path.GetExtension(file.Name), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                jobType = PrintingJobType.Photo;
            }
            // The setup's first print prints on the printer just set up.
            var picked = (param as OobeExtCommandEventArgs)?.DevicePicked;
            // When the setup arguments name a picked printer, a new device view model is built for
            // it; otherwise the selected device is used, which may be null, and the view model
            // then gets a null status as well.
            var device = picked == null ? BaseViewController.SelectedDevice?.Device : PickerDeviceVm.GetNewDevice(picked, AppDelegate.DeviceManager, null, AppDelegate.ConnectionHelper, logHelper: _logger);
            // CustomPrintArguments is set only when the parameter is a Smart Task's pair; for any
            // other parameter the nullable cast gives null, and so does Key.
            var vm = new PrintIppViewModel(AppDelegate.DeviceManager, device, ResourceModule.GetRegisteredInstance(ResourceModuleId.IppPrint),
                AppDelegate.ConnectionHelper, AppDelegate.AppSettings, SystemInfoStatic.GetAppVersion(), AppDelegate.FileSystem, device?.DeviceModel?.Status,
                _titleBar, AppDelegate.DeveloperSettings, new HttpProvider(_logger), AppDelegate.SystemUtilities, _logger, jobType)
            {
                CustomPrintArguments = (param as KeyValuePair<CustomPrintArgs, List<IHPFile>>?)?.Key
            };
            return new PrintViewController(vm, file, _titleBar.GoBack);
        }

        private async Task<IHPFile> FileToPrint(object param, PrintingJobType jobType)
        {
            // Cases are tried in order, and a case whose condition fails falls through to the open
            // panel: a path to a missing file, setup arguments with no files, or an empty Smart
            // Task list all end with the user picking.
            switch (param)
            {
                case string path when File.Exists(path):
                    return await HPFile.FromPathAsync(path, _logger);
                case OobeExtCommandEventArgs setup when setup.PrintArgs?.PrintFileList?.Count > 0:
                    // Only the first file of a list is printed; the rest are ignored.
                    return setup.PrintArgs.PrintFileList[0];
                case KeyValuePair<CustomPrintArgs, List<IHPFile>> custom when custom.Value?.Count > 0:
                    return custom.Value[0];
            }
            // Photo jobs allow bmp but not pdf; document jobs allow pdf and the same pictures
            // except bmp.
            var extensions = jobType == PrintingJobType.Photo ? new List<string> { "jpg", "jpeg", "png", "bmp" } : new List<string> { "pdf", "jpg", "jpeg", "png" };
            var files = await AppDelegate.FileSystem.CreateFilePicker("Print").PickOpen(false, extensions, FilePickerLocation.Default);
            // A null or empty result, as when the panel is cancelled, gives null, and PrintPage
            // then returns no page.
            return files?.FirstOrDefault();
        }
    }
}
