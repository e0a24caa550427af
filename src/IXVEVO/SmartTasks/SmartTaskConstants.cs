/*
 * Enums for Smart Tasks: why sending to a destination failed, and a repository's connection state.
 */
namespace IXVEVO.SmartTasks
{
    public static class SmartTaskConstants
    {
        /// <summary>
        /// Why sending to a destination failed.
        /// </summary>
        public enum ErrorStatusId
        {
            None,
            SignedOutOrCredOr500Or404,
            SettingsError,
            DestinationValidationError,
            ParentFolderValidationError
        }

        /// <summary>
        /// Three states, so a failed connection is distinct from never having connected.
        /// </summary>
        public enum RepositoryConnectionState
        {
            NotConnected,
            Connected,
            ConnectedFailure
        }
    }
}
