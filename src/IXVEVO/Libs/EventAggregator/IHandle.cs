namespace IXVEVO.Libs.EventAggregator 
{
    /// <summary>
    /// Marks a message handler, whatever the type of its messages.
    /// </summary>
    public interface IHandle
    {
    }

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
