using System;
using System.Collections.Generic;

using RALNOZA.QSPRAutomation.Internal;
using RALNOZA.QTMInterface;
using Xunit;

namespace RALNOZA.QSPRAutomation.Tests
{
    //
    // One started stand-in that the command tests share; it sends every call it receives as a
    //  debug message, which Send reads back
    //
    public class StartedQSPR : IDisposable
    {
        internal QSPRInstance Qspr;
        public List<string> LocalLog = new List<string>();
        public List<string> Received = new List<string>();
        public List<MsgData> Messages = new List<MsgData>();
        public List<string> GlobalVariablesModified = new List<string>();

        public StartedQSPR()
        {
            this.Qspr = StandIn.Create(this.LocalLog);
            this.Qspr.processReceivedQSPRDebugMessageDelegate = delegate (string instance, string windowName, string text, int traceLevel)
            {
                this.Received.Add(text);
            };
            this.Qspr.processReceivedQSPRMessageDelegate = delegate (string instance, MsgData msgData)
            {
                this.Messages.Add(msgData);
            };
            this.Qspr.processGlobalVariablesModifiedDelegate = delegate (string instance, string gvName, string gvValue)
            {
                this.GlobalVariablesModified.Add(instance + ": " + gvName + "=" + gvValue);
            };
            if (!this.Qspr.StartQSPR(false))
            {
                // Appending the local log shows why the start failed.
                throw new InvalidOperationException("The stand-in did not start:\n" + string.Join("\n", this.LocalLog));
            }
            this.Qspr.SendQSPRDebugMessages();
        }

        //
        // Returns what the stand-in received during call, which must return true
        //
        public string Send(Func<bool> call)
        {
            this.Received.Clear();
            Assert.True(call());
            return string.Join("\n", this.Received);
        }

        //
        // Returns what call answers and checks what the stand-in received during it
        //
        public T Query<T>(string expectedReceived, Func<T> call)
        {
            this.Received.Clear();
            T answer = call();
            // An exact match, so an extra or missing call fails the test.
            Assert.Equal(expectedReceived, string.Join("\n", this.Received));
            return answer;
        }

        public void Dispose()
        {
            this.Qspr.KillQSPR();
        }
    }

    [CollectionDefinition("started qspr")]
    public class StartedQSPRCollection : ICollectionFixture<StartedQSPR>
    {
    }
}
