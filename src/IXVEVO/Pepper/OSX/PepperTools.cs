/*
 * Classifies a document image on the device and records its orientation angle and document type.
 * AutoEnhancement reads the file into memory, builds an NSImage and runs a
 * PPOnDeviceDocumentClassificationTask on an NSOperationQueue. A TaskCompletionSource turns the
 * task's completion callback into an awaitable result. The callback maps the first reported
 * orientation to an angle and stores that angle and the first class type in static properties.
 * Those properties are shared process-wide and are overwritten by each run. A tracking event is
 * sent when a tracker singleton exists, and exceptions are logged and returned as false.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using PepperSDK;
using Foundation;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using AppKit;
using CoreGraphics;
using System.IO;

namespace IXVEVO.Pepper.OSX
{
    public class PepperTools
    {
        public enum DocumentOrientationEnum
        {
            STANDARD,
            COUNTER_CLOCKWISE_90,
            REVERSE_STANDARD,
            CLOCKWISE_90,
        }
        /// <summary>
        /// Both static fields hold the outcome of the most recent classification for every caller.
        /// </summary>
        private static string _documentType;
        private static int _docOrientationAngle;

        public static string DocumentType
        {
            get
            {
                return _documentType;
            }
            set
            {
                _documentType = value;
            }
        }
        public static int DocOrientationAngle
        {
            get
            {
                return _docOrientationAngle;
            }
            set
            {
                _docOrientationAngle = value;
            }
        }

        public static async Task<bool> AutoEnhancement(IHPFile imageFile, ILogHelper _logger)
        {
            // The completion lambda captures this local and writes to it.
            int angle = 0;
            try
            {
                NSImage image;
                // The file content is copied into memory so the image is built from a stream that
                // outlives the file handle.
                using (var fileStream = await imageFile?.OpenAsync(JStorageFileAccess.Read))
                using (var memStream = new MemoryStream())
                {
                    fileStream?.CopyTo(memStream);
                    await fileStream?.FlushAsync();
                    memStream?.Seek(0, SeekOrigin.Begin);
                    // FromStream reads from the current position, which is why memStream is
                    // rewound to 0 first.
                    image = NSImage.FromStream(memStream);
                };
                PPOnDeviceDocumentClassificationTask onDeviceDocumentClassificationTask = new PPOnDeviceDocumentClassificationTask(image);
                NSOperationQueue queue = new NSOperationQueue();
                // The callback completes this source with SetResult on success or TrySetException
                // on failure, so the await below returns true or rethrows into the outer catch.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                onDeviceDocumentClassificationTask.TaskCompletion += (result, Error) =>
                {
                    try
                    {
                    // Only the first orientation entry counts: Standard maps to 0, Clockwise90 to
                    // 270, ReverseStandard to 180, CounterClockwise90 to 90, and any other value
                    // to 0.
                    if (result.Orientations[0].Type == PPDocumentOrientationEnum.Standard)
                    {
                        angle = 0;
                    }
                    else if (result.Orientations[0].Type == PPDocumentOrientationEnum.Clockwise90)
                    {
                        angle = 270;
                    }
                    else if (result.Orientations[0].Type == PPDocumentOrientationEnum.ReverseStandard)
                    {
                        angle = 180;
                    }
                    else if (result.Orientations[0].Type == PPDocumentOrientationEnum.CounterClockwise90)
                    {
                        angle = 90;
                    }
                    else
                    {
                        angle = 0;
                    }

                    Console.WriteLine($"Orientation type and Angle {result.Orientations[0].Type}" + " " + $"{angle}");

                    // Only the first class entry is used, and its enum name is stored as text.
                    PepperTools.DocumentType = result.Classes[0].Type.ToString();
                    Console.WriteLine($"Document type is {PepperTools.DocumentType}");
                    PepperTools.DocOrientationAngle = angle;
                    _logger?.LogInfo(LogLevel.DEBUG, $"DocOrientationAngle {PepperTools.DocOrientationAngle} and DocumentType {PepperTools.DocumentType}");
                    tcs.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                    
                };
                // The values are read from the static properties when this dictionary is built;
                // autorotate_used is lowercase "true" or "false", so angle 90 gives "true".
                Dictionary<string, string> dimensions = new Dictionary<string, string>{
                {"document_type", DocumentType},
                {"autorotate_used", (DocOrientationAngle != 0).ToString().ToLower() },
                };
                if(AppTracking.Abstractions.TrackerSingleton.Instance != null)
                    await AppTracking.Abstractions.TrackerSingleton.Instance.PdsmqApi.ReportGeneratedAsync("cscr", "gotham", "pepperresult_summary", "1.0", dimensions, null);

                // Queuing the operation starts classification, and the callback fires once it
                // finishes.
                queue.AddOperation(onDeviceDocumentClassificationTask);
                Console.WriteLine("DocumentClassification Task Added to Queue");
                await Task.Delay(70);
                return await tcs.Task;
                }
            catch(Exception ex)
            {
                // Failures while loading the file, reporting, or inside the callback all end here
                // as false.
                _logger?.LogException($"{nameof(AutoEnhancement)}: onDeviceDocumentClassificationTask failed", ex);
                return false;
            }

        }

    }
}
