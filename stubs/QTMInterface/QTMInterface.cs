//
// A replacement for QSPR's interface assembly (RALNOZA.QTMInterface), not the real one. It holds only
//  the types and members that QSPRInstance and the stand-in qspr (stubs/qspr) use.
//
using System;

namespace RALNOZA.QTMInterface
{
    // Called by qspr with an XML-serialized MsgData
    public delegate void SendMessageFromQSPRDelegate(string serializedMessage);

    // Called by qspr with a printf like debug message
    public delegate void SendDebugMessageFromQSRPDelegate(string windowName, string text, int traceLevel);

    // Called by qspr when a global variable has been modified
    public delegate void GlobalVaiablesModifiedDelegate(string gvName, string gvValue);

    //
    // The object that qspr publishes for automation.  Its lease never expires.
    //
    public abstract class RemoteableObject : MarshalByRefObject
    {
        public SendMessageFromQSPRDelegate sendMessageFromQSPRDelegate;
        public SendDebugMessageFromQSRPDelegate sendDebugMessageFromQSPRDelegate;
        public GlobalVaiablesModifiedDelegate globalVariableModifiedDelegate;

        //
        // Keeps the object alive for as long as the process runs
        //
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public abstract string Ping(string message);

        public abstract int GetTestTreeStatus();

        public abstract void ClearLog();

        public abstract void AppendToLog(string message);

        public abstract void SendMenuMessageToQSPR(string message);

        public abstract object SendSpecialMessageToQSPR(string message, string additionalInformation);

        public abstract bool SetGlobalVariable(string variableName, string value);

        public abstract string GetGlobalVariable(string variableName);

        public abstract void SetConfigInfo(bool clearPrevious, string variableName, string value, bool includeInTestResults);
    }

    //
    // Lets qspr call a SendMessageFromQSPRDelegate back in the caller's process
    //
    public class SendMessageFromQSPRShim : MarshalByRefObject
    {
        SendMessageFromQSPRDelegate target;

        //
        // Returns a delegate of the same type bound to a shim that calls d
        //
        public static SendMessageFromQSPRDelegate Wrap(SendMessageFromQSPRDelegate d)
        {
            SendMessageFromQSPRShim shim = new SendMessageFromQSPRShim();
            shim.target = d;
            return new SendMessageFromQSPRDelegate(shim.Invoke);
        }

        //
        // Calls the wrapped delegate
        //
        public void Invoke(string serializedMessage)
        {
            this.target(serializedMessage);
        }

        //
        // Keeps the shim alive for as long as the process runs
        //
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    //
    // Lets qspr call a SendDebugMessageFromQSRPDelegate back in the caller's process
    //
    public class SendDebugMessageFromQSPRShim : MarshalByRefObject
    {
        SendDebugMessageFromQSRPDelegate target;

        //
        // Returns a delegate of the same type bound to a shim that calls d
        //
        public static SendDebugMessageFromQSRPDelegate Wrap(SendDebugMessageFromQSRPDelegate d)
        {
            SendDebugMessageFromQSPRShim shim = new SendDebugMessageFromQSPRShim();
            shim.target = d;
            return new SendDebugMessageFromQSRPDelegate(shim.Invoke);
        }

        //
        // Calls the wrapped delegate
        //
        public void Invoke(string windowName, string text, int traceLevel)
        {
            this.target(windowName, text, traceLevel);
        }

        //
        // Keeps the shim alive for as long as the process runs
        //
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    //
    // Lets qspr call a GlobalVaiablesModifiedDelegate back in the caller's process
    //
    public class GlobalVaiablesModifiedShim : MarshalByRefObject
    {
        GlobalVaiablesModifiedDelegate target;

        //
        // Returns a delegate of the same type bound to a shim that calls d
        //
        public static GlobalVaiablesModifiedDelegate Wrap(GlobalVaiablesModifiedDelegate d)
        {
            GlobalVaiablesModifiedShim shim = new GlobalVaiablesModifiedShim();
            shim.target = d;
            return new GlobalVaiablesModifiedDelegate(shim.Invoke);
        }

        //
        // Calls the wrapped delegate
        //
        public void Invoke(string gvName, string gvValue)
        {
            this.target(gvName, gvValue);
        }

        //
        // Keeps the shim alive for as long as the process runs
        //
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    //
    // A message from qspr, sent XML-serialized
    //
    public class MsgData
    {
        public string Message;
    }

    //
    // What a failed call with data returns in place of the data
    //
    public class CallbackResultInfo
    {
    }

    public enum TestResult
    {
        Passed,
        Failed,
        Errored,
        NotRun,
        Running
    }

    public enum Position
    {
        Before = 0,
        After = 1
    }

    public enum SkipRunSequence
    {
        Always,
        Never,
        Fail,
        Pass,
        Locked,
        LinkedToAnotherDocument
    }

    public enum QTMTestTypes
    {
        CTS_TEST,
        HIVE_TEST,
        SCRIPT_TEST,
        LABVIEW_TEST,
        DOTNET_TEST,
        DLL_TEST
    }

    public enum NextNodePosition
    {
        Previous,
        Next
    }
}
