namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The OWS service's configuration (v7/config), as it answers it.
    /// </summary>
    public class OwsDefaultSettings
    {
    }
}
