// Stand-in server for the vendor's web services: starts the listener and answers until it is stopped.
using System;
using System.Threading;

namespace StandInServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new StandInServer())
            {
                server.Start();
                Console.WriteLine("Stand-in services at " + string.Join(", ", server.Prefixes));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
