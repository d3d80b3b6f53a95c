// Starts the host stand-in (see HostServer): HostStandIn.exe PORT FOLDER
using System;
using System.Threading;

namespace HostStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: HostStandIn.exe PORT FOLDER");
                Environment.Exit(2);
            }
            HostServer server = new HostServer(args[1], Console.Out);
            server.Start(int.Parse(args[0]));
            Console.WriteLine("serving " + args[1] + " on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
