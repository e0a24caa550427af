/*
 * Loads localized strings from an assembly's embedded resources for a culture fixed when the
 * instance is first initialized. Initialize picks a language, either the one given or the current
 * UI language. It then pins a region for most known languages, builds the culture, and creates a
 * ResourceManager. GetString looks ids up in that culture and throws until initialization has
 * happened.
 */
using System;
using System.Globalization;
using System.Text;
using System.Reflection;
using HPResourceInstance.Abstractions;
using System.Resources;

namespace IXVEVO.ResourceInstance
{
    /// <summary>
    /// Summary description for HPResourceInstance
    /// </summary>
    public class HPResourceInstance : IResourceInstance
    {
        /// <summary>
        /// A non-null value marks the instance as initialized. Initialize returns before checking
        /// its arguments once this is set, so the first successful call's module and language stay
        /// in effect and later calls are silently ignored.
        /// </summary>
        private ResourceManager _resourceManager;
        private string _language;
        private string _region;
        private CultureInfo _culture;
        public string AssetsFolder { get; set; } = null;

        public void Initialize(string moduleName, Assembly moduleAssembly, string language = null)
        {
            if (_resourceManager != null)
            {
                return;
            }
            if (string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentException("moduleName");
            }
            if (moduleAssembly == null)
            {
                throw new ArgumentException("moduleAssembly");
            }

            // The region starts as the system region, and most listed languages overwrite it with
            // a fixed one. Languages not listed keep the system region; for example, "uk" on a
            // system set to region CA gives "uk-CA".
            _language = (language == null) ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : language;
            _region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            if (_language.Equals("ar"))
            {
                _region = "SA";
            }
            else if (_language.Equals("ca"))
            {
                _region = "ES";
            }
            else if (_language.Equals("cs"))
            {
                _region = "CZ";
            }
            else if (_language.Equals("da"))
            {
                _region = "DK";
            }
            else if (_language.Equals("de"))
            {
                _region = "DE";
            }
            else if (_language.Equals("el"))
            {
                _region = "GR";
            }
            else if (_language.Equals("es"))
            {
                _region = "ES";
            }
            else if (_language.Equals("fi"))
            {
                _region = "FI";
            }
            else if (_language.Equals("fr"))
            {
                _region = "FR";
            }
            else if (_language.Equals("he"))
            {
                _region = "IL";
            }
            else if (_language.Equals("hr"))
            {
                _region = "HR";
            }
            else if (_language.Equals("hu"))
            {
                _region = "HU";
            }
            else if (_language.Equals("id"))
            {
                _region = "ID";
            }
            else if (_language.Equals("it"))
            {
                _region = "IT";
            }
            else if (_language.Equals("ja"))
            {
                _region = "JP";
            }
            else if (_language.Equals("ko"))
            {
                _region = "KR";
            }
            else if (_language.Equals("nb"))
            {
                _region = "NO";
            }
            else if (_language.Equals("nl"))
            {
                _region = "NL";
            }
            else if (_language.Equals("pl"))
            {
                _region = "PL";
            }
            else if (_language.Equals("pt"))
            {
                _region = "BR";
            }
            else if (_language.Equals("en"))
            {
                _region = "US";
            }
            else if (_language.Equals("ro"))
            {
                _region = "RO";
            }
            else if (_language.Equals("ru"))
            {
                _region = "RU";
            }
            else if (_language.Equals("sl"))
            {
                _region = "SI";
            }
            else if (_language.Equals("sv"))
            {
                _region = "SE";
            }
            else if (_language.Equals("th"))
            {
                _region = "TH";
            }
            else if (_language.Equals("tr"))
            {
                _region = "TR";
            }
            else if (_language.Equals("zh"))
            {
                // Chinese keeps the system region except for two remaps: HK or MO gives "zh-TW"
                // and SG gives "zh-CN". A CN or TW system region passes through as is.
                if (_region.Equals("HK") || _region.Equals("MO"))
                {
                    _region = "TW";
                }
                else if (_region.Equals("SG"))
                {
                    _region = "CN";
                }
            }

            // For example, "pt" always becomes "pt-BR" and "en" always becomes "en-US", whatever
            // the system region. If the CultureInfo constructor throws for an unknown name,
            // _resourceManager stays null and a later call can retry.
            string culture = _language + "-" + _region;
            _culture = new CultureInfo(culture);

            // moduleName is the resource base name within moduleAssembly. Resource sets are loaded
            // only when GetString asks for them.
            _resourceManager = new ResourceManager(moduleName, moduleAssembly);
        }

		public void Initialize(Assembly moduleAssembly, string relativePath, object caller)
		{
			// The base name is the assembly's simple name joined to relativePath with no separator
			// added, so "Module" plus ".Resources.Strings" gives "Module.Resources.Strings". With
			// a null assembly, relativePath alone is passed and Initialize throws. No language is
			// passed, so the current UI language applies.
			var asmRoot = (moduleAssembly != null) ? moduleAssembly.GetName().Name + relativePath : relativePath;
			Initialize(asmRoot, moduleAssembly);
		}

		public string GetString(string resourceId)
        {
            string resource = null;
            if (_resourceManager != null && !string.IsNullOrEmpty(resourceId))
            {
				try
				{
					// Slashes in ids become dots, so "Alerts/Title" looks up "Alerts.Title". A
					// missing key returns null, while an exception from the lookup, such as a
					// missing resource set, is rethrown as ArgumentException.
					resource = _resourceManager.GetString(resourceId.Contains("/") ? resourceId.Replace('/', '.') : resourceId, _culture);
				}
				catch(Exception ex)
				{
					throw new ArgumentException(resourceId + " not found. Please verify the ID and the ResourceModule.", ex);
				}
            }
			else
			{
				// This is also reached when Initialize has not completed.
				throw new ArgumentException("Either resourceManager is null, or the resourceId is null or empty. Please verify the ID and the ResourceModule.");
			}
            return resource;
        }

        public Uri GetImageUri(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                throw new ArgumentException();
            }
            // The name is wrapped as a relative Uri without being resolved against any base
            // location.
            return new Uri(imageName, UriKind.Relative);
        }
    }
}
