/*
 * The languages offered for OCR shortcuts; IShortcutsManager keeps
 * OcrSupportedLanguageCollectionDict keyed by string and a DefaultLocale of this type.
 */
namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    /// <summary>
    /// Strings for UI
    /// </summary>
    public enum OcrLanguages
    {
        /// <summary>
        /// Unlike the other option enums, whose Display values are keys such as ColorString, these
        /// Display values are the language names as shown to the user. EnUS is first, so it is the
        /// default of an unset value.
        /// </summary>
        [Display("English (US)")]
        EnUS,
        [Display("الشرق الأوسط")]
        Ar,
        [Display("Português Brasileiro")]
        PtBR,
        [Display("català")]
        Ca,
        [Display("简体中文")]
        ZhHans,
        [Display("繁體中文")]
        ZhHant,
        [Display("Hrvatski")]
        Hr,
        [Display("Čeština")]
        Cs,
        [Display("Dansk")]
        Da,
        [Display("Nederlands")]
        Nl,
        [Display("English (UK)")]
        EnBR,
        [Display("Suomi")]
        Fi,
        [Display("Français")]
        Fr,
        [Display("Deutsch")]
        De,
        [Display("Ελληνικά")]
        El,
        [Display("עברית")]
        He,
        [Display("Magyar")]
        Hu,
        [Display("Indonesia")]
        Id,
        [Display("Italiano")]
        It,
        [Display("日本語")]
        Ja,
        [Display("한국어")]
        Ko,
        [Display("Norsk")]
        Nb,
        [Display("Polski")]
        Pl,
        [Display("Português")]
        Pt,
        [Display("Română")]
        Ro,
        [Display("Русский")]
        Ru,
        [Display("Slovenčina")]
        Sk,
        [Display("Slovenščina")]
        Sl,
        [Display("Español")]
        Es,
        [Display("Svensk")]
        Sv,
        [Display("Türkçe")]
        Tr
    }
}
