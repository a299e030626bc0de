using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Threading;


using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using RALNOZA.QTMInterface;



namespace RALNOZA.QSPRAutomation.Internal
{
    //
    // Manages an instance of qspr and provides methods for inter-process communication
    //  using .NET Remoting.
    //
    internal class QSPRInstance
    {
        // Delegate that handles AppendToLocalLog operations
        public delegate void AppendToLocalLogDelegate(string instanceIdentifer, string message);

        // Delegate that notifies when a global variable has been changed
        public delegate void ProcessGlobalVariablesModifiedDelegate(string instanceIdentifer, string gvName, string gvValue);

        // Delegate that processes a message received from  QSPR2 debug printf tool
        public delegate void ProcessReceivedQSPRDebugMessageDelegate(string instanceIdentifer, string windowName, string text, int traceLevel); 

        // Delegate to process a message received from QSPR
        public delegate void ProcessReceivedQSPRMessageDelegate(string instanceIdentifer, MsgData msgData);

        // Delegate to notify QSPR has exited
        public delegate void QSPRExitedDelegate(string instanceIdentifer, int exitCode);

        public delegate void QSPRHiddenDelegate(bool hiddenOkay);

        // Delegate to call to notify qspr has been shown
        public delegate void QSPRShownDelegate(bool shownOkay);

        // Delegate to call to notify acqscript has started
        public delegate void QSPRStartedDelegate();

        // Delegates for various call-backs
        public AppendToLocalLogDelegate appendToLocalLogDelegate;

        //
        // Class data members
        //
        QSPR2Compatability qspr2Compatibility;
        bool portMisMatch;
        string SEND_QSPR_DEBUG_MESSAGES = "SEND_QSPR_DEBUG_MESSAGES";

    // Delegates for various call-backs
        //
        public ProcessReceivedQSPRMessageDelegate processReceivedQSPRMessageDelegate;
        public ProcessReceivedQSPRDebugMessageDelegate processReceivedQSPRDebugMessageDelegate;
        public ProcessGlobalVariablesModifiedDelegate processGlobalVariablesModifiedDelegate;
        public QSPRExitedDelegate qsprExitedDelegate;
        public QSPRStartedDelegate qsprStartedDelegate;
        public QSPRShownDelegate qsprShownDelegate;
        public QSPRHiddenDelegate qsprHiddenDelegate;

        Process qsprProcess;
        RemoteableObject qsprAutomation;

        int portNumber;
        string instanceIdentifier;
        string initialTestTreeName;
        bool enableQspr2Compatibility;

        //
        // Registers once per process the TCP channel on which qspr calls the wrapped delegates back
        //
        static QSPRInstance()
        {
            ChannelServices.RegisterChannel(new TcpChannel(0), false);
        }

     
        void InitializeQSPR()
        {

            //
            // These settings are used so a parent process can drive QSPR silently without user
            //  intervention.  This code can only work with a version of QSPR that has this feature.
            //
            this.SuppressResultsDialog(true);
            this.SuppressSerialNumberDialog(true);
            this.SuppressAllMessages(true);

        }

        //
        // Properties
        //
        private string qsprExecutablePath = @"C:\work\Tools\QSPR\Output\Bin\qspr.exe";
        public string QSPRExecutablePath 
        {
            get { return qsprExecutablePath; }
            set { qsprExecutablePath = value; }
        }

        private string qsprAdditionalCommandLineParameters = "";
        public string QSPRAdditionalCommandLineParameters 
        {
            get { return qsprAdditionalCommandLineParameters; }
            set { qsprAdditionalCommandLineParameters = value; }
        }

        public int PortNumber
        {
            get { return this.portNumber; }
            set { this.portNumber = value; }
        }

        public string InstanceIdentifier
        {
            get { return this.instanceIdentifier; }
            set { this.instanceIdentifier = value; }
        }

        public string InitialTestTreeName
        {
            get { return this.initialTestTreeName; }
            set { this.initialTestTreeName = value; }
        }

        private int connectTries = 10;
        public int ConnectTries
        {
            get { return this.connectTries; }
            set { this.connectTries = value; }
        }

        private int connectDelayMs = 3000;
        public int ConnectDelayMs
        {
            get { return this.connectDelayMs; }
            set { this.connectDelayMs = value; }
        }

        public bool EnableQspr2Compatibility
        {
            get 
            {
                return this.enableQspr2Compatibility;
            }
            set 
            {        
                this.enableQspr2Compatibility = value;
                // The compatibility helper is created only when the flag is turned on; turning it
                // off keeps any existing helper.
                if (this.enableQspr2Compatibility)
                {
                    this.qspr2Compatibility = new QSPR2Compatability();
                }
            }
        }

        //
        // Public methods
        //

        public int GetQsprProcessID()
        {
            // Returns -1 when no process exists or it has exited, so callers never read Id from a
            // dead process.
            if (this.IsQsprInstanceAlive){
                return this.qsprProcess.Id;
            }
            return -1;
            
        }
        
        //
        // If you need to know if qspr is alive
        //
        public bool IsQsprInstanceAlive
        {
            get
            {
                if ((this.qsprProcess != null) && (!this.qsprProcess.HasExited))
                {
                    return true;
                }

                return false;
            }
        }



        private Position folderInsertPosition = 
            Position.After;

        //
        // If you need to know the status of close hides ui
        //
        public bool CloseHidesUI 
        {
            get 
            {
                // Get the return from SendSpecialMessageToQSPR
                object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Close Hides UI", "");
                string sCloseHidesUI = data as string;

                // bool.Parse throws if the reply is not "True" or "False", including the
                // CallbackResultInfo returned after a failed call; this getter does not catch it.
                return bool.Parse(sCloseHidesUI);
            }
            set 
            {
                // Convert the bool that is passed and convert it to a string
                string sCloseHidesUI = value.ToString();
                this.SendSpecialMessageToQSPR("Set Close Hides UI", sCloseHidesUI);
               
            }

        }

        /// <summary>
        /// The port argument is not read; the check always uses the proxy already bound to
        /// this.portNumber.
        /// </summary>
        public bool VerifyProcessPort(int port, out bool processMatched)
        {
            // processMatched starts true so that an exception during the ping reports a plain
            // failure rather than a port clash; only a successful ping with a different id sets it
            // false.
            processMatched = true;
            string pid = "0";
            try
            {
                // The ping with "PID" is expected to answer with the server's process id as text;
                // a mismatch means the port is held by a process other than the one started here,
                // and processMatched goes false so callers can stop retrying instead of treating
                // it as a transient failure.
                if ((pid = this.qsprAutomation.Ping("PID")) == this.qsprProcess.Id.ToString())
                {

                    return true;
                }
                else
                {
                    processMatched = false;
                    this.AppendToLocalLog("VerifyProcessPort() failed - Process id did not match: PID="+pid);
                }

            }
            catch(Exception exception)
            {
                this.AppendToLocalLog("VerifyProcessPort() failed - "+exception.Message);
            }
            return false;
        }       
        
        //
        // Starts (or restarts if already running).  Uses  the data member properties
        //  to determine how to start qspr.  Returns true if successful, false otherwise
        //
        public bool StartQSPR(bool hidden)
        {
            try
            {
                // If we are already started, verify we can communicate with it
                if (this.VerifyProcess())
                {
                    if (this.VerifyConnection())
                    {
                        this.AppendToLocalLog("StartQSPR() okay: already connected");
                        return true;
                    }
                    else
                    {
                        // The process is running but we can't talk to it.
                        //  Kill it and we will start it below.
                        qsprProcess.Kill();
                        // On a port clash no new process is started, because it would fail to take
                        // the same port; the flag is cleared so later calls start fresh.
                        if (portMisMatch)
                        {
                            this.AppendToLocalLog("StartQSPR() Failed: the port is being used by another process");
                            portMisMatch = false;
                            return false;
                        }
                    }
                }

                // Start the process
                if (!this.StartProcess())
                {
                    this.AppendToLocalLog("StartQSPR() failed: StartProcess() failed");
                    return false;
                }
                // Connect to the server
                if (!this.ConnectToServer(this.connectTries, this.connectDelayMs))
                {
                    this.AppendToLocalLog("StartQSPR() failed: ConnectToServer(" + this.connectTries.ToString() + ", " + this.connectDelayMs.ToString() + ") failed");
                    // A process that started but never accepted a connection is killed so no
                    // unreachable instance is left running.
                    this.qsprProcess.Kill();
                    return false;
                }


                // Initialize qspr
                this.InitializeQSPR();

                // The window is hidden after startup through a remote command, unlike the other
                // overload, which passes /hide on the command line.
                if (hidden) this.HideWindow();
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("StartQSPR() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("StartQSPR() okay");
            return true;
            
        }


        public bool StartQSPR(bool hidden, bool withoutTestTree, string backgroundColor)
        {
            this.AppendToLocalLog("In Start QSPR method");
            // Unless withoutTestTree is set, this falls back to the plain overload, and
            // backgroundColor is then ignored.
            if(!withoutTestTree)
                return this.StartQSPR(hidden);
            try
            {
                // If we are already started, verify we can communicate with it
                if (this.VerifyProcess())
                {
                    if (this.VerifyConnection())
                    {
                        this.AppendToLocalLog("StartQSPR() okay: already connected");
                        return true;
                    }
                    else
                    {
                        // The process is running but we can't talk to it.
                        //  Kill it and we will start it below.
                        this.AppendToLocalLog("Killing QSPR process");
                        // This only logs a null process; the Kill that follows then throws, and
                        // the catch below returns false.
                        if (qsprProcess == null)
                            this.AppendToLocalLog("QSPR process is null");
                        qsprProcess.Kill();
                        // Unlike the other overload, a port clash here returns false without
                        // writing a message to the log.
                        if (portMisMatch)
                        {
                            portMisMatch = false;
                            return false;
                        }
                    }
                }

                // Start the process with the default command line arguments.
                if (!this.StartProcessWithDefaultArgs(hidden, backgroundColor))
                {
                    this.AppendToLocalLog("StartQSPR() failed: StartProcess() failed");
                    return false;
                }
                // Connect to the server
                if (!this.ConnectToServer(this.connectTries, this.connectDelayMs))
                {
                    this.AppendToLocalLog("StartQSPR() failed: ConnectToServer(" + this.connectTries.ToString() + ", " + this.connectDelayMs.ToString() + ") failed");
                    this.AppendToLocalLog("Killing QSPR process with process ID = " + this.qsprProcess.Id);
                    this.qsprProcess.Kill();
                    return false;
                }
                this.AppendToLocalLog("Initializing QSPR");
                // Initialize qspr
                this.InitializeQSPR();
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("StartQSPR() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("StartQSPR() okay");
            return true;

        }


        //
        // Kills the QSPR instance
        //
        public bool KillQSPR()
        {
            try
            {
                // Throws when no process was ever started; the catch turns that into false.
                this.qsprProcess.Kill();
                
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("KillQSPR() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("KillQSPR() okay");
            return true;
            
        }

        //
        //
        // Closes the QSPR instance
        //
        public bool CloseQSPR()
        {
            try
            {
                // CloseMainWindow only asks the window to close; true means the request was sent,
                // not that the process ended, and this method returns true either way.
                if(!this.qsprProcess.CloseMainWindow()) 
                    this.AppendToLocalLog("CloseMainWindow() returned false");
                else
                    this.AppendToLocalLog("CloseMainWindow() returned true");
                
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("CloseQSPR() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("CloseQSPR() okay");
            return true;

        }

        //
        // Verifies the process is alive
        //
        public bool VerifyProcess()
        {
            try
            {
                // A process that was never started makes this throw, which the catch reports as
                // not alive.
                if (this.qsprProcess.HasExited)
                {
                    this.AppendToLocalLog("VerifyProcess() failed: process.HasExited == true");
                    return false;
                }
            }
            catch(Exception exception)
            {
                this.AppendToLocalLog("VerifyProcess() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("VerifyProcess(): okay");
            return true;
        }

        //
        // Verifies a successful connection with the QSPR instance on the local machine
        //
        public bool VerifyConnection()
        {
            try
            {
                string testMessage = this.instanceIdentifier + " checking in";

                //
                // Try to ping a number of times (Sometimes this needs to have some delay)
                //
                int tryNum = 1;
                // Up to 10 pings spaced 3000 ms apart, so a server that never answers correctly
                // costs roughly 30 seconds before this returns false. An exception from Ping ends
                // the loop immediately through the catch.
                while (tryNum <= 10)
                {
                    this.AppendToLocalLog(string.Format("VerifyConnection(): Attempt {0} Pinging server with message:{1} ", tryNum, testMessage));
                    string serverResponse = this.qsprAutomation.Ping(this.instanceIdentifier + " checking in");

                    //
                    // Verify the ping return is as expected
                    //
                    if (serverResponse != testMessage)
                    {
                        this.AppendToLocalLog(string.Format("VerifyConnection(): failed. Got message from server on attempt{0}:{1} ", tryNum, serverResponse));
                    }
                    else
                    {
                        this.AppendToLocalLog("Verifying Process and Port match");
                        bool processMatched = true;
                        if(VerifyProcessPort(portNumber, out processMatched))
                        {
                            this.AppendToLocalLog("VerifyConnection(): okay");
                            return true;
                        }
                       else
                        {
                            // A false processMatched means the server answered but belongs to another
                            // process. Retrying cannot help, so portMisMatch is raised and the
                            // loop exits at once; StartQSPR and ConnectToServer(int, int) read and
                            // reset that flag.
                            if (!processMatched)
                            {
                                portMisMatch = true;
                                this.AppendToLocalLog("VerifyConnection(): failed, server process id doesn't match ");
                                return false;
                            }
                        }
                    }
                    ++tryNum;
                    Thread.Sleep(3000);
                }

            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("VerifyConnection() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("VerifyConnection(): failed exhausted all attempts ");
            return false;
        }

        //
        // Runs the test with the matching UUID.  Returns true if the tree was
        //  run successfully, false otherwise.  Note the tree could actually
        //  run, but the UUT could fail.  This return value only indicates if
        //  the tree was able to be run.
        //
        // The phoneIndex is for QSPR 2 which allows each tab in the UI to represent
        //  one unit under test.
        //

        public bool RunTree(string uuid, int phoneIndex)
        {
            // Fields are joined with ";", so a uuid that contains ";" splits into extra fields at
            // the receiver. The same holds for every ";" joined message below.
            string uuidAndPhoneIndex = uuid + ";" + phoneIndex.ToString();
            return this.SendSpecialMessageToQSPR("Run Tree", uuidAndPhoneIndex);
        }


        // Run the test with the UUID saved in the TestCore last sn.  Returns true
        //  if the tree was run successfully, false otherwise.  Note the tree could
        //  actually run, but the UUT could fail.  This return value only indicates if
        //  the tree was able to be run.
        //
        // The phoneIndex is for QSPR 2 which allows each tab in the UI to represent
        //  one unit under test.
        //

        public bool RunTreeFromPrevLastSn(int phoneIndex)
        {
            // The literal "UseLastSN" takes the place of a uuid in the same two field "Run Tree"
            // message.
            string messageOnlyWithPhoenIndex = "UseLastSN;" + phoneIndex.ToString();

            return this.SendSpecialMessageToQSPR("Run Tree", messageOnlyWithPhoenIndex);
        }

        //
        // Stops the test tree.
        //
        public bool StopTree()
        {
            return SendMenuMessageToQSPR("Stop Tree");
        }

        //
        //
        // Depricated, but here for compatability only..
        //
        //
        public bool XTTStop()
        {
            return this.StopTree();
        }

        //
        //
        // Depricated, but here for compatability only..
        //
        //
        public bool XTTAbort()
        {
            return this.SendMenuMessageToQSPR("Abort");
        }

        //
        // Opens the test with the given file name.  The test must be in the QSPR formated.  Returns true if successful,
        //      false otherwise.
        //
        public bool OpenXTT(string fileName)
        {
            return this.SendSpecialMessageToQSPR("Open", fileName);
        }

        //
        // Creates a new test tree document.  Returns true if this was successful, false otherwise.
        //
        public bool NewXTT()
        {
            return this.SendSpecialMessageToQSPR("New", "");
        }


        
       
        

        //
        // Exits the qspr application.  Returns true if this was successful, false otherwise
        //
        public bool Exit()
        {
            return this.SendSpecialMessageToQSPR("Exit", "");
        }

        //
        // Sets the name of the root of the toll box tree in the UI
        //
        public bool SetRootName(string newRootName)
        {
            return this.SendSpecialMessageToQSPR("Set Root Name", newRootName);
        }

        //
        // Creates a folder on the tree.  If the insertPosition flag is true point to the
        //  RALNOZA.QTMInterface.Constants.InsertAfter constant.  Returns the name of this sub folder on success,
        //      null on error
        //
        // PARAMETERS:
        //  subFolderName - the name of the new sub folder to be created
        //
        //  destinationName - either the test index of the test to create this before or after, or
        //          the name of the folder that contains the destination test.  For the later,
        //          the test used is the first test of this folder (test index with checkpoint).
        //
        //  isTestIndex - indicates if the destinationName is a test index.  If false, it
        //          is assumed to be the name of a folder.
        //
        public string CreateFolder(string subFolderName, string destinationName, bool isTestIndex)
        {
            // The stored insert position goes out as its enum name because of format "G", for
            // example "After". It is set by SetFolderInsertPosition and starts at After.
            string message = subFolderName +";"+ destinationName + ";" + 
                this.folderInsertPosition.ToString("G")+";"+isTestIndex.ToString();
            object data =  this.SendSpecialMessageToQSPRAndReceiveData("Create Folder", message);

            string returnMessage = data as string;
            return returnMessage;

        }

        //
        // Sets the user input for the given caption and label.
        //
        public bool SetUserInput(string sCaption, string sLabel, string sUserInput)
        {
            string strMessage = sCaption + ";" + sLabel + ";" + sUserInput;
            return this.SendSpecialMessageToQSPR("Set User Input", strMessage);
        }

        //
        // Sets the message to QSPR to set the serial number (UUID)  to be used on the next test tree
        //  run.  The phoneIndex indicates which tab gets this serial number.
        //
        public bool SetUUTId(string serialNumber, int phoneIndex)
        {
            string serialNumberAndPhoneIndex = serialNumber + ";" + phoneIndex.ToString();
            return this.SendSpecialMessageToQSPR("Set Serial Number", serialNumberAndPhoneIndex);
        }

        //
        // Sets the position (before or after) new test trees are inserted on the tree
        //
        public bool SetFolderInsertPosition(int insertPosition)
        {
            bool successful = true;

            //
            // Check that the integer insertPosition matches our 0 and 1 representation
            //  and save the position so it can be used when inserting new items
            //  on the tree
            //
            if (insertPosition == 0)
            {
                this.folderInsertPosition = Position.Before;
            }
            else if (insertPosition == 1)
            {
                this.folderInsertPosition = Position.After;
            }
            else
            {
                successful = false;
            }

            return successful;
        }

        // 
        // This API is now deprecatedIs this  for QSPR 2. When imorting sequences it is now often desirable to not have a root folder
        //         especially for one sequence.. We enable this with a value of one.. 
        //
        private bool removeRootFolder = true;
        /// <summary>
        /// Only 0 and 1 are accepted; any other value returns false and keeps the current setting,
        /// which starts as true.
        /// </summary>
        public bool RemoveRootFolder(int removeRoot)
        {
            bool successful = true;

            // If it is 0 then we are requesting false to be our value... i.e. no 
            //  import as a folder...
            if (removeRoot == 0)
            {
                this.removeRootFolder = false;
            }
            else if (removeRoot == 1)
            {
                this.removeRootFolder = true;
            }
            else
            {
                successful = false;
                return successful;
            }
            return successful;
        }

       //
       // Renames a test on the tree 
       //
       public bool RenameTest(string previouseTest, string newTest)
       { 
          string message = previouseTest + ";" + newTest;
          return this.SendSpecialMessageToQSPR("Rename Test", message);
       } 

       
       //
       //  Deletes a test on the tree
       //
       public bool DeleteTest(string testName) 
       {
          return this.SendSpecialMessageToQSPR("DeleteTest", testName);
       }



        //
        //
        // Sets the description for a node in the Gui
        //
        public bool SetNodeDescription(string nodeName, string description)
        {
            string message = nodeName +";"+ description;
            return this.SendSpecialMessageToQSPR("Set Node Description",message); 
        }


        
        //
        //
        // Sets the notes for a node in the Gui
        //
        public bool SetNodeNotes(string nodeName, string nodeNotes)
        {
            string message = nodeName +";"+ nodeNotes;
            return this.SendSpecialMessageToQSPR("Set Node Notes", message);
        }



        // Sets the loop type for a test on the tree
        //
        //
        public bool SetLoopType(string testName, int countdownValue, string parameterName,
                                        string loopValue, int loopType, bool isTestIndex, string testToUpdate, string loopName)
        {
            string message = "";

            message = String.Join(";", testName, countdownValue.ToString(), parameterName,
                                       loopValue, loopType.ToString(), isTestIndex.ToString(), testToUpdate, loopName);
            
            return this.SendSpecialMessageToQSPR("Set Loop Type", message); 
        }

        //
        //Sets the loop type for a folder on the tree
        //
        public bool SetLoopTypeInFolder(string folderName, int countdownValue, string parameterName,
                                        string loopValue, int loopType, string inFolderName)
        {
            string message;
            message = String.Join(";", folderName, countdownValue.ToString(), parameterName,
                                       loopValue, loopType.ToString(), inFolderName);
            
            return this.SendSpecialMessageToQSPR("Set Loop Type In Folder", message);
        }

        
        //
        // Sets a test's parameter value.  Returns true if successful, false otherwise
        //
        public bool SetTestParameter(string testName, string paramName, string paramValue, 
                                     string lowerLimit, string upperLimit, bool isTestIndex)
        {
            string message;
            message = paramName + ";" + paramValue + ";" + testName + ";" + 
                      lowerLimit + ";" + upperLimit + ";" + isTestIndex.ToString();
            
            return this.SendSpecialMessageToQSPR("Set Test Parameter", message);
        }


        
       //
       // Sets a parameter's value in all the tests in the tree
       //
       public bool SetTestParameterInAllTests(string paramName, string paramValue)
       {
            string message = paramName + ";" + paramValue;
                  
            return this.SendSpecialMessageToQSPR("Set Test Parameter In All Tests", message);
       }


        //
        // Sets a test parameter in a within a folder in the tree
        //
        public bool SetTestParametersInFolder(string paramName, string paramValue, string testTreeFolderName)
        {
            string message;
            message = paramName + ";" + paramValue + ";" + testTreeFolderName;

            return this.SendSpecialMessageToQSPR("Set Test Parameter In Folder", message);
        }

        //
        // Sets the skip run sequence attribute in a test
        //
        public bool SetSkipRunSequence(string testName, SkipRunSequence skipSequenceEnum)
        {
            // The message is the test name, a ";" and one keyword chosen by the enum value; a
            // value that matches no branch leaves the keyword empty.
            string message = testName+";";
            
            if (skipSequenceEnum == SkipRunSequence.Always)
            {
                message += "Always";
            }

             if (skipSequenceEnum == SkipRunSequence.Never)
            {
                message += "Never";
            }

            if (skipSequenceEnum == SkipRunSequence.Fail)
            {
                message += "Fail";
            }

            if (skipSequenceEnum == SkipRunSequence.Pass)
            {
                message += "Pass";
            }

            if (skipSequenceEnum == SkipRunSequence.Locked)
            {
                message += "Locked";
            }

            if (skipSequenceEnum == SkipRunSequence.LinkedToAnotherDocument)
            {
                message += "LinkedToAnotherDocument";
            }
            return this.SendSpecialMessageToQSPR("Set Skip Run Sequence", message); 
       }


        //
        // Imports tests from one tree into another.
        //
        // Note - this is a long list of parameters.  Users should consider defining
        //   there order as a descOption structure
        //

        public bool ImportTests(string testList, string sourceTestTree,
                                                string destinationTestOrFolder, bool insertInFolder,
                                                Position positionWithInFolder)
        {
            string strSendMessage = "";

            // Check to see if the folder is true and we save the 
            //  positionWithInFolder parameters and pass them back
            if (insertInFolder)
            {
                // The stored removeRootFolder value always leads the message, so RemoveRootFolder
                // must be called before ImportTests to change it.
                strSendMessage = removeRootFolder.ToString()+ ";" + testList + ";" + sourceTestTree + ";" +
                                     destinationTestOrFolder + ";" + insertInFolder.ToString() + ";" + positionWithInFolder;
                
            }
            else
            {
                strSendMessage = removeRootFolder.ToString() + ";" + testList + ";" + sourceTestTree + ";" +
                                     destinationTestOrFolder + ";" + insertInFolder.ToString() + ";";
            }

            return this.SendSpecialMessageToQSPR("Import Tests", strSendMessage);



        }


        
        
        
        //
        // Returns the result of the test tree run:  1 for pass, 0 for fail, or -1
        //  for indeterminate result
        //
        public int GoNoGoStatus()
        {
            // The raw status from the server is cast to TestResult and mapped; only the mapped
            // value is returned.
            int result = 0;

            try
            {
                result = this.qsprAutomation.GetTestTreeStatus();
                
                // A fresh helper is created on every call, whatever EnableQspr2Compatibility says,
                // so the raw status is always mapped.
                qspr2Compatibility = new QSPR2Compatability();
                           
                result = qspr2Compatibility.GetMappedTestStatus((TestResult)result);
                
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("GetTestTreeStatus() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                // -99 marks a failed remote call and is kept apart from the mapped tree results.
                return -99;
            }
            this.AppendToLocalLog("GetTestTreeStatus() okay");
            return result;
        }

        //
        // Saves the current XTT
        //
        public bool Save()
        {
            return this.SendSpecialMessageToQSPR("Save", "");
        }

        //
        // Save As, returns true if successful
        //
        public bool SaveAs(string fileName)
        {
            return this.SendSpecialMessageToQSPR("SaveAs", fileName);
        }

        //
        // Suppress user interface popups, returns true if successful
        //
        public bool SuppressAllMessages(bool supress)
        {
            string sBool = supress.ToString();
            return this.SendSpecialMessageToQSPR("Suppress All Messages", sBool);
        }

        //
        // Enables ACqscript internal debug tracing
        //
        public bool EnableTracing(bool enable)
        {
            string sBool = enable.ToString();
            return this.SendSpecialMessageToQSPR("Enable Tracing", sBool);
        }

        //
        // Suppress the test tree results dialog. Returns true if successful.
        //
        public bool SuppressResultsDialog(bool supress)
        {
            string sBool = supress.ToString();
            return this.SendSpecialMessageToQSPR("Suppress Results Dialog", sBool);
        }

        //
        // Suppress the serial number dialog.  Returns true if successful.
        //
        public bool SuppressSerialNumberDialog(bool supress)
        {
            string sBool = supress.ToString();
            return this.SendSpecialMessageToQSPR("Suppress SN Dialog", sBool);
        }
        

        //
        // Clears the log.  Returns true if successful.
        //
        public bool ClearLog()
        {
            try
            {
                this.qsprAutomation.ClearLog();
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ClearLog() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("ClearLog() okay");
            return true;
           
        }

        //
        // Appends to the log
        //
        public bool AppendToLog(string message)
        {
            try
            {
                this.qsprAutomation.AppendToLog(message);
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("AppendToLog(" + message + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("AppendToLog(" + message + ") okay");
            return true;
        }

        //
        // Sends a message to QSPR that corresponds to a specific command on the QSPR menus
        //  user interface.
        //

        public bool SendMenuMessageToQSPR(string message)
        {
            try
            {
                this.qsprAutomation.SendMenuMessageToQSPR(message);
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("SendMenuMessageToQSPR(" + message + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("SendMenuMessageToQSPR(" + message + ") okay");
            return true;
        }

        //
        //
        // Sends QSPR a message that is more elaborate than a simple menu command
        //
        //
        public bool SendSpecialMessageToQSPR(string message, string additionalInformation)
        {
            bool returnValue = false;

            try
            {

                object returnMessage = this.qsprAutomation.SendSpecialMessageToQSPR(message, additionalInformation);
                // The remote reply is expected to be the text "True" or "False". Anything else,
                // including null, makes bool.Parse throw and the call reports false through the
                // catch.
                returnValue = bool.Parse(returnMessage as string);
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("SendSpecialMessageToQSPR(" + message + ", " + additionalInformation + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("SendSpecialMessageToQSPR(" + message + ") okay");
            return returnValue;
        }

        public object SendSpecialMessageToQSPRAndReceiveData(string message, string additionalInformation)
        {
            object callBackValue = null;
            try
            {
                callBackValue = this.qsprAutomation.SendSpecialMessageToQSPR(message, additionalInformation);
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("SendSpecialMessageToQSPRAndReceiveCallBack(" + message + ", " + additionalInformation + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                // On failure this returns a CallbackResultInfo object instead of null. Callers
                // that use "as string" then see null, but ToString based callers such as IsFolder
                // and GetTestChecked see that object's text.
                return new CallbackResultInfo();
            }
            this.AppendToLocalLog("SendSpecialMessageToQSPRAndReceiveCallBack(" + message + ") okay");
            return callBackValue;
        }

        
        //
        // Sets a global variable.  Returns true on success, false otherwise
        //
        public bool SetGlobalVariable(string variableName, string value)
        {
            try
            {
                // The remote call returns a success flag, so a refused set is reported separately
                // from a transport failure.
                if (!this.qsprAutomation.SetGlobalVariable(variableName, value))
                {
                    this.AppendToLocalLog("SetGlobalVariable(" + variableName + "," + value + ") failed: qsprAutomation.SetGlobalVariable() failed");
                    return false;
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("SetGlobalVariable(" + variableName + "," + value + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("SetGlobalVariable(" + variableName + "," + value + ") okay");
            return true;
        }

        //
        // Gets a global variable.  Returns true on success, false otherwise.  NOTE - the variableName
        //  must have already been used to set a global variable, i.e. this method can't be
        //  used to determine what global variables are available.
        //
        public bool GetGlobalVariable(string variableName, out string value)
        {
            // value is set to "" first so it holds a defined value when the remote call throws.
            value = "";
            try
            {
                value = this.qsprAutomation.GetGlobalVariable(variableName);
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("GetGlobalVariable(" + variableName + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("GetGlobalVariable(" + variableName + ") okay");
            return true;
        }


        //
        // Sets Config Info.  Return true on success, false otherwise
        //
        public bool SetConfigInfo(bool clearPrevious, string variableName, string value, bool includeInTestResults)
        {
            try
            {
                this.qsprAutomation.SetConfigInfo(clearPrevious, variableName, value, includeInTestResults);
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("SetConfigInfo(" + clearPrevious.ToString() + ", " + variableName + ", " + value + ", " + includeInTestResults.ToString() + ") failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            // Only the remote call's completion is checked; SetConfigInfo has no success flag to
            // read.
            this.AppendToLocalLog("SetConfigInfo(" + clearPrevious.ToString() + ", " + variableName + ", " + value + ", " + includeInTestResults.ToString() + ") okay");
            return true;
        }

       
       

        //
        // Shows the QSPR application
        //
        public bool ShowWindow()
        {
            bool shown = true;

            try
            {
                // Reading MainWindowHandle throws when no process exists; the catch then reports
                // not shown, and the shown callback still fires with false.
                this.AppendToLocalLog("ShowWindow(), window handle is " + qsprProcess.MainWindowHandle.ToString());
                shown = this.SendSpecialMessageToQSPR("Show Window", "");
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ShowWindow() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                shown = false;
            }

            // The callback fires on both success and failure and reports the outcome.
            if (null != this.qsprShownDelegate)
            {
                this.qsprShownDelegate(shown);
            }

            if (shown)
            {
                this.AppendToLocalLog("ShowWindow(): okay");
            }
            return shown;
        }

        //
        // Hides the QSPR application
        //
        public bool HideWindow()
        {
            bool hidden = true;
            
            try
            {
                // A missing process makes this throw; the hidden callback is then told false.
                this.AppendToLocalLog("HideWindow(), window handle is " + qsprProcess.MainWindowHandle.ToString());
                hidden = this.SendSpecialMessageToQSPR("Hide Window", "");
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("HideWindow() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                hidden = false;
            }

            if (null != this.qsprHiddenDelegate)
            {
                this.qsprHiddenDelegate(hidden);
            }


            if (hidden)
            {
                this.AppendToLocalLog("HideWindow(): okay");
            }
            return hidden;
        }

        //
        //
        // Private methods
        //
        //

        bool StartProcess()
        {
            try
            {
                this.qsprProcess = new Process();
                // Raising events is turned off while StartInfo is filled in and turned back on
                // before Start, so the Exited handler is attached before the process can end.
                this.qsprProcess.EnableRaisingEvents = false;
                this.qsprProcess.StartInfo.FileName = this.qsprExecutablePath;
                // The arguments are the initial tree name in quotes, the server port passed as a
                // global variable, auto mode and then the extra parameters. Example: tree "a.xtt" on
                // port 9000 gives "\"a.xtt\" /gv:AUTOMATION_SERVER_PORT_NUMBER=9000 /mode:auto  "
                // followed by the extras. The port here must match the one ConnectToServer dials.
                this.qsprProcess.StartInfo.Arguments = (String.IsNullOrEmpty(this.initialTestTreeName) ? "" : "\"" + this.initialTestTreeName + "\"") +
                                                       " /gv:AUTOMATION_SERVER_PORT_NUMBER=" + this.portNumber.ToString() + 
                                                       " /mode:auto  "+this.qsprAdditionalCommandLineParameters;
                this.qsprProcess.EnableRaisingEvents = true;
                // Each call creates a new Process object, so a handler attached here belongs only
                // to that instance.
                this.qsprProcess.Exited += new EventHandler(this.qsprProcess_Exited);
                this.AppendToLocalLog("StartProcess(): qsprProcess.StartInfo.FileName = " + this.qsprProcess.StartInfo.FileName);
                this.AppendToLocalLog("StartProcess(): qsprProcess.StartInfo.Arguments = " + this.qsprProcess.StartInfo.Arguments);
                this.qsprProcess.Start();
                // Start waits until the new process is idle for input before the connection
                // attempts begin.
                this.qsprProcess.WaitForInputIdle();
                this.AppendToLocalLog("StartProcess(): qsprProcess PID = " + this.qsprProcess.Id);
                // The started callback fires once the process is up, before any connection exists,
                // so a handler cannot yet send commands.
                if (null != this.qsprStartedDelegate)
                {
                    this.qsprStartedDelegate();
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("StartProcess() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("StartProcess(): okay");
            return true;
        }

        //
        // Starts the process with the server port, the default options and the optional visibility
        //  and background color settings on the command line
        //
        bool StartProcessWithDefaultArgs(bool hidden, string backgroundColor)
        {
            try
            {
                this.qsprProcess = new Process();
                this.qsprProcess.EnableRaisingEvents = false;
                this.qsprProcess.StartInfo.FileName = this.qsprExecutablePath;
                // The convention is if it is not null and not an empty string then we will only use it....
                string color = String.Empty;
                // Color and visibility switches are added only when given; an empty color string
                // adds nothing.
                if (!String.IsNullOrEmpty(backgroundColor))
                {
                    color = " /bgcolor:" + backgroundColor;
                }
                string withVisibility = String.Empty;
                if (hidden)
                {
                    withVisibility = " /hide ";
                }
                // Example: hidden with color "red" on port 9000 gives " /hide
                // /gv:AUTOMATION_SERVER_PORT_NUMBER=9000 /mode:auto  /suppressMessages
                // /nosplashscreen /bgcolor:red". No initial tree name or extra parameters are
                // passed on this path.
                this.qsprProcess.StartInfo.Arguments = withVisibility +
                                                       " /gv:AUTOMATION_SERVER_PORT_NUMBER=" + this.portNumber.ToString() +
                                                       " /mode:auto  /suppressMessages /nosplashscreen"+color;
               this.AppendToLocalLog("Command line arguments = " + this.qsprProcess.StartInfo.Arguments);
               this.qsprProcess.EnableRaisingEvents = true;
               this.qsprProcess.Exited += new EventHandler(this.qsprProcess_Exited);

                this.AppendToLocalLog("StartProcessWithoutArgs(): qsprProcess.StartInfo.FileName = " + this.qsprProcess.StartInfo.FileName);
                this.AppendToLocalLog("StartProcessWithoutArgs(): qsprProcess.StartInfo.Arguments = " + this.qsprProcess.StartInfo.Arguments);
                this.qsprProcess.Start();
                this.qsprProcess.WaitForInputIdle();
                this.AppendToLocalLog("QSPR process started with qsprProcess.Id = " + this.qsprProcess.Id);
                if (null != this.qsprStartedDelegate)
                {
                    this.qsprStartedDelegate();
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("StartProcessWithoutArgs() failed: caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("StartProcessWithoutArgs(): okay");
            return true;
        }

        //
        // This is called when qspr.exe terminates
        //
        void qsprProcess_Exited(object sender, EventArgs e)
        {
            // Runs on a thread pool thread raised by Process when the process ends. ExitCode is
            // read from the same Process object that raised the event, which a restart may
            // already have replaced in qsprProcess.
            Process exitedProcess = (Process)sender;
            this.AppendToLocalLog("QSPR exited with error code "+exitedProcess.ExitCode.ToString());
            if (null != this.qsprExitedDelegate)
            {
               this.qsprExitedDelegate(this.instanceIdentifier, exitedProcess.ExitCode);
            }
        }

        //
        // This gets the remoting object
        //
        // Note - the qspr server is expected to already be running before this method is called, and
        //  to be accessing on the localhost (127.0.0.1).
        //
        bool ConnectToServer()
        {
            try
            {
                this.AppendToLocalLog("Connecting to server on port number " + this.portNumber.ToString());
                // Activator.GetObject only builds a remoting proxy and does not contact the
                // server; a wrong port or a dead server shows up first when VerifyConnection pings
                // it.
                this.qsprAutomation = (RemoteableObject)System.Activator.GetObject(typeof(RemoteableObject),
                                                                          "tcp://127.0.0.1:"+this.portNumber.ToString()+"/QSPRAutomationPlugin");
                if (null == this.qsprAutomation)
                {
                    this.AppendToLocalLog("ConnectToServer() failed: qsprAutomation == null");
                    return false;
                }

                // The connection is verified before the callback fields are set, so callbacks are
                // only wired to a server that answered with the expected process id.
                if (!this.VerifyConnection())
                {
                    this.AppendToLocalLog("ConnectToServer() failed: VerifyConnection() failed");
                    return false;
                }

                //
                // Set this field so the callback will be made
                //
               this.qsprAutomation.sendMessageFromQSPRDelegate = SendMessageFromQSPRShim.Wrap(new SendMessageFromQSPRDelegate(this.ProcessMessageFromQSPR));
               this.qsprAutomation.sendDebugMessageFromQSPRDelegate = SendDebugMessageFromQSPRShim.Wrap(new SendDebugMessageFromQSRPDelegate(this.ProcessDebugMessageFromQSPR));
               this.qsprAutomation.globalVariableModifiedDelegate = GlobalVaiablesModifiedShim.Wrap(new GlobalVaiablesModifiedDelegate(this.ProcessGlobalVariableModified)); 
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ConnectToServer(): caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);

                return false;
            }

            this.AppendToLocalLog("ConnectToServer(): okay");
            return true;
        }

        bool ConnectToServer(int tries, int delayBetweenTriesMs)
        {
            try
            {
                // Each attempt sleeps before connecting, so the first try already waits
                // delayBetweenTriesMs for the new process to open its server. With the defaults of
                // 10 tries and 3000 ms this is up to 30 seconds of sleeping, plus the ping retries
                // inside each attempt.
                for (int tryCount = 0; tryCount < tries; tryCount++)
                {

                    Thread.Sleep(delayBetweenTriesMs);
                    if (this.ConnectToServer())
                    {
                        this.AppendToLocalLog("ConnectToServer(" + tries.ToString() + ", " + delayBetweenTriesMs.ToString() + "): okay");
                        return true;
                    }
                    else
                    {
                        // A port clash ends the retries at once and clears the flag so the next
                        // start begins from a clean state.
                        if (portMisMatch)
                        {
                            portMisMatch = false;
                            return false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ConnectToServer(" + tries.ToString() + ", " + delayBetweenTriesMs.ToString() + "): caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
                return false;
            }
            this.AppendToLocalLog("ConnectToServer(" + tries.ToString() + ", " + delayBetweenTriesMs.ToString() + "): giving up");
            return false;
        }

        //
        // Appends to the local log
        //
        public void AppendToLocalLog(string message)
        {
            if (null != this.appendToLocalLogDelegate)
            {
                this.appendToLocalLogDelegate(this.instanceIdentifier, message);
            }
        }
       
        
        //
        // Processess a call back from the QSPR instance when a global value has been modified
        //
        void ProcessGlobalVariableModified(string gvName, string gvValue)
        {
            try
            {
                if (null != this.processGlobalVariablesModifiedDelegate)
                {
                    // A handler exception is logged and swallowed for the same reason.
                    this.processGlobalVariablesModifiedDelegate(this.instanceIdentifier, gvName,gvValue);
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ProcessGlobalVariableModified(): caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
            }
        }


        //
        // Call this function to start receiving printf like debug mesages from QSPR
        //
        public void SendQSPRDebugMessages()
        {
            // The same command key is sent with "True" or "False" text to start or stop the
            // stream; the result is ignored.
            this.SendSpecialMessageToQSPR(this.SEND_QSPR_DEBUG_MESSAGES, bool.TrueString);
         }
        //
        // Call this function to stop receiving printf like debug messages from QSPR
        //
        public void StopSendingQSPRDebugMessages()
        {
            this.SendSpecialMessageToQSPR(this.SEND_QSPR_DEBUG_MESSAGES, bool.FalseString);
        }                                                                                  

        //        
        // Process a call back from the QSPR instance when the debug printf like message has been passed     
        //
        void ProcessDebugMessageFromQSPR(string windowName, string text, int traceLevel)
        {
            try
            {
                if (null != this.processReceivedQSPRDebugMessageDelegate)
                {
                    // A handler exception is logged and swallowed, so the debug message stream is
                    // not interrupted.
                    this.processReceivedQSPRDebugMessageDelegate(this.instanceIdentifier, windowName, text, traceLevel);
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ProcessDebugMessageFromQSPR(): caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
            }
        }

        //
        // Processes a call back from the QSPR instance.
        //
        // Note that the message is xml serialized from a MSG_DATA struct on the qspr instance.
        //
        void ProcessMessageFromQSPR(string serializedMessage)
        {
            try
            {
                // Deserialization is skipped entirely when no handler is set, so malformed XML
                // then goes unnoticed.
                if (null != this.processReceivedQSPRMessageDelegate)
                {
                    //
                    // Deserialize the message.
                    //
                    XmlSerializer deserializer = new XmlSerializer(typeof(MsgData));
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // The message is parsed with DTD processing prohibited and no resolver, so
                    // external entities and DTD content in the XML are refused and cause an
                    // exception that is only logged.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    MsgData msgData = (MsgData)deserializer.Deserialize(XmlReader.Create(new StringReader(serializedMessage), readerSettings));
                    // Exceptions from the host handler are caught and logged so they do not travel
                    // back to the remote caller.
                    this.processReceivedQSPRMessageDelegate(this.instanceIdentifier, msgData);
                }
            }
            catch (Exception exception)
            {
                this.AppendToLocalLog("ProcessMessageFromQSPR(): caught exception:\r\nSource: " + exception.Source + "\r\nMessage: " + exception.Message);
            }
        }

        //
        // Gets the node notes for the given node name
        //
        //
        public string GetNodeNotes(string nodeName)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Node Notes", nodeName);

            // null is returned both when the call fails and when the reply is not a string.
            string notes = data as string;
            if (notes != null)
            {
                return notes;
            }
            return null;
        }

        //
        // Gets the node description for the given node name
        //
        public string GetNodeDescription(string nodeName)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Node Description", nodeName);

            string description = data as string;

            if (description != null)
            {
                return description;
            }
            return null;
        }

        //
        // Sync's the specified test 
        //
        public bool SyncTest(string testName)
        {
            return this.SendSpecialMessageToQSPR("Synchronize", testName);
        }


        //
        // Adds a dll path for the current QSPR insance.  Used to find test containers
        //
        public bool AddDllPath(string dllPath)
        {
            return this.SendSpecialMessageToQSPR("Add DLL Path", dllPath);
        }

        //
        // Enables or disables use of dll paths.  Use is enabled by default.
        //
        public bool EnableDllSearchPaths(int enable)
        {
            return this.SendSpecialMessageToQSPR("Enable DLL Paths", enable.ToString());
        }


        //
        // Adds a test container
        //
        public bool AddTestContainer(string containerPath, QTMTestTypes testType)
        {
            string args = containerPath;
            // Test types not listed leave args without a type suffix and are sent as "Add DLL"
            // with the path alone.
            switch (testType)
            {
                case QTMTestTypes.CTS_TEST:
                    args += ";CTSTest";
                    break;
                case QTMTestTypes.HIVE_TEST:
                    args += ";HiveTest";
                    break;
                case QTMTestTypes.SCRIPT_TEST:
                    args += ";ScriptTest";
                    break;
                case QTMTestTypes.LABVIEW_TEST:
                    args += ";LabVIEWTest";
                    break;
                case QTMTestTypes.DOTNET_TEST:
                    args += ";DotNetTest";
                    break;
            }

            //
            // Scripts are handled differently
            //
            if(testType == QTMTestTypes.SCRIPT_TEST)
            {
                return this.SendSpecialMessageToQSPR("Add Script", args);
            }
            return this.SendSpecialMessageToQSPR("Add DLL", args);
        }


        //
        // Gets the test index of the given test
        //
        public string GetTestIndex(string testName)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Test Index", testName);
            string returnMessage = data as string;
            return returnMessage;
        }

        //
        // Adds a new test to QSPR
        //
        public string AddTest(string realName, string newTestName, string destinationIndex, int position)
        {
            
                          string args = realName + ";" + newTestName + ";" + destinationIndex + ";" + position;
            object data = this.SendSpecialMessageToQSPRAndReceiveData("AddTest", args);
            string returnMessage = data as string;

            return returnMessage;
        }

        //
        // Creates a condition that compares a test parameter of a test in the tree
        //  with the given value.  Returns true if successful, false otherwise
        //
        public bool CreateConditionOnTestParam(string conditionName, int conditionType,
                                               string testName, string testIndex,
                                               string paramName, int statementType,
                                               int valueType, 
                                               object value)  
        {
            // value.ToString() throws on a null value before anything is sent.
            string args = String.Join(";", conditionName, conditionType.ToString(), testName, testIndex,
                                           paramName, statementType.ToString(), valueType.ToString(), value.ToString());
            return SendSpecialMessageToQSPR("Create Condition On Test Parameter", args);
        }

        //
        // Create a condition on the test result (Passed, Failed, Errored, Not Run, or Running)
        //  Returns true if successful, false otherwise.
        //
        public bool CreateConditionOnTestResult(string conditionName, int conditionType,
                                                string testName, string testIndex,
                                                int testResult)
        {
            string args = String.Join(";", conditionName, conditionType.ToString(), testName, 
                                           testIndex, testResult.ToString());

            return this.SendSpecialMessageToQSPR("Create Condition On Test Result", args);
        }

        //
        // Creates a condition that compaes a global variable value with the given
        //  value.  Returns true if succesfull, false otherwise
        //
        public bool CreateConditionOnGlobal(string conditionName, int conditionType,
                                            string testIndex, string globalName,
                                            int statementType, int valueType,
                                            object value)  
        {
            string args = String.Join(";", conditionName, conditionType.ToString(), testIndex, 
                                          globalName, statementType.ToString(), valueType.ToString(), value.ToString());
            
            return this.SendSpecialMessageToQSPR("Create Condition On Global Variable", args);
        }

        //
        // Sets a condition.  Returns true if successful, false otherwise
        //
        public bool SetCondition(string testIndex, int conditionType, 
                                 string formula,  int runCondition,
                                 int action, string branchToTestName)
        {
            string args = String.Join(";", testIndex, conditionType.ToString(), 
                               formula, runCondition.ToString(), action.ToString(), branchToTestName);

            return this.SendSpecialMessageToQSPR("Set Test Condition", args);
        }


        //
        // Sets a test condition as active or not active.  Returns true if successful,
        //  false otherwise
        //
        public bool SetConditionActive(string testIndex, int conditionType, int conditionActive)
        {
            string args = String.Join(";", testIndex, conditionType.ToString(), conditionActive.ToString());

            return this.SendSpecialMessageToQSPR("Set Test Condition Active", args);
        }


        //
        // Sets the test property
        //
        public bool SetTestProperty(string testIndex, string propertyName, object value)
        {
            // A null value throws before sending and is not caught.
            string args = String.Join(";", testIndex, propertyName, value.ToString());

            return this.SendSpecialMessageToQSPR("Set Test Property", args);
        }

        //
        // Export the attributes of the test to a text file, returns true if exporting the test is successful
        //
        public bool ExportToTextFile( string testIndex, string filePath, int includeProperties,
                                                            int includeParameters, int includeGlobalVals,
                                                            int includeNotes, int includeLoop)
        {
            string args = String.Join(";", testIndex, filePath, includeProperties.ToString(), includeParameters.ToString(),
                                           includeGlobalVals.ToString(), includeNotes.ToString(), includeLoop.ToString());
            return SendSpecialMessageToQSPR("Export Node to Text File", args);
        }

        //
        // Adds a new scripting parameter
        //
        public bool AddScriptParameter(string scriptTestName, string parameterName, int ioType,
                                       int dataType, string value, string unit, string description,
                                       string lowerLimit, string upperLimit)
        {
            string args = String.Join(";", scriptTestName, parameterName, ioType.ToString(), dataType.ToString(),
                                           value, unit, description, lowerLimit, upperLimit);

            return this.SendSpecialMessageToQSPR("Add Script Parameter", args);
        }


        //
        // Enables regex support
        //
        public bool EnableRegexSupport(int enable)
        {
            return this.SendSpecialMessageToQSPR("Enable Regular Expression Support", enable.ToString());
        }

        //
        // Registers the tree (If not already registered)
        //
        internal bool RegisterTree(string serverName, string databaseName, int registerWithoutDB)
        {
            string args = String.Join(";", serverName, databaseName, registerWithoutDB.ToString());
            return this.SendSpecialMessageToQSPR("RegisterTree", args);
        }

        //
        // Sets the upper and lower Test Limits for a given test, paramType and paramName
        //
        internal bool SetParameterLimits(string TestName, string ParamName, string LowerLimit, string UpperLimit)
        {
            string args = String.Join(";", TestName, ParamName, LowerLimit, UpperLimit);
            return this.SendSpecialMessageToQSPR("Set Parameter Limits", args);
        }

        //
        // Gets the version string of the QSPR instance
        //
        internal string GetVersion()
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Version", "");
            string version = data as string;
            // Returns "" instead of null when no string came back, including after a failed call.
            if (version != null)
                return version;
            return "";
        }

        //
        // Save a QSPR 2 Test tree as a QSPR Test tree
        //
        internal bool SaveAsQSPRFormat(string treeFilePath)
        {
            return this.SendSpecialMessageToQSPR("Save As QSPR Format", treeFilePath);
        }

        //
        // Get the test parameter value of the test
        //
        internal object  GetTestParameterValue(string paramName, string testIndex, int convertToString)
        {
           
            // convertToString is sent as its integer text.
            string args = paramName + ";" + testIndex + ";" + convertToString;
            return this.SendSpecialMessageToQSPRAndReceiveData("Get Test Parameter Value", args);
        }

        //
        // Get the test property value of the test
        //
        internal object GetTestPropertyValue(string propertyName, string testIndex, int convertToString)
        {

            string args = propertyName + ";" + testIndex + ";" + convertToString;
            return this.SendSpecialMessageToQSPRAndReceiveData("Get Test Property Value", args);
        }
        
        //
        // Returns the next node given a type
        //
        internal string GetNode(string testIndex, NextNodePosition position)
        {
            // The position goes out as the enum's integer value, not its name.
            string args = testIndex + ";" + (int)position;
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Next Node", args);
            string returnMessage = data as string;
            return returnMessage;
        }


        //
        // Returns a Test Param Limit
        //
        internal String GetTestParamLimit(string testIndex, string paramName, int limitType)
        {
           string args = String.Join(";",testIndex, paramName, limitType.ToString());
           object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Parameter Limit", args);

            string returnMessage = data as string;
            return returnMessage;
           
        }

        //
        // Returns a Test Param Units
        //
        internal string GetTestParamUnits(string testIndex, string paramName)
        {
           string args = String.Join(";", testIndex, paramName);
           object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Parameter Units", args);

           string returnMessage = data as string;
           return returnMessage;
           
        }

        //
        // Returns true or false if a node is a folder
        //
        internal int IsFolder(string testIndex)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Is Node Folder", testIndex);
            int returnMessage = -1;
            // A reply that does not parse as an integer keeps -1, for no valid answer. A null reply
            // throws on ToString.
            if (!int.TryParse(data.ToString(), out returnMessage))
            {
                returnMessage = -1;
            }
            return returnMessage;
        }

        //
        // Sets Test parameter units
        //
        internal bool SetTestParamUnits(string testIndex, string paramName, string units)
        {
            string args =  String.Join(";", testIndex, paramName, units);
           
            return this.SendSpecialMessageToQSPR("Set Parameter Units", args);
        }

        //
        // Sets test parameter limits
        //
        internal bool SetTestParamLimit(string testIndex, string paramName, string limitValue, int limitType)
        {
            string args = String.Join(";", testIndex, paramName, limitValue, limitType.ToString());

            return this.SendSpecialMessageToQSPR("Set Parameter Limit", args);
        }

        //
        // Waits qspr2 to so that any modifiacations (renaming,deleting ,re prioritizing) of nodes on the tree are complete
        //  Returns -true if tree modification are complete otherwise it returns false
        //
        internal bool ErrorsExist()
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Errors Exist", "");
            // Throws if the reply is not "True" or "False"; no failure is caught here.
            bool returnMessage = bool.Parse(data as string);
            return returnMessage;
        }

        //
        // Sets the errors exist flag to a new value
        //
        internal bool SetErrorsExist(int value)
        {
            return this.SendSpecialMessageToQSPR("Set Errors Exist", value.ToString());
        }

        //
        // Gets the checked state of a test
        //
        internal int GetTestChecked(string testIndex)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Test Checked", testIndex);
            // int.Parse throws on a reply that is not an integer, including the object returned
            // after a failed call; nothing here catches it.
            return int.Parse(data.ToString());
        }

        //
        // Sets the checked state of a test
        //
        internal bool SetTestChecked(string testIndex, int value)
        {
            string args = String.Join(";", testIndex, value.ToString());
            return this.SendSpecialMessageToQSPR("Set Test Checked", args);
        }

        //
        // Get the parent node of a particular test
        //
        internal string GetParentNode(string testIndex)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Parent Node", testIndex);
            string returnMessage = data as string;
            return returnMessage;
        }




        //
        // Enables a combination row
        //
        internal bool EnableLoopRow(string testName, int rowID, bool enableRow, bool isTestIndex)
        {
            string args = String.Join(";", testName, rowID.ToString(), enableRow.ToString(), isTestIndex.ToString());
            return this.SendSpecialMessageToQSPR("Enable Loop Row", args);
        }

        //
        // Gets loop name
        //
        internal string GetLoopNames(string testIndex)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Loop Names", testIndex);
            string returnMessage = data as string;
            return returnMessage;
        }

        //
        // Gets the rows enabled
        //
        internal string GetLoopRowsEnabled(string testIndex)
        {
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Loop Rows Enabled", testIndex);
            string returnMessage = data as string;
            return returnMessage;
        }

        //
        // Gets the param looped test name
        //
        internal string GetParamLoopedTestName(string testIndex, string loopName)
        {
            string args = String.Join(";", testIndex, loopName);
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Param Looped Test Name", args);
            string returnMessage = data as string;
            return returnMessage;
        }

        //
        //Gets the LoopPAram Name,
        internal string GetLoopParamName(string testIndex, string loopName)
        {
            string args = String.Join(";", testIndex, loopName);
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Get Loop Param Name", args);
            string returnMessage = data as string;
            return returnMessage;
        }

        //
        //Runs the test given the name of a test tree.
        //
        internal bool RunTest(string testName)
        {
            return this.SendSpecialMessageToQSPR("Run Test", testName);
        }

        //
        //Copies the test from one test tree to another. It should work from one test tree to itself
        //
        internal string CopyTest(string DestinationFolder, string newTestName, string currTestIndex, int position)
        {
            string args = DestinationFolder + ";" + newTestName + ";" + currTestIndex + ";" + position;
            object data = this.SendSpecialMessageToQSPRAndReceiveData("Copy", args);
            string returnMessage = data as string;
            return returnMessage;
        }

        // Sets the name value of the global variable in the 
        internal bool SetTestParamGv(string message, string testIndex, string ParamName, string GvName)
        {
            string args = String.Join(";",testIndex, ParamName, GvName);
            // The caller supplies the command name itself; only the three fields are joined here.
            return this.SendSpecialMessageToQSPR(message, args);
        }

        /// <summary>
        /// Values follow the Win32 ShowWindow command numbers, 0 to 11.
        /// </summary>
        private enum WindowShowStyle : int
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            Maximize = 3,
            ShowNormalNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActivate = 7,
            ShowNoActivate = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimized = 11,
        }

    }

  
}
