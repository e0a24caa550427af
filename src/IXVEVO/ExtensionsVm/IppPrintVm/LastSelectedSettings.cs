/*
 * Keeps the last chosen print job type, print settings and printer capabilities between sessions
 * in an IAppSettings store, under fixed string keys in one storage file. Callers set the public
 * properties and then call SaveLastSettings with a key. LoadLastSettings reads one key back and
 * fills the matching property. Settings and capabilities are stored as XmlSerializer text, and the
 * job type as its enum name. The photo and PDF keys both map to the single LastPrintSettings
 * property, so the key used decides which set it holds.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
	public class LastSelectedSettings : ILastSelectedSettings
    {
		private readonly ILogHelper _logger;
        private readonly IAppSettings _appSettings;
        private readonly string _versionString;
        /// <summary>
        /// Storage file name passed to every SaveAppSetting and GetAppSetting call, so all four
        /// keys live in the same file.
        /// </summary>
        private string HP_PRINT_SAVED_SETTING_STORAGE_FILE = "HPPrintSavedSettings.xml";

        /// <summary>
        /// Throws ArgumentNullException when appSettings or logger is null; versionString is not
        /// checked and is passed as given on each save.
        /// </summary>
        public LastSelectedSettings(IAppSettings appSettings, string versionString, ILogHelper logger)
		{
			_appSettings = appSettings;
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }

            _versionString = versionString;

			_logger = logger;
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
        }

        /// <summary>
        /// Typed as the interface but cast to the concrete PrintSettings when saving, so a
        /// different IPrintSettings implementation makes the cast throw InvalidCastException.
        /// </summary>
        public IPrintSettings LastPrintSettings { get; set; }
        public PrinterCapabilites LastPrinterCapabilites { get; set; }

        public PrintingJobType LastPrintJobType { get; set; }

        /// <summary>
        /// Swallows every exception after logging it and returns null, so a failed serialization
        /// still reaches SaveAppSetting with a null value.
        /// </summary>
        private string SerializePrinterCapabilities(PrinterCapabilites pc)
        {
            try
            {
                using (var sr = new StringWriter())
                {
                    var serializer = new XmlSerializer(typeof(PrinterCapabilites));
                    serializer.Serialize(sr, pc);
                    return sr.ToString();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException("exception caught", ex);
            }
            return null;
        }

        /// <summary>
        /// Logs the whole XML on entry. A null or malformed input, such as a missing stored
        /// setting, ends in a caught exception and a null result.
        /// </summary>
        private PrinterCapabilites DeserializePrinterCapabilities(string xml)
        {
            try
            {
        		_logger.LogEnter("PrintSettings LastSelectedSettings DeserializePrinterCapabilities " + xml);
                using (StringReader sr = new StringReader(xml))
                {
                    var serializer = new XmlSerializer(typeof(PrinterCapabilites));
                    var pc = (PrinterCapabilites)serializer.Deserialize(sr);
        			_logger.LogExit("PrintSettings LastSelectedSettings DeserializePrinterCapabilities ");
                    return pc;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException("DeserializePrinterCapabilities exception ", ex);
            }
            return null;
        }

        /// <summary>
        /// Unlike the other helpers, this one logs an InvalidOperationException and rethrows it, so
        /// SaveLastSettings ends as a faulted Task; other exception types pass through without
        /// being logged here.
        /// </summary>
        private string SerializePrinterSettings(PrintSettings ps)
        {
			try
            {
                using (var sr = new StringWriter())
                {
                    var serializer = new XmlSerializer(typeof(PrintSettings));
                    serializer.Serialize(sr, ps);
                    return sr.ToString();
                }
            }
            catch(InvalidOperationException ex)
			{
				_logger.LogException("SerializePrinterSettings exception ", ex);
				throw;
			}
        }

        private PrintSettings DeserializePrintSettings(string xml)
        {
            try
            {
        		_logger.LogEnter("PrintSettings LastSelectedSettings DeserializePrintSettings " + xml);
                using (StringReader sr = new StringReader(xml))
                {
                    var serializer = new XmlSerializer(typeof(PrintSettings));
                    var ps = (PrintSettings)serializer.Deserialize (sr);
        			_logger.LogExit("PrintSettings LastSelectedSettings DeserializePrintSettings ");
                    return ps;
                }
            }
			catch (Exception ex)
            {
                _logger.LogException("DeserializePrintSettings exception ", ex);
            }
            return null;
        }

        /// <summary>
        /// Writes the property that matches the key. An unknown key saves nothing and leaves
        /// setSuccess false, so it is logged as a failed save.
        /// </summary>
        public async Task SaveLastSettings(string key)
        {
			_logger.LogEnter("SaveLastSettings key:" + key);
            if (_appSettings != null)
            {
                var setSuccess = false;
                switch (key)
                {
                case "PrintingJobType":
                    setSuccess = await _appSettings.SaveAppSetting(HP_PRINT_SAVED_SETTING_STORAGE_FILE, _versionString, key, LastPrintJobType.ToString());
        			_logger.LogInfo(LogLevel.Info, "SaveLastSettings key: LastPrintJobType value:" + LastPrintJobType.ToString());
                    break;
                // The photo and PDF cases serialize the same LastPrintSettings object and differ
                // only in the key they store it under.
                case "PrintSettingsPhoto":
                    var ppxml = SerializePrinterSettings((PrintSettings)this.LastPrintSettings);
                    setSuccess = await _appSettings.SaveAppSetting(HP_PRINT_SAVED_SETTING_STORAGE_FILE, _versionString, key, ppxml);
        			_logger.LogInfo(LogLevel.Info, "SaveLastSettings key: PrintSettingsPhotoKey value:" + ppxml);
                    break;
                case "PrintSettingsPdf":
                    var ptxml = SerializePrinterSettings((PrintSettings)this.LastPrintSettings);
                    setSuccess = await _appSettings.SaveAppSetting(HP_PRINT_SAVED_SETTING_STORAGE_FILE, _versionString, key, ptxml);
        			_logger.LogInfo(LogLevel.Info, "SaveLastSettings key: PrintSettingsPdfKey value:" + ptxml);
                    break;
                // This is the only case that writes no info log line with the saved value.
                case "PrinterCapabilities":
                    var pxml = SerializePrinterCapabilities(this.LastPrinterCapabilites);
                    setSuccess = await _appSettings.SaveAppSetting(HP_PRINT_SAVED_SETTING_STORAGE_FILE, _versionString, key, pxml);
                    break;
                default:
                    break;
                }
                // A false result is only logged, and the Task still completes normally, so callers
                // cannot see that the save failed.
                if (setSuccess == false) { _logger.LogError("SaveLastSettings - Failed to save " + key + " setting."); }
            }
			_logger.LogExit("SaveLastSettings");
        }

        async public Task LoadLastSettings(string key)
        {
			_logger.LogEnter("LoadLastSettings key:" + key);
            if (_appSettings != null)
            {
                // The lookup passes no version string and runs before the null-key check, so a
                // null key still queries the store but changes no property.
                var settings = await _appSettings.GetAppSetting(this.HP_PRINT_SAVED_SETTING_STORAGE_FILE, key);
				if (key != null)
				{
	                switch (key)
	                {
	                    case "PrintingJobType":
							// Only the exact text "Document" gives Document. Any other value, a
							// missing setting or a null settings object falls back to Photo. For
							// example, a stored "Document" loads as Document, while an empty store
							// loads as Photo.
							LastPrintJobType = settings?.SettingValue == PrintingJobType.Document.ToString() ? PrintingJobType.Document : PrintingJobType.Photo;
        					_logger.LogInfo(LogLevel.Info, "LoadLastSettings key:PrintJobTypeKey  value:" + LastPrintJobType.ToString());
	                        break;
	                    case "PrintSettingsPhoto":
	                        // Both the photo and PDF keys load into the same property, so
	                        // whichever key is loaded last replaces the earlier value, or sets it
	                        // to null when that key has no valid stored XML.
	                        LastPrintSettings = this.DeserializePrintSettings(settings?.SettingValue);
							_logger.LogInfo(LogLevel.Info, "LoadLastSettings key:PrintSettingsPhotoKey  value:" + (LastPrintSettings!=null?LastPrintSettings.ToString():"null"));
	                        break;
	                    case "PrintSettingsPdf":
	                        LastPrintSettings = this.DeserializePrintSettings(settings?.SettingValue);
							_logger.LogInfo(LogLevel.Info, "LoadLastSettings key:PrintSettingsPdfKey  value:" + (LastPrintSettings!=null?LastPrintSettings.ToString():"null"));
	                        break;
                        case "PrinterCapabilities":
                            // A missing or unreadable value sets LastPrinterCapabilites to null
                            // rather than keeping its previous value.
                            LastPrinterCapabilites = DeserializePrinterCapabilities(settings?.SettingValue);
                            break;
	                    default:
	                        break;
	                }				
				}
            }
			_logger.LogExit("LoadLastSettings");
        }
    }
}
