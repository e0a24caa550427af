namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// What the last actions report besides the printer's documents: results, status codes and
    /// diagnostics.
    /// </summary>
    public class OwsNonData
    {
        public string autoFWUpdateCheck { get; set; }

        public string base64Result { get; set; }

        public string jsonResult { get; set; }

        public int statusCode { get; set; }
    }
}
