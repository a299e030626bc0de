/*
 * Starts qspr through a QSPRInstance set up with a path, port, identifier and three callbacks. It
 * then sets and reads back the OPERATOR global variable, runs the tree for one serial number,
 * prints the go/no-go result and exits qspr. The run-message and exit callbacks set
 * ManualResetEvents that the main thread waits on.
 */
using System;
using System.Threading;

using RALNOZA.QSPRAutomation.Internal;
using RALNOZA.QTMInterface;

namespace RALNOZA.QSPRAutomation.Example
{
    class Program
    {
        //
        // Starts qspr, sets and reads a global variable, runs the tree and ends qspr.
        //  Usage: Example.exe <path of qspr.exe> [port]
        //
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: Example.exe <path of qspr.exe> [port]");
                return 2;
            }
            ManualResetEvent messageReceived = new ManualResetEvent(false);
            ManualResetEvent exited = new ManualResetEvent(false);

            QSPRInstance qspr = new QSPRInstance();
            qspr.QSPRExecutablePath = args[0];
            // Without a second argument the port is 9000; a second argument that is not an integer
            // makes int.Parse throw before anything starts.
            qspr.PortNumber = args.Length > 1 ? int.Parse(args[1]) : 9000;
            qspr.InstanceIdentifier = "example";
            qspr.ConnectDelayMs = 500;
            qspr.appendToLocalLogDelegate = delegate (string instance, string message) { Console.WriteLine(instance + ": " + message); };
            qspr.processReceivedQSPRMessageDelegate = delegate (string instance, MsgData msgData)
            {
                Console.WriteLine("Run message: " + msgData.Message);
                messageReceived.Set();
            };
            qspr.qsprExitedDelegate = delegate (string instance, int exitCode)
            {
                Console.WriteLine("QSPR exited with code " + exitCode);
                exited.Set();
            };

            if (!qspr.StartQSPR(false))
            {
                Console.WriteLine("QSPR did not start");
                return 1;
            }
            Console.WriteLine("QSPR started, process id " + qspr.GetQsprProcessID());

            string value;
            qspr.SetGlobalVariable("OPERATOR", "example user");
            qspr.GetGlobalVariable("OPERATOR", out value);
            Console.WriteLine("Global variable OPERATOR = " + value);

            qspr.RunTree("SN-0001", 0);
            // Waits at most 5000 ms for the run message; the return value is ignored, so on
            // timeout the code goes on to GoNoGoStatus anyway.
            messageReceived.WaitOne(5000);
            Console.WriteLine("GoNoGoStatus = " + qspr.GoNoGoStatus());

            qspr.Exit();
            // The return value of WaitOne is ignored here too, so 0 is returned even if no exit
            // was reported within 5000 ms.
            exited.WaitOne(5000);
            return 0;
        }
    }
}
