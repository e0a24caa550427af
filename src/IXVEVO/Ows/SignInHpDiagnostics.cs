namespace IXVEVO.Ows
{
    /// <summary>
    /// What a failed sign-in reports to the OWS session as its JSON result.
    /// </summary>
    public class SignInHpDiagnostics
    {
        public bool Authz_endpoints_initialized { get; set; }

        public int Token_operation_statuscode { get; set; }

        public Authorization_callback_parameters Authorization_callback_parameters { get; set; }
    }
}
