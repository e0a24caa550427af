// Stand-in for the computer's print system as the vendor's diagnostics kit sees it: the installed print
// queues, one name a line in PrintQueues.txt in the program's data folder. The kit's PrintQueueManager
// lists them; the diagnostics stand-in adds and deletes them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Diagnostics
{
    public static class StandInPrintQueues
    {
        private static readonly object Lock = new object();

        public static string QueuesFile => Path.Combine(new HPFileSystem().GetLocalStorageFolderPath(), "PrintQueues.txt");

        public static IList<string> Names()
        {
            lock (Lock)
            {
                return File.Exists(QueuesFile) ? File.ReadAllLines(QueuesFile).ToList() : new List<string>();
            }
        }

        /// <summary>
        /// Installs a queue of that name, unless one is installed already.
        /// </summary>
        public static void Add(string name)
        {
            lock (Lock)
            {
                var names = Names();
                if (!names.Contains(name))
                {
                    names.Add(name);
                    File.WriteAllLines(QueuesFile, names);
                }
            }
        }

        /// <summary>
        /// Deletes the queue of that name; false when none was installed.
        /// </summary>
        public static bool Delete(string name)
        {
            lock (Lock)
            {
                var names = Names();
                if (!names.Remove(name))
                {
                    return false;
                }
                File.WriteAllLines(QueuesFile, names);
                return true;
            }
        }
    }
}
