namespace IXVEVO.Libs.EventAggregator 
{
    /// <summary>
    /// Defines a handler for messages of type <typeparamref name="TMessage"/>.
    /// </summary>
    public interface IHandle<in TMessage> : IHandle
    {
        /// <summary>
        /// Handles the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Handle(TMessage message);
    }
}
