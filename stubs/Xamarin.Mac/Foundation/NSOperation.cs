// Stand-in for macOS Foundation: a piece of work that an operation queue runs.
namespace Foundation
{
    public class NSOperation : NSObject
    {
        /// <summary>
        /// The work itself, run by the queue the operation is added to.
        /// </summary>
        public virtual void Main()
        {
        }
    }
}
