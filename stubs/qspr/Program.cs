//
// A plain stand-in for the QSPR test application (qspr.exe), not QSPR. It has no test tree and runs no
//  tests. It publishes a RemoteableObject at tcp://<this machine>:N/QSPRAutomationPlugin, where N is
//  the global variable AUTOMATION_SERVER_PORT_NUMBER of its command line, prints one line for every
//  call it receives and keeps the values that the automation commands set, so that the matching
//  queries answer them.
//
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Xml.Serialization;

using RALNOZA.QTMInterface;

namespace QSPRStandIn
{
    class Program
    {
        //
        // Reads the command line, publishes the automation object and runs until told to exit or killed
        //
        static int Main(string[] args)
        {
            StandInQSPR qspr = new StandInQSPR();
            foreach (string arg in args)
            {
                Console.WriteLine("qspr stand-in: argument " + arg);
                if (arg.StartsWith("/gv:"))
                {
                    string[] nameAndValue = arg.Substring(4).Split(new char[] { '=' }, 2);
                    qspr.SetGlobalVariable(nameAndValue[0], nameAndValue.Length > 1 ? nameAndValue[1] : "");
                }
            }

            string port = null;
            try
            {
                port = qspr.GetGlobalVariable("AUTOMATION_SERVER_PORT_NUMBER");
                Hashtable properties = new Hashtable();
                properties["port"] = int.Parse(port);
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
                ChannelServices.RegisterChannel(new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
                RemotingServices.Marshal(qspr, "QSPRAutomationPlugin");
            }
            catch (Exception exception)
            {
                Console.WriteLine("qspr stand-in: cannot publish the automation object: " + exception.Message);
                return 1;
            }
            Console.WriteLine("qspr stand-in: listening on port " + port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    //
    // The automation object of the stand-in
    //
    class StandInQSPR : RemoteableObject
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        Dictionary<string, string> globalVariables = new Dictionary<string, string>();
        Dictionary<string, string> configInfo = new Dictionary<string, string>();
        List<string> log = new List<string>();
        TestResult testTreeStatus = TestResult.NotRun;
        bool sendDebugMessages;

        //
        // "PID" answers the process id, anything else is answered back
        //
        public override string Ping(string message)
        {
            this.Record("Ping", message);
            if (message == "PID")
            {
                return Process.GetCurrentProcess().Id.ToString();
            }
            return message;
        }

        //
        // NotRun until a tree or test has run, Passed after
        //
        public override int GetTestTreeStatus()
        {
            this.Record("GetTestTreeStatus");
            return (int)this.testTreeStatus;
        }

        //
        // Clears the log
        //
        public override void ClearLog()
        {
            this.Record("ClearLog");
            lock (this.values)
            {
                this.log.Clear();
            }
        }

        //
        // Appends a line to the log
        //
        public override void AppendToLog(string message)
        {
            this.Record("AppendToLog", message);
            lock (this.values)
            {
                this.log.Add(message);
            }
        }

        //
        // A menu command is only recorded
        //
        public override void SendMenuMessageToQSPR(string message)
        {
            this.Record("SendMenuMessageToQSPR", message);
        }

        //
        // Answers a command: the queries answer what the matching commands set, others "True"
        //
        public override object SendSpecialMessageToQSPR(string message, string additionalInformation)
        {
            this.Record("SendSpecialMessageToQSPR", message, additionalInformation);
            string[] fields = (additionalInformation ?? "").Split(';');
            switch (message)
            {
                case "Exit":
                    ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(300); Environment.Exit(0); });
                    return bool.TrueString;
                case "SEND_QSPR_DEBUG_MESSAGES":
                    this.sendDebugMessages = bool.Parse(additionalInformation);
                    return bool.TrueString;
                case "Run Tree":
                case "Run Test":
                    this.testTreeStatus = TestResult.Passed;
                    this.SendRunMessage(message + ";" + additionalInformation);
                    return bool.TrueString;
                case "Set Close Hides UI":
                    return this.Keep("Close Hides UI", additionalInformation);
                case "Get Close Hides UI":
                    return this.Read("Close Hides UI", bool.FalseString);
                case "Set Node Notes":
                case "Set Node Description":
                    return this.Keep(message.Substring(4) + ";" + fields[0], additionalInformation.Substring(fields[0].Length + 1));
                case "Get Node Notes":
                case "Get Node Description":
                    return this.Read(message.Substring(4) + ";" + additionalInformation, null);
                case "Set Test Checked":
                    return this.Keep("Test Checked;" + fields[0], fields[1]);
                case "Get Test Checked":
                    return this.Read("Test Checked;" + additionalInformation, "0");
                case "Set Parameter Units":
                    return this.Keep("Parameter Units;" + fields[0] + ";" + fields[1], fields[2]);
                case "Get Parameter Units":
                    return this.Read("Parameter Units;" + additionalInformation, null);
                case "Set Parameter Limit":
                    return this.Keep("Parameter Limit;" + fields[0] + ";" + fields[1] + ";" + fields[3], fields[2]);
                case "Get Parameter Limit":
                    return this.Read("Parameter Limit;" + additionalInformation, null);
                case "Set Test Property":
                    return this.Keep("Test Property;" + fields[0] + ";" + fields[1], fields[2]);
                case "Get Test Property Value":
                    return this.Read("Test Property;" + fields[1] + ";" + fields[0], null);
                case "Set Test Parameter":
                    return this.Keep("Test Parameter;" + fields[2] + ";" + fields[0], fields[1]);
                case "Get Test Parameter Value":
                    return this.Read("Test Parameter;" + fields[1] + ";" + fields[0], null);
                case "Set Errors Exist":
                    return this.Keep("Errors Exist", (additionalInformation == "1").ToString());
                case "Errors Exist":
                    return this.Read("Errors Exist", bool.FalseString);
                case "Create Folder":
                    this.Keep("Folder;" + fields[0], "1");
                    return fields[0];
                case "Is Node Folder":
                    return this.Read("Folder;" + additionalInformation, "0");
                case "AddTest":
                case "Copy":
                    return fields[1];
                case "Get Version":
                    return typeof(StandInQSPR).Assembly.GetName().Version.ToString();
            }
            return bool.TrueString;
        }

        //
        // Stores a global variable and reports it through globalVariableModifiedDelegate; an empty
        //  name is refused
        //
        public override bool SetGlobalVariable(string variableName, string value)
        {
            this.Record("SetGlobalVariable", variableName, value);
            if (string.IsNullOrEmpty(variableName))
            {
                return false;
            }
            lock (this.values)
            {
                this.globalVariables[variableName] = value;
            }
            GlobalVaiablesModifiedDelegate modified = this.globalVariableModifiedDelegate;
            if (modified != null)
            {
                this.Call(delegate { modified(variableName, value); });
            }
            return true;
        }

        //
        // Returns a global variable; one never set throws
        //
        public override string GetGlobalVariable(string variableName)
        {
            this.Record("GetGlobalVariable", variableName);
            lock (this.values)
            {
                return this.globalVariables[variableName];
            }
        }

        //
        // Keeps a configuration name and value, after clearing the previous ones when asked
        //
        public override void SetConfigInfo(bool clearPrevious, string variableName, string value, bool includeInTestResults)
        {
            this.Record("SetConfigInfo", clearPrevious.ToString(), variableName, value, includeInTestResults.ToString());
            lock (this.values)
            {
                if (clearPrevious)
                {
                    this.configInfo.Clear();
                }
                this.configInfo[variableName] = value;
            }
        }

        //
        // Keeps a value that a command sets
        //
        object Keep(string key, string value)
        {
            lock (this.values)
            {
                this.values[key] = value;
            }
            return bool.TrueString;
        }

        //
        // Reads a kept value, or answers the default when it was never set
        //
        string Read(string key, string defaultValue)
        {
            lock (this.values)
            {
                string value;
                return this.values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        //
        // Sends the message of a run, naming what ran with its fields, as an XML-serialized MsgData
        //
        void SendRunMessage(string text)
        {
            MsgData msgData = new MsgData();
            msgData.Message = text;
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(MsgData)).Serialize(writer, msgData);
            SendMessageFromQSPRDelegate send = this.sendMessageFromQSPRDelegate;
            if (send != null)
            {
                this.Call(delegate { send(writer.ToString()); });
            }
        }

        //
        // Prints a call with its fields, and sends it as a debug message while those are on
        //
        void Record(string call, params string[] fields)
        {
            string line = call + "(" + string.Join(", ", fields) + ")";
            Console.WriteLine("qspr stand-in: " + line);
            SendDebugMessageFromQSRPDelegate debug = this.sendDebugMessageFromQSPRDelegate;
            if (this.sendDebugMessages && debug != null)
            {
                this.Call(delegate { debug("qspr", line, 0); });
            }
        }

        //
        // Calls back the caller's process; a caller that is gone is only reported
        //
        void Call(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Console.WriteLine("qspr stand-in: callback failed: " + exception.Message);
            }
        }
    }
}
