using System.Collections.Generic;
using System.Threading;

using RALNOZA.QSPRAutomation.Internal;
using Xunit;

namespace RALNOZA.QSPRAutomation.Tests
{
    public class StartAndStopTests
    {
        [Fact]
        public void StartQSPRConnectsAndExitEndsItWithExitCodeZero()
        {
            QSPRInstance qspr = StandIn.Create(new List<string>());
            bool started = false;
            int exitCode = -1;
            ManualResetEvent exited = new ManualResetEvent(false);
            qspr.qsprStartedDelegate = delegate { started = true; };
            qspr.qsprExitedDelegate = delegate (string instance, int code) { exitCode = code; exited.Set(); };

            Assert.True(qspr.StartQSPR(false));
            Assert.True(started);
            Assert.True(qspr.IsQsprInstanceAlive);
            Assert.True(qspr.GetQsprProcessID() > 0);

            Assert.True(qspr.Exit());
            Assert.True(exited.WaitOne(10000));
            Assert.Equal(0, exitCode);
            Assert.False(qspr.IsQsprInstanceAlive);
        }
    }
}
