using System.Collections.Generic;
using System.Threading;

using RALNOZA.QSPRAutomation.Internal;
using Xunit;

namespace RALNOZA.QSPRAutomation.Tests
{
    //
    // Jobs 1 and 2: each test starts its own stand-in on its own port
    //
    public class StartAndStopTests
    {
        [Fact]
        public void StartQSPRPassesTreeAndParametersConnectsAndInitializesQSPR()
        {
            List<string> log = new List<string>();
            QSPRInstance qspr = StandIn.Create(log);
            qspr.InitialTestTreeName = "tree.xtt";
            qspr.QSPRAdditionalCommandLineParameters = "/gv:EXTRA=given";
            bool started = false;
            // Nullable so the test can tell a delegate that never ran (null) from one that
            // reported false.
            bool? hidden = null;
            qspr.qsprStartedDelegate = delegate { started = true; };
            qspr.qsprHiddenDelegate = delegate (bool hiddenOkay) { hidden = hiddenOkay; };
            try
            {
                // StartQSPR must return only after both delegates have run, since the next asserts
                // read their flags without waiting.
                Assert.True(qspr.StartQSPR(true));
                Assert.True(started);
                Assert.Equal(true, hidden);
                Assert.True(qspr.IsQsprInstanceAlive);
                int processId = qspr.GetQsprProcessID();
                // EndsWith ignores whatever precedes the executable path; the order checked is
                // tree, port variable, /mode:auto, then the additional parameters.
                Assert.EndsWith("qspr.exe tree.xtt /gv:AUTOMATION_SERVER_PORT_NUMBER=" + qspr.PortNumber + " /mode:auto /gv:EXTRA=given", StandIn.CommandLine(processId));
                string value;
                // Reading EXTRA back shows the additional parameter reached the running process as
                // a global variable.
                Assert.True(qspr.GetGlobalVariable("EXTRA", out value));
                Assert.Equal("given", value);
                Assert.Contains("SendSpecialMessageToQSPR(Suppress Results Dialog) okay", log);
                Assert.Contains("SendSpecialMessageToQSPR(Suppress SN Dialog) okay", log);
                Assert.Contains("SendSpecialMessageToQSPR(Suppress All Messages) okay", log);

                Assert.True(qspr.VerifyProcess());
                Assert.True(qspr.VerifyConnection());
                bool processMatched;
                Assert.True(qspr.VerifyProcessPort(qspr.PortNumber, out processMatched));
                Assert.True(processMatched);
                // A second start on a live instance succeeds without launching anything new, as
                // the unchanged process id shows.
                Assert.True(qspr.StartQSPR(true));
                Assert.Equal(processId, qspr.GetQsprProcessID());
            }
            finally
            {
                qspr.KillQSPR();
            }
        }

        [Fact]
        public void StartQSPRWithoutTestTreePassesVisibilityAndColor()
        {
            QSPRInstance qspr = StandIn.Create(new List<string>());
            try
            {
                // With no tree set there is no tree argument; the extra arguments add /hide before
                // the port and three flags after /mode:auto.
                Assert.True(qspr.StartQSPR(true, true, "red"));
                Assert.EndsWith("qspr.exe /hide /gv:AUTOMATION_SERVER_PORT_NUMBER=" + qspr.PortNumber + " /mode:auto /suppressMessages /nosplashscreen /bgcolor:red",
                                StandIn.CommandLine(qspr.GetQsprProcessID()));
            }
            finally
            {
                qspr.KillQSPR();
            }
        }

        [Fact]
        public void StartQSPRFailsForAMissingExecutableAndForAPortHeldByAnotherProcess()
        {
            QSPRInstance missing = StandIn.Create(new List<string>());
            missing.QSPRExecutablePath = "/nonexistent/qspr.exe";
            Assert.False(missing.StartQSPR(false));
            // With no process ever started, KillQSPR reports failure.
            Assert.False(missing.KillQSPR());

            QSPRInstance holder = StandIn.Create(new List<string>());
            List<string> log = new List<string>();
            QSPRInstance clash = StandIn.Create(log);
            // Both share one port, so clash connects to the server holder already runs there.
            clash.PortNumber = holder.PortNumber;
            try
            {
                Assert.True(holder.StartQSPR(false));
                Assert.False(clash.StartQSPR(false));
                Assert.Contains("VerifyConnection(): failed, server process id doesn't match ", log);
                // The mismatch ends the attempt after one connection, with no retry.
                Assert.Single(log, line => line.StartsWith("Connecting to server"));
            }
            finally
            {
                holder.KillQSPR();
                clash.KillQSPR();
            }
        }

        [Fact]
        public void ExitEndsQSPRWithExitCodeZeroAndLaterCallsFail()
        {
            QSPRInstance qspr = StandIn.Create(new List<string>());
            // Starts at -1 so a missing report can't pass as exit code 0.
            int exitCode = -1;
            ManualResetEvent exited = new ManualResetEvent(false);
            qspr.qsprExitedDelegate = delegate (string instance, int code) { exitCode = code; exited.Set(); };

            Assert.True(qspr.StartQSPR(false));
            Assert.True(qspr.Exit());
            Assert.True(exited.WaitOne(10000));
            Assert.Equal(0, exitCode);
            Assert.False(qspr.IsQsprInstanceAlive);
            // After exit, -1 and null mark calls that no longer reach a process.
            Assert.Equal(-1, qspr.GetQsprProcessID());
            Assert.Null(qspr.GetNodeNotes("1.1"));
            Assert.Equal(-1, qspr.IsFolder("1.1"));
        }

        [Fact]
        public void KillQSPRAndCloseQSPREndTheProcess()
        {
            // Runs the same check for KillQSPR and then CloseQSPR, each on a fresh instance.
            foreach (bool kill in new[] { true, false })
            {
                QSPRInstance qspr = StandIn.Create(new List<string>());
                ManualResetEvent exited = new ManualResetEvent(false);
                qspr.qsprExitedDelegate = delegate (string instance, int code) { exited.Set(); };
                Assert.True(qspr.StartQSPR(false));
                Assert.True(kill ? qspr.KillQSPR() : qspr.CloseQSPR());
                Assert.True(exited.WaitOne(10000));
                Assert.False(qspr.IsQsprInstanceAlive);
            }
        }

        [Fact]
        public void ARestartBeforeTheKilledProcessIsReportedReportsTheKilledProcessExitCode()
        {
            QSPRInstance qspr = StandIn.Create(new List<string>());
            string loggedCode = null;
            int reportedCode = 0;
            ManualResetEvent exitLogged = new ManualResetEvent(false);
            ManualResetEvent restarted = new ManualResetEvent(false);
            ManualResetEvent exited = new ManualResetEvent(false);
            // Replaces StandIn's log delegate to hold back the first exit report until the restart
            // finishes.
            qspr.appendToLocalLogDelegate = delegate (string instance, string message)
            {
                // The null check makes only the first exit block, so the final kill in finally
                // passes straight through.
                if (message.StartsWith("QSPR exited with error code ") && loggedCode == null)
                {
                    loggedCode = message.Substring("QSPR exited with error code ".Length);
                    exitLogged.Set();
                    // Blocking the caller here delays qsprExitedDelegate until after the second
                    // StartQSPR.
                    restarted.WaitOne(10000);
                }
            };
            qspr.qsprExitedDelegate = delegate (string instance, int code) { reportedCode = code; exited.Set(); };
            try
            {
                Assert.True(qspr.StartQSPR(false));
                Assert.True(qspr.KillQSPR());
                Assert.True(exitLogged.WaitOne(10000));
                Assert.True(qspr.StartQSPR(false));
                restarted.Set();
                Assert.True(exited.WaitOne(10000));
                // The late report must carry the killed process's code, and must not mark the new
                // process dead.
                Assert.Equal(loggedCode, reportedCode.ToString());
                Assert.True(qspr.IsQsprInstanceAlive);
            }
            finally
            {
                restarted.Set();
                qspr.KillQSPR();
            }
        }
    }
}
