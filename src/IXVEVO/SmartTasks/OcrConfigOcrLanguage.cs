namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// The languages of text recognition, named as OcrLanguages where they convert by name; the
    /// Chinese scripts and English (UK) have their own values.
    /// </summary>
    public enum OcrConfigOcrLanguage
    {
        en_US,
        Ar,
        PtBR,
        Ca,
        zh_Hans,
        zh_CN,
        Hr,
        zh_Hant,
        Cs,
        Da,
        Nl,
        Fi,
        Fr,
        De,
        en_GB,
        El,
        He,
        Hu,
        Id,
        It,
        Ja,
        Ko,
        Nb,
        Pl,
        Pt,
        Ro,
        Ru,
        Sk,
        Sl,
        Es,
        Sv,
        Tr
    }
}
