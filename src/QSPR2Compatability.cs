using RALNOZA.QTMInterface;

namespace RALNOZA.QSPRAutomation.Internal
{
    //
    // Maps the test tree status of QSPR to the go/no-go values of GoNoGoStatus
    //
    internal class QSPR2Compatability
    {
        //
        // Returns 1 for pass, 0 for fail, or -1 for indeterminate result
        //
        public int GetMappedTestStatus(TestResult testResult)
        {
            switch (testResult)
            {
                case TestResult.Passed:
                    return 1;
                case TestResult.Failed:
                case TestResult.Errored:
                    return 0;
                default:
                    return -1;
            }
        }
    }
}
