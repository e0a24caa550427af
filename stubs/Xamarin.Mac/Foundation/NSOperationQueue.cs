// Stand-in for macOS Foundation: a queue that runs each operation added to it on a thread of its own.
using System.Threading.Tasks;

namespace Foundation
{
    public class NSOperationQueue : NSObject
    {
        public void AddOperation(NSOperation op)
        {
            Task.Run(op.Main);
        }
    }
}
