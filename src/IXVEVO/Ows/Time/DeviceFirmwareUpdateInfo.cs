namespace IXVEVO.Ows.Time
{
    /// <summary>
    /// Where a printer's firmware upgrade stands, with the printer's own text about it.
    /// </summary>
    public class DeviceFirmwareUpdateInfo
    {
        public enum UpgradeStateEnum
        {
            Idle,
            Progress
        }

        public UpgradeStateEnum UpgradeState { get; set; }

        public string Text { get; set; }
    }
}
