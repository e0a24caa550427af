namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// A printer's setup session as it is sent to the OWS service with each report.
    /// </summary>
    public class OwsSessionData
    {
        public OwsAppData app { get; set; } = new OwsAppData();

        public OwsDeviceData device { get; set; } = new OwsDeviceData();

        public OwsUserData user { get; set; } = new OwsUserData();

        public OwsNonData nonData { get; set; } = new OwsNonData();
    }
}
