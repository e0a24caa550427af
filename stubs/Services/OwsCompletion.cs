// Stand-in for the vendor's online web setup service (OWS): the completion reported for one handed-out action.
namespace StandInServices
{
    public class OwsCompletion
    {
        public OwsCompletion(string command, int completionCode)
        {
            Command = command;
            CompletionCode = completionCode;
        }

        public string Command { get; }

        /// <summary>
        /// 0 for success, negative for a failure.
        /// </summary>
        public int CompletionCode { get; }

        public override string ToString()
        {
            return $"{Command}:{CompletionCode}";
        }
    }
}
