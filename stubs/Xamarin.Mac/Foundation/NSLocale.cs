// Stand-in for macOS Foundation: a locale, made from the current .NET culture. A Mac always has a user locale,
// en_US where none is chosen, so the invariant culture (no LANG set) stands for en_US. A culture without a region
// (plain "en") has no country code, as on macOS.
using System.Globalization;

namespace Foundation
{
    public class NSLocale : NSObject
    {
        private readonly CultureInfo _culture;

        private NSLocale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static NSLocale CurrentLocale => new NSLocale(string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? new CultureInfo("en-US") : CultureInfo.CurrentCulture);

        public string LanguageCode => _culture.TwoLetterISOLanguageName;

        public string CountryCode
        {
            get
            {
                if (_culture.IsNeutralCulture)
                {
                    return null;
                }
                return new RegionInfo(_culture.Name).TwoLetterISORegionName;
            }
        }
    }
}
