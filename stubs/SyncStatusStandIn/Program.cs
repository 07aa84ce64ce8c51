// Stand-in for the status service of GARDENOR's main sync server (see SyncStatusServer.cs): starts
// it on 127.0.0.1 and serves until the process is ended (Ctrl+C).
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace SyncStatusStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono SyncStatusStandIn.exe <port> <satellite file: one 'name;displayname;share' a line>");
                return 1;
            }

            var satellites = File.ReadAllLines(args[1]).Where(x => x.Trim().Length > 0).Select(x => x.Split(';')).ToList();
            new SyncStatusServer(int.Parse(args[0]), satellites).Start();
            Console.WriteLine("Sync status stand-in at http://127.0.0.1:" + args[0] + "/api/status/satInfo listing " + satellites.Count + " satellites. Ctrl+C ends it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
