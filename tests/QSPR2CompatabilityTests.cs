/*
 * Checks that QSPR2Compatability.GetMappedTestStatus maps Passed to 1, Failed and Errored to 0,
 * and NotRun and Running to -1.
 */
using RALNOZA.QSPRAutomation.Internal;
using RALNOZA.QTMInterface;
using Xunit;

namespace RALNOZA.QSPRAutomation.Tests
{
    public class QSPR2CompatabilityTests
    {
        /// <summary>
        /// Each InlineData row gives one result and its expected integer.
        /// </summary>
        [Theory]
        [InlineData(TestResult.Passed, 1)]
        [InlineData(TestResult.Failed, 0)]
        [InlineData(TestResult.Errored, 0)]
        [InlineData(TestResult.NotRun, -1)]
        [InlineData(TestResult.Running, -1)]
        public void GetMappedTestStatusGivesGoNoGo(TestResult testResult, int expected)
        {
            Assert.Equal(expected, new QSPR2Compatability().GetMappedTestStatus(testResult));
        }
    }
}
