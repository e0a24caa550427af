namespace IXVEVO.Ows
{
    /// <summary>
    /// The values the sign-in's last authorization callback gave.
    /// </summary>
    public class Authorization_callback_parameters
    {
        public string State { get; set; }

        public string Error { get; set; }

        public string Error_description { get; set; }
    }
}
