// Stand-in for a Windchill server (see WindchillServer.cs): starts it on 127.0.0.1 and serves until
// the process is ended (Ctrl+C).
using System;
using System.IO;
using System.Threading;

namespace WindchillStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: mono WindchillStandIn.exe <port> <object folder> <user> <password>");
                return 1;
            }

            WindchillServer server = new WindchillServer(int.Parse(args[0]), Path.GetFullPath(args[1]), args[2], args[3]);
            server.Start();
            Console.WriteLine("Windchill stand-in at http://127.0.0.1:" + args[0] + "/Windchill serving " + Path.GetFullPath(args[1]) + ". Ctrl+C ends it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
