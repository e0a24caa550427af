namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The OWS service's answer to an account features check (v7/accountFeatures).
    /// </summary>
    public class OwsAccountCreation
    {
    }
}
