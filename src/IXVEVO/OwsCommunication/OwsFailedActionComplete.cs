namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// An action whose completion could not be reported, with the result it had; it stays open
    /// until the same action is handed out again.
    /// </summary>
    public class OwsFailedActionComplete
    {
        public OwsFailedActionComplete(OwsAction command, CompletionCodeEnum result)
        {
            Command = command;
            Result = result;
            StillOpen = true;
        }

        public OwsAction Command { get; }

        public CompletionCodeEnum Result { get; }

        public bool StillOpen { get; set; }
    }
}
