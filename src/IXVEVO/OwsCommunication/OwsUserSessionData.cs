namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// A user's onboarding session, without a printer.
    /// </summary>
    public class OwsUserSessionData
    {
        public OwsAppData app { get; set; } = new OwsAppData();

        public OwsUserData user { get; set; } = new OwsUserData();

        public OwsNonData nonData { get; set; } = new OwsNonData();
    }
}
