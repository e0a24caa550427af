namespace IXVEVO.AppTracking.Abstractions
{
    /// <summary>
    /// Numbered from 1 so the values stay stable when stored or reported; do not renumber.
    /// </summary>
    public enum AppLaunchType
    {
        UnknownLaunch = 1, // don't change, it is Security defined launch if launched from a security compromising site.
        ManualLaunch = 2,
        ToastLaunch = 3,
        ProtocolDxpLaunch = 4, // protocol launch with a printer reference
        Protocol123HpDotComLaunch = 5, // protocol launch from the setup web site
        ProtocolSmallvilleSwSetupLaunch = 6, // Installed Launch from HPEasy Setup to initiate Printer OOBE
        Protocol123HpDotComOobeLaunch = 7, // OOBE launch from converged flow
    }
}
