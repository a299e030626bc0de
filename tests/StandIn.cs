using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

using RALNOZA.QSPRAutomation.Internal;

namespace RALNOZA.QSPRAutomation.Tests
{
    //
    // Creates QSPRInstances that start the stand-in qspr.exe built beside the tests
    //
    static class StandIn
    {
        public static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "qspr.exe");

        //
        // Returns a port that no process listens on
        //
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        //
        // Returns the command line of a running process, its arguments joined by spaces
        //
        public static string CommandLine(int processId)
        {
            return File.ReadAllText("/proc/" + processId + "/cmdline").Replace('\0', ' ').Trim();
        }

        //
        // Returns an instance for the stand-in on a free port whose local log goes to log
        //
        public static QSPRInstance Create(List<string> log)
        {
            QSPRInstance qspr = new QSPRInstance();
            qspr.QSPRExecutablePath = ExecutablePath;
            qspr.PortNumber = FreePort();
            qspr.InstanceIdentifier = "test";
            qspr.ConnectDelayMs = 300;
            qspr.appendToLocalLogDelegate = delegate (string instance, string message)
            {
                lock (log)
                {
                    log.Add(message);
                }
            };
            return qspr;
        }
    }
}
