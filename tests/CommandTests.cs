using System.Linq;
using System.Reflection;

using RALNOZA.QSPRAutomation.Internal;
using RALNOZA.QTMInterface;
using Xunit;

namespace RALNOZA.QSPRAutomation.Tests
{
    //
    // Jobs 3 to 14 on one started stand-in; each expected text is the call the stand-in received
    //
    [Collection("started qspr")]
    public class CommandTests
    {
        const string Special = "SendSpecialMessageToQSPR";
        StartedQSPR started;
        QSPRInstance qspr;

        /// <summary>
        /// xUnit passes the collection's single StartedQSPR to every test, so qspr is the same
        /// object in every test.
        /// </summary>
        public CommandTests(StartedQSPR started)
        {
            this.started = started;
            this.qspr = started.Qspr;
        }

        [Fact]
        public void ShowAndHideWindowReportThroughTheirDelegatesAndCloseHidesUIIsKept()
        {
            // Nullable so that a delegate that is never called leaves null and fails the
            // Equal(true, ...) checks.
            bool? shown = null;
            bool? hidden = null;
            this.qspr.qsprShownDelegate = delegate (bool shownOkay) { shown = shownOkay; };
            this.qspr.qsprHiddenDelegate = delegate (bool hiddenOkay) { hidden = hiddenOkay; };

            Assert.Equal(Special + "(Show Window, )", this.started.Send(this.qspr.ShowWindow));
            Assert.Equal(true, shown);
            Assert.Equal(Special + "(Hide Window, )", this.started.Send(this.qspr.HideWindow));
            Assert.Equal(true, hidden);
            this.qspr.CloseHidesUI = true;
            Assert.True(this.qspr.CloseHidesUI);
        }

        [Fact]
        public void TreeDocumentCommandsReachQSPR()
        {
            Assert.Equal(Special + "(New, )", this.started.Send(this.qspr.NewXTT));
            Assert.Equal(Special + "(Open, a.xtt)", this.started.Send(() => this.qspr.OpenXTT("a.xtt")));
            Assert.Equal(Special + "(Save, )", this.started.Send(this.qspr.Save));
            Assert.Equal(Special + "(SaveAs, b.xtt)", this.started.Send(() => this.qspr.SaveAs("b.xtt")));
            Assert.Equal(Special + "(Save As QSPR Format, c.xtt)", this.started.Send(() => this.qspr.SaveAsQSPRFormat("c.xtt")));
            Assert.Equal(Special + "(Set Root Name, Root)", this.started.Send(() => this.qspr.SetRootName("Root")));
            // Fields are joined with ';' in argument order, with the integer 1 sent as text.
            Assert.Equal(Special + "(RegisterTree, server;db;1)", this.started.Send(() => this.qspr.RegisterTree("server", "db", 1)));
            Assert.Equal(Special + "(Export Node to Text File, 1.2;out.txt;1;0;1;0;1)",
                         this.started.Send(() => this.qspr.ExportToTextFile("1.2", "out.txt", 1, 0, 1, 0, 1)));
            Assert.Equal(Special + "(Synchronize, T1)", this.started.Send(() => this.qspr.SyncTest("T1")));
            Assert.Equal(AssemblyName.GetAssemblyName(StandIn.ExecutablePath).Version.ToString(), this.qspr.GetVersion());
        }

        [Fact]
        public void RunTreeSendsItsMessageAndGoNoGoStatusTurnsToPass()
        {
            Assert.Equal(-1, this.qspr.GoNoGoStatus());
            Assert.Equal(Special + "(Set Serial Number, SN1;0)", this.started.Send(() => this.qspr.SetUUTId("SN1", 0)));
            Assert.Equal(Special + "(Set User Input, Caption;Label;input)", this.started.Send(() => this.qspr.SetUserInput("Caption", "Label", "input")));
            // Cleared so that Single below sees only the message of this run.
            this.started.Messages.Clear();
            Assert.Equal(Special + "(Run Tree, SN1;2)", this.started.Send(() => this.qspr.RunTree("SN1", 2)));
            Assert.Equal("Run Tree;SN1;2", this.started.Messages.Single().Message);
            Assert.Equal(1, this.qspr.GoNoGoStatus());
            // No serial number is passed: UseLastSN takes its field in the same Run Tree command.
            Assert.Equal(Special + "(Run Tree, UseLastSN;1)", this.started.Send(() => this.qspr.RunTreeFromPrevLastSn(1)));
            Assert.Equal(Special + "(Run Test, T1)", this.started.Send(() => this.qspr.RunTest("T1")));
            // StopTree and XTTStop send the same menu command.
            Assert.Equal("SendMenuMessageToQSPR(Stop Tree)", this.started.Send(this.qspr.StopTree));
            Assert.Equal("SendMenuMessageToQSPR(Stop Tree)", this.started.Send(this.qspr.XTTStop));
            Assert.Equal("SendMenuMessageToQSPR(Abort)", this.started.Send(this.qspr.XTTAbort));
        }

        [Fact]
        public void TreeEditingCreatesMovesAndDescribesNodes()
        {
            // The insert position stays set on the shared instance, so each test sets it before
            // CreateFolder; 0 is sent as Before.
            Assert.True(this.qspr.SetFolderInsertPosition(0));
            Assert.Equal("Folder", this.started.Query(Special + "(Create Folder, Folder;1.1;Before;True)", () => this.qspr.CreateFolder("Folder", "1.1", true)));
            Assert.Equal(1, this.qspr.IsFolder("Folder"));
            Assert.Equal(0, this.qspr.IsFolder("1.1"));
            Assert.Equal("New", this.started.Query(Special + "(AddTest, Real;New;1.2;1)", () => this.qspr.AddTest("Real", "New", "1.2", 1)));
            Assert.Equal("Copy1", this.started.Query(Special + "(Copy, Folder;Copy1;1.2;0)", () => this.qspr.CopyTest("Folder", "Copy1", "1.2", 0)));
            Assert.Equal(Special + "(Rename Test, Old;New)", this.started.Send(() => this.qspr.RenameTest("Old", "New")));
            Assert.Equal(Special + "(DeleteTest, New)", this.started.Send(() => this.qspr.DeleteTest("New")));
            // 0 is sent as False in the first field of Import Tests.
            Assert.True(this.qspr.RemoveRootFolder(0));
            Assert.Equal(Special + "(Import Tests, False;a,b;src.xtt;Folder;True;Before)",
                         this.started.Send(() => this.qspr.ImportTests("a,b", "src.xtt", "Folder", true, Position.Before)));
            Assert.Equal("True", this.started.Query(Special + "(Get Test Index, T1)", () => this.qspr.GetTestIndex("T1")));
            // NextNodePosition.Next is sent as its number, 1.
            Assert.Equal("True", this.started.Query(Special + "(Get Next Node, 1.2;1)", () => this.qspr.GetNode("1.2", NextNodePosition.Next)));
            Assert.Equal("True", this.started.Query(Special + "(Get Parent Node, 1.2)", () => this.qspr.GetParentNode("1.2")));

            Assert.True(this.qspr.SetNodeNotes("1.2", "notes; more"));
            Assert.Equal("notes; more", this.qspr.GetNodeNotes("1.2"));
            Assert.True(this.qspr.SetNodeDescription("1.2", "description"));
            Assert.Equal("description", this.qspr.GetNodeDescription("1.2"));
        }

        [Fact]
        public void InsertPositionAndRemoveRootFolderRefuseOtherValuesAndKeepTheirSetting()
        {
            Assert.True(this.qspr.SetFolderInsertPosition(1));
            // 2 is refused and the setting stays 1, which CreateFolder below sends as After.
            Assert.False(this.qspr.SetFolderInsertPosition(2));
            Assert.Equal("F", this.started.Query(Special + "(Create Folder, F;Outer;After;False)", () => this.qspr.CreateFolder("F", "Outer", false)));
            Assert.True(this.qspr.RemoveRootFolder(1));
            // -1 is refused, leaving the setting at 1, which Import Tests below sends as True in
            // its first field.
            Assert.False(this.qspr.RemoveRootFolder(-1));
            // With the fifth argument false, the position field is expected empty even though
            // Position.Before is passed.
            Assert.Equal(Special + "(Import Tests, True;a;src.xtt;1.3;False;)",
                         this.started.Send(() => this.qspr.ImportTests("a", "src.xtt", "1.3", false, Position.Before)));
        }

        [Fact]
        public void ParametersPropertiesAndFlagsAreReadBack()
        {
            Assert.Equal(Special + "(Set Test Parameter, Volt;3.3;T1;3;4;False)",
                         this.started.Send(() => this.qspr.SetTestParameter("T1", "Volt", "3.3", "3", "4", false)));
            Assert.Equal("3.3", this.qspr.GetTestParameterValue("Volt", "T1", 1));
            Assert.Equal(Special + "(Set Test Parameter In All Tests, Volt;5)", this.started.Send(() => this.qspr.SetTestParameterInAllTests("Volt", "5")));
            Assert.Equal(Special + "(Set Test Parameter In Folder, Volt;5;Folder)", this.started.Send(() => this.qspr.SetTestParametersInFolder("Volt", "5", "Folder")));
            Assert.Equal(Special + "(Set Parameter Limits, T1;Volt;1;2)", this.started.Send(() => this.qspr.SetParameterLimits("T1", "Volt", "1", "2")));
            Assert.True(this.qspr.SetTestParamLimit("1.2", "Volt", "4.5", 1));
            Assert.Equal("4.5", this.qspr.GetTestParamLimit("1.2", "Volt", 1));
            Assert.Null(this.qspr.GetTestParamLimit("1.2", "Volt", 0));
            Assert.True(this.qspr.SetTestParamUnits("1.2", "Volt", "V"));
            Assert.Equal("V", this.qspr.GetTestParamUnits("1.2", "Volt"));
            Assert.True(this.qspr.SetTestProperty("1.2", "Timeout", 30));
            Assert.Equal("30", this.qspr.GetTestPropertyValue("Timeout", "1.2", 1));
            Assert.Equal(Special + "(Set Test Param GV, 1.2;Volt;GV1)", this.started.Send(() => this.qspr.SetTestParamGv("Set Test Param GV", "1.2", "Volt", "GV1")));
            Assert.Equal(Special + "(Add Script Parameter, S1;P;1;2;v;V;desc;0;9)",
                         this.started.Send(() => this.qspr.AddScriptParameter("S1", "P", 1, 2, "v", "V", "desc", "0", "9")));

            Assert.Equal(0, this.qspr.GetTestChecked("1.3"));
            Assert.True(this.qspr.SetTestChecked("1.3", 1));
            Assert.Equal(1, this.qspr.GetTestChecked("1.3"));
            Assert.False(this.qspr.ErrorsExist());
            Assert.True(this.qspr.SetErrorsExist(1));
            Assert.True(this.qspr.ErrorsExist());
        }

        [Fact]
        public void LoopCommandsSendTheirFields()
        {
            // The boolean true is sent as "True", not as 1.
            Assert.Equal(Special + "(Set Loop Type, T1;3;Volt;1,2;1;True;T2;Loop1)",
                         this.started.Send(() => this.qspr.SetLoopType("T1", 3, "Volt", "1,2", 1, true, "T2", "Loop1")));
            Assert.Equal(Special + "(Set Loop Type In Folder, Folder;2;Volt;1,2;0;Outer)",
                         this.started.Send(() => this.qspr.SetLoopTypeInFolder("Folder", 2, "Volt", "1,2", 0, "Outer")));
            Assert.Equal(Special + "(Enable Loop Row, T1;2;False;True)", this.started.Send(() => this.qspr.EnableLoopRow("T1", 2, false, true)));
            Assert.Equal("True", this.started.Query(Special + "(Get Loop Names, 1.2)", () => this.qspr.GetLoopNames("1.2")));
            Assert.Equal("True", this.started.Query(Special + "(Get Loop Rows Enabled, 1.2)", () => this.qspr.GetLoopRowsEnabled("1.2")));
            Assert.Equal("True", this.started.Query(Special + "(Get Param Looped Test Name, 1.2;Loop1)", () => this.qspr.GetParamLoopedTestName("1.2", "Loop1")));
            Assert.Equal("True", this.started.Query(Special + "(Get Loop Param Name, 1.2;Loop1)", () => this.qspr.GetLoopParamName("1.2", "Loop1")));
        }

        [Fact]
        public void ConditionCommandsSendTheirFields()
        {
            Assert.Equal(Special + "(Create Condition On Test Parameter, C1;1;T1;1.2;Volt;2;3;45)",
                         this.started.Send(() => this.qspr.CreateConditionOnTestParam("C1", 1, "T1", "1.2", "Volt", 2, 3, 45)));
            // (int)TestResult.Failed is 1, which is sent as the last field.
            Assert.Equal(Special + "(Create Condition On Test Result, C2;1;T1;1.2;1)",
                         this.started.Send(() => this.qspr.CreateConditionOnTestResult("C2", 1, "T1", "1.2", (int)TestResult.Failed)));
            Assert.Equal(Special + "(Create Condition On Global Variable, C3;0;1.2;GV1;1;2;on)",
                         this.started.Send(() => this.qspr.CreateConditionOnGlobal("C3", 0, "1.2", "GV1", 1, 2, "on")));
            Assert.Equal(Special + "(Set Test Condition, 1.2;1;C1 && C2;0;2;T9)", this.started.Send(() => this.qspr.SetCondition("1.2", 1, "C1 && C2", 0, 2, "T9")));
            Assert.Equal(Special + "(Set Test Condition Active, 1.2;1;0)", this.started.Send(() => this.qspr.SetConditionActive("1.2", 1, 0)));
        }

        [Theory]
        [InlineData(SkipRunSequence.Always)]
        [InlineData(SkipRunSequence.Never)]
        [InlineData(SkipRunSequence.Fail)]
        [InlineData(SkipRunSequence.Pass)]
        [InlineData(SkipRunSequence.Locked)]
        [InlineData(SkipRunSequence.LinkedToAnotherDocument)]
        public void SetSkipRunSequenceSendsTheValuesOwnName(SkipRunSequence skipRunSequence)
        {
            // The enum is sent by name, for example Locked as "Locked" rather than its number 4.
            Assert.Equal(Special + "(Set Skip Run Sequence, T1;" + skipRunSequence + ")",
                         this.started.Send(() => this.qspr.SetSkipRunSequence("T1", skipRunSequence)));
        }

        [Theory]
        [InlineData(QTMTestTypes.CTS_TEST, "Add DLL, c.dll;CTSTest")]
        [InlineData(QTMTestTypes.HIVE_TEST, "Add DLL, c.dll;HiveTest")]
        [InlineData(QTMTestTypes.SCRIPT_TEST, "Add Script, c.dll;ScriptTest")]
        [InlineData(QTMTestTypes.LABVIEW_TEST, "Add DLL, c.dll;LabVIEWTest")]
        [InlineData(QTMTestTypes.DOTNET_TEST, "Add DLL, c.dll;DotNetTest")]
        [InlineData(QTMTestTypes.DLL_TEST, "Add DLL, c.dll")]
        public void AddTestContainerSendsTheSuffixOfItsType(QTMTestTypes testType, string expected)
        {
            // Every type but DLL_TEST adds a suffix to the file field, and SCRIPT_TEST also
            // changes the command to Add Script.
            Assert.Equal(Special + "(" + expected + ")", this.started.Send(() => this.qspr.AddTestContainer("c.dll", testType)));
        }

        [Fact]
        public void DllPathAndRegexSettingsReachQSPR()
        {
            Assert.Equal(Special + "(Add DLL Path, /opt/tests)", this.started.Send(() => this.qspr.AddDllPath("/opt/tests")));
            Assert.Equal(Special + "(Enable DLL Paths, 0)", this.started.Send(() => this.qspr.EnableDllSearchPaths(0)));
            Assert.Equal(Special + "(Enable Regular Expression Support, 1)", this.started.Send(() => this.qspr.EnableRegexSupport(1)));
        }

        [Fact]
        public void GlobalVariableIsReportedModifiedAndReadBack()
        {
            // Cleared so that the list holds only the report of the set below.
            this.started.GlobalVariablesModified.Clear();
            Assert.True(this.qspr.SetGlobalVariable("GV_TEST", "42"));
            Assert.Equal(new[] { "test: GV_TEST=42" }, this.started.GlobalVariablesModified);
            string value;
            Assert.True(this.qspr.GetGlobalVariable("GV_TEST", out value));
            Assert.Equal("42", value);
            Assert.False(this.qspr.SetGlobalVariable("", "refused"));
            Assert.False(this.qspr.GetGlobalVariable("NEVER_SET", out value));
            Assert.Equal("", value);
            Assert.Equal("SetConfigInfo(True, Station, 7, False)", this.started.Send(() => this.qspr.SetConfigInfo(true, "Station", "7", false)));
            // The local log is expected to hold the recorded call text followed by okay.
            Assert.Contains("SetConfigInfo(True, Station, 7, False) okay", this.started.LocalLog);
        }

        [Fact]
        public void QSPRLogAndLocalLogAreWritten()
        {
            Assert.Equal("AppendToLog(line one)", this.started.Send(() => this.qspr.AppendToLog("line one")));
            Assert.Contains("AppendToLog(line one) okay", this.started.LocalLog);
            Assert.Equal("ClearLog()", this.started.Send(this.qspr.ClearLog));
        }

        [Fact]
        public void DebugMessagesStopAndStartAgain()
        {
            this.qspr.StopSendingQSPRDebugMessages();
            this.started.Received.Clear();
            Assert.True(this.qspr.EnableTracing(true));
            Assert.Empty(this.started.Received);
            // Turned back on before the last Send and for the other tests, which share this
            // instance.
            this.qspr.SendQSPRDebugMessages();
            Assert.Equal(Special + "(Enable Tracing, False)", this.started.Send(() => this.qspr.EnableTracing(false)));
        }

        [Fact]
        public void DialogsAndRawMessagesReachQSPR()
        {
            Assert.Equal(Special + "(Suppress All Messages, False)", this.started.Send(() => this.qspr.SuppressAllMessages(false)));
            Assert.Equal(Special + "(Suppress Results Dialog, False)", this.started.Send(() => this.qspr.SuppressResultsDialog(false)));
            Assert.Equal(Special + "(Suppress SN Dialog, False)", this.started.Send(() => this.qspr.SuppressSerialNumberDialog(false)));
            Assert.Equal("SendMenuMessageToQSPR(Open Log)", this.started.Send(() => this.qspr.SendMenuMessageToQSPR("Open Log")));
            Assert.Equal(Special + "(Anything, a;b)", this.started.Send(() => this.qspr.SendSpecialMessageToQSPR("Anything", "a;b")));
            Assert.Equal("True", this.qspr.SendSpecialMessageToQSPRAndReceiveData("Anything", ""));
            Assert.False(this.qspr.SendSpecialMessageToQSPR("Get Version", ""));
        }
    }
}
