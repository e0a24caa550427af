/*
 * Presents three printer settings, each as two parallel lists: the shown strings that the view
 * binds to, and the raw values the printer understands. Initialize stores the device, and every
 * later read and write uses it. CheckDeviceFeaturesSupport reads the printer's current settings,
 * its password state and its choices, then fills both lists for each setting through Fill. The
 * three Set methods map a chosen index back to a raw value and hand it to Write. Write runs the
 * device call inside DeviceAuthentication and raises the error dialog when the printer refuses.
 * WaitingForData is true while either the read or a write is awaited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.PrinterInformation
{
    /// <summary>
    /// The printer's own settings the preferences offer: its country or region, its language and
    /// when it turns itself off. Each source lists the printer's choices as shown, led by a select
    /// entry where the printer has no value yet; a change is written to the printer, with its
    /// administrator sign-in where it has a password, and the selection then shows what the
    /// printer holds.
    /// </summary>
    public class SystemSettingsViewModel : BindableBase
    {
        private readonly IDeviceManager _deviceManager;
        private readonly IResourceInstance _resources;
        private readonly ILogHelper _logger;
        private DeviceDataContract _device;
        /// <summary>
        /// Whether the printer reported an administrator password; it stays false until
        /// CheckDeviceFeaturesSupport reads it, and it is passed to DeviceAuthentication on every
        /// write.
        /// </summary>
        private bool _passwordSet;
        /// <summary>
        /// Raw values in the same order as the matching source's shown entries; the source may hold
        /// one extra entry, the select entry, at its head, and Write relies on that offset.
        /// </summary>
        private readonly List<string> _countryCodes = new List<string>();
        private readonly List<string> _languageCodes = new List<string>();
        private readonly List<int> _autoOffMinutes = new List<int>();
        private string _selectedCountryAndRegion;
        private string _selectedLang;
        private string _selectedAutoInterval;
        private bool _setCountryEnabled = true;
        private bool _setLanguageEnabled = true;
        private bool _autoOffEnabled = true;
        private bool _showSetCountry;
        private bool _showSetLanguage;
        private bool _showAutoOff;
        private bool _showPreference;
        private bool _showSystemSettingsNotSupported;
        private bool _waitingForData;
        private bool _showErrorDialog;

        /// <summary>
        /// A null resource instance stands for the settings texts.
        /// </summary>
        public SystemSettingsViewModel(IDeviceManager deviceManager, IResourceInstance resourceInstance, ILogHelper logger)
        {
            // Every read and write goes through the device manager's operation service, so it
            // cannot be missing.
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
            _resources = resourceInstance ?? ResourceModule.GetRegisteredInstance(ResourceModuleId.SettingsText);
            // The logger may be null; every log call goes through the null-conditional operator.
            _logger = logger;
        }

        public List<string> CountriesSource { get; } = new List<string>();

        public List<string> LanguagesSource { get; } = new List<string>();

        public List<string> AutoIntervalSource { get; } = new List<string>();

        /// <summary>
        /// Read from the resources on each access, so it is never cached.
        /// </summary>
        public string SelectCountryEntry => _resources.GetString("SystemSettings_SelectCountry");

        public string SelectLangEntry => _resources.GetString("SystemSettings_SelectLanguage");

        /// <summary>
        /// What the printer holds, as the sources show it.
        /// </summary>
        public string DefaultCountryAndRegion { get; private set; }

        public string DefaultLang { get; private set; }

        public string DefaultAutoInterval { get; private set; }

        /// <summary>
        /// The selections tell their change each time they are set, so the choices shown follow.
        /// </summary>
        public string SelectedCountryAndRegion
        {
            get { return _selectedCountryAndRegion; }
            set { _selectedCountryAndRegion = value; OnPropertyChanged(); }
        }

        public string SelectedLang
        {
            get { return _selectedLang; }
            set { _selectedLang = value; OnPropertyChanged(); }
        }

        public string SelectedAutoInterval
        {
            get { return _selectedAutoInterval; }
            set { _selectedAutoInterval = value; OnPropertyChanged(); }
        }

        public bool SetCountryEnabled
        {
            get { return _setCountryEnabled; }
            set { SetProperty(ref _setCountryEnabled, value); }
        }

        public bool SetLanguageEnabled
        {
            get { return _setLanguageEnabled; }
            set { SetProperty(ref _setLanguageEnabled, value); }
        }

        public bool AutoOffEnabled
        {
            get { return _autoOffEnabled; }
            set { SetProperty(ref _autoOffEnabled, value); }
        }

        public bool ShowSetCountry
        {
            get { return _showSetCountry; }
            set { SetProperty(ref _showSetCountry, value); }
        }

        public bool ShowSetLanguage
        {
            get { return _showSetLanguage; }
            set { SetProperty(ref _showSetLanguage, value); }
        }

        public bool ShowAutoOff
        {
            get { return _showAutoOff; }
            set { SetProperty(ref _showAutoOff, value); }
        }

        public bool ShowPreference
        {
            get { return _showPreference; }
            set { SetProperty(ref _showPreference, value); }
        }

        public bool ShowSystemSettingsNotSupported
        {
            get { return _showSystemSettingsNotSupported; }
            set { SetProperty(ref _showSystemSettingsNotSupported, value); }
        }

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        public string ErrorTitle { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool ShowErrorDialog
        {
            get { return _showErrorDialog; }
            set { SetProperty(ref _showErrorDialog, value); }
        }

        /// <summary>
        /// Only stores the device; nothing is read until CheckDeviceFeaturesSupport runs.
        /// </summary>
        public void Initialize(DeviceDataContract device)
        {
            _device = device;
        }

        /// <summary>
        /// Reads the printer's settings and their choices; a setting the printer does not offer is
        /// not shown.
        /// </summary>
        public async Task CheckDeviceFeaturesSupport()
        {
            _logger?.LogEnter(_device?.ToString());
            WaitingForData = true;
            SystemSettingsContainer settings = null;
            // With no device, the short-circuit skips the request and answered stays false;
            // otherwise the result says whether the printer answered, and the callback sets
            // settings.
            var answered = _device != null && await _deviceManager.DeviceOperationService.GetSystemSettings(_device, value => settings = value);
            if (answered)
            {
                // The password state comes from the product information; if that callback does not
                // run, the previous value of _passwordSet stays.
                await _deviceManager.DeviceOperationService.GetProductInfo(_device, info => _passwordSet = info.IsPasswordSet == PasswordStatusEnum.Set);
                // Each Fill refills both the raw list and the shown source, and returns either the
                // shown text of the printer's current value or the source's leading entry.
                DefaultCountryAndRegion = Fill(CountriesSource, _countryCodes, settings.SupportedCountriesAndRegions, settings.CountryRegion, CountryName, SelectCountryEntry);
                DefaultLang = Fill(LanguagesSource, _languageCodes, settings.SupportedLanguages, settings.Language, LanguageName, SelectLangEntry);
                // Auto-off passes no select entry, so when the current minutes are not among the
                // choices, the first choice's text is returned; for example, choices 5, 15 and 30
                // with a current value of 60 return the text for 5. With no choices at all it
                // returns null.
                DefaultAutoInterval = Fill(AutoIntervalSource, _autoOffMinutes, settings.SupportedAutoOffMinutes, settings.AutoOffMinutes, AutoOffText, null);
                // The selections start at what the printer holds, so the pickers open on the
                // printer's values.
                SelectedCountryAndRegion = DefaultCountryAndRegion;
                SelectedLang = DefaultLang;
                SelectedAutoInterval = DefaultAutoInterval;
            }
            // A setting is shown only when the printer answered and listed at least one choice for
            // it; an empty or null choice list hides it.
            ShowSetCountry = answered && _countryCodes.Count > 0;
            ShowSetLanguage = answered && _languageCodes.Count > 0;
            ShowAutoOff = answered && _autoOffMinutes.Count > 0;
            ShowPreference = ShowSetCountry || ShowSetLanguage || ShowAutoOff;
            // When no setting is shown, the not-supported message appears instead, including when
            // there is no device or no answer.
            ShowSystemSettingsNotSupported = !ShowPreference;
            WaitingForData = false;
            // The exit log holds the shown texts, not the raw values, and they may be null when
            // nothing was read.
            _logger?.LogExit($"country:{DefaultCountryAndRegion} language:{DefaultLang} auto-off:{DefaultAutoInterval}");
        }

        /// <summary>
        /// Sets the printer's country or region to the source's entry at the index.
        /// </summary>
        public async Task<bool> SetDeviceCountryAndRegion(int index)
        {
            // Write maps the index past any select entry, so the device call receives the raw
            // country code rather than the shown name.
            var done = await Write(CountriesSource, _countryCodes, index, (code, credential) => _deviceManager.DeviceOperationService.SetCountryAndRegionName(_device, code, credential));
            // On success the shown entry becomes the printer's value; after a refusal, a cancel or
            // an out-of-range index, the old value stays.
            DefaultCountryAndRegion = done ? CountriesSource[index] : DefaultCountryAndRegion;
            // Resetting the selection moves the picker back to the printer's value after a failed
            // or cancelled change.
            SelectedCountryAndRegion = DefaultCountryAndRegion;
            return done;
        }

        public async Task<bool> SetDeviceLang(int index)
        {
            var done = await Write(LanguagesSource, _languageCodes, index, (code, credential) => _deviceManager.DeviceOperationService.SetDeviceLanguage(_device, code, credential));
            DefaultLang = done ? LanguagesSource[index] : DefaultLang;
            SelectedLang = DefaultLang;
            return done;
        }

        public async Task<bool> SetAutoInterval(int index)
        {
            var done = await Write(AutoIntervalSource, _autoOffMinutes, index, (minutes, credential) => _deviceManager.DeviceOperationService.SetAutoOffTime(_device, minutes, credential));
            DefaultAutoInterval = done ? AutoIntervalSource[index] : DefaultAutoInterval;
            SelectedAutoInterval = DefaultAutoInterval;
            return done;
        }

        /// <summary>
        /// Writes the value of the source entry at the index to the printer. A cancelled sign-in
        /// changes nothing and shows no error; a refusal shows the error dialog.
        /// </summary>
        private async Task<bool> Write<T>(List<string> source, List<T> values, int index, Func<T, NetworkCredential, Task<bool>> write)
        {
            // A select entry leads the source where the printer had no value.
            var valueIndex = index - (source.Count - values.Count);
            // For example, a source holding the select entry plus three countries has a count of 4
            // against 3 values, an offset of 1; index 2 maps to value 1, while index 0, the select
            // entry, maps to -1 and returns false here with no call, no waiting state and no error
            // dialog.
            if (valueIndex < 0 || valueIndex >= values.Count)
            {
                return false;
            }
            WaitingForData = true;
            // The sign-in and the log use the host name first, then the IP address, then the model
            // name.
            var host = _device.HostName ?? _device.IpAddress ?? _device.ModelName;
            // The result has three states: true when the value was written, false when the printer
            // refused, and null when the sign-in was cancelled; _passwordSet tells the sign-in
            // whether the printer has a password.
            var done = await DeviceAuthentication.Run(host, _passwordSet, credential => write(values[valueIndex], credential));
            WaitingForData = false;
            // Comparing to false keeps a null result, a cancelled sign-in, out of the error
            // dialog.
            if (done == false)
            {
                ErrorTitle = _resources.GetString("SystemSettings_ErrorTitle");
                ErrorMessage = _resources.GetString("SystemSettings_ErrorMessage");
                ShowErrorDialog = true;
            }
            // The log names the shown entry, not the raw value sent.
            _logger?.LogInfo(LogLevel.Info, $"{host}: {source[index]} {(done == null ? "cancelled" : done == true ? "set" : "refused")}");
            // The caller gets false for both a cancel and a refusal.
            return done == true;
        }

        /// <summary>
        /// Fills the source with the choices as shown and gives the current one, or the select
        /// entry where the printer has no value among its choices.
        /// </summary>
        private static string Fill<T>(List<string> source, List<T> values, List<T> choices, T current, Func<T, string> show, string selectEntry)
        {
            values.Clear();
            // A null choice list counts as empty, which leaves the source holding at most the
            // select entry and hides the setting.
            values.AddRange(choices ?? new List<T>());
            source.Clear();
            // The select entry is added only when the current value is not among the choices, so
            // the picker has something to show that is not a real choice.
            if (selectEntry != null && !values.Contains(current))
            {
                source.Add(selectEntry);
            }
            // Shown entries follow the raw list in the same order, which keeps the index
            // arithmetic in Write valid.
            source.AddRange(values.Select(show));
            // The current value passes through the same show function, so the result equals one of
            // the source's entries and the picker can select it.
            return values.Contains(current) ? show(current) : source.FirstOrDefault();
        }

        private static string CountryName(string code)
        {
            // Gives the region's English name; RegionInfo throws ArgumentException for a code it
            // does not recognise, which would end the read in CheckDeviceFeaturesSupport.
            return new RegionInfo(code).EnglishName;
        }

        private static string LanguageName(string code)
        {
            // Gives the language's name as written in that language; an unknown name makes
            // GetCultureInfo throw CultureNotFoundException.
            return CultureInfo.GetCultureInfo(code).NativeName;
        }

        private string AutoOffText(int minutes)
        {
            // The minutes fill the resource string's format placeholder, so the shown wording
            // comes entirely from the resources.
            return string.Format(_resources.GetString("SystemSettings_AutoOffMinutes"), minutes);
        }
    }
}
