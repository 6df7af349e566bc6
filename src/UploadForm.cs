/*
 * Downloads one update package over FTP and runs it, in a small window that shows status text and
 * progress. On load, the form parses bracketed command-line arguments (update file name, apps to
 * relaunch, named mutexes to hold, language), reads and validates a local config, and starts a
 * background thread. That thread downloads, installs and finishes. It writes status text and
 * progress into shared fields and posts OnUpdate to the UI thread with BeginInvoke, and OnUpdate
 * ends the message loop once the finished flag is set. Dispose stops the thread and the transfer,
 * releases the held mutexes and then starts the listed apps again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using MPhoto.Utilities;
using MPhoto.Files;

namespace UpdateManager
{
    public class UpdateManager : Form
    {
        #region Consts

        /// <summary>
        /// Argument prefixes that must appear at index 0 of a trimmed bracketed argument; each is
        /// three characters long, which is why RetrieveCmdData skips anything shorter than 3.
        /// </summary>
        private string STR_UPDATE_IDENTIFIER = "f%:";
        private string STR_REFERENCE_IDENTIFIER = "a%:";
        private string STR_LANG_IDENTIFIER = "l%:";
        /// <summary>
        /// Relative folder name that DownloadFile turns into a full path with Path.GetFullPath, so
        /// it lands under whatever the current directory is at download time (Load calls
        /// FileSupport.ResolveWorkingDir before the thread starts).
        /// </summary>
        private string DOWNLOAD_DIR = "Update Downloads";

        /// <summary>
        /// CFG_ONE_SEC is in milliseconds; CFG_ONE_MINUTE is used by RunFile as a count of
        /// one-second polls, not as a time span; CFG_TWENTY_SECONDS is in seconds.
        /// </summary>
        private const int CFG_ONE_SEC = 1000;
        private const int CFG_ONE_MINUTE = 60;
        private const int CFG_TWENTY_SECONDS = 20;

        #endregion
      
        #region Members

        /// <summary>
        /// Filled from a%: arguments; every entry, duplicates included, is started by RunMainApps
        /// during Dispose.
        /// </summary>
        private List<string> MainAppsToRun = new List<string>();
        /// <summary>
        /// Mutexes opened with initial ownership requested; they are held until CloseSingletons
        /// closes them.
        /// </summary>
        private List<System.Threading.Mutex> MainAppsSingleton = new List<System.Threading.Mutex>();
        private string m_UpdateToDownload = string.Empty;
        private string m_CurrentLanguage = "english";

        private System.ComponentModel.IContainer components;
        private Button m_CancelButton;
        private ProgressBar m_ProgressBar;
        private Label m_StatusLabel;
        /// <summary>
        /// Status, progress and finish flag are written by the update thread and read by OnUpdate
        /// on the UI thread; they are the only channel between the two.
        /// </summary>
        private int m_UpdateProgress;
        private string m_UpdateStatus = string.Empty;
        private bool m_Finished = false;
        private FTPSettings m_FtpSettings;
        private Thread m_UpdateThread;
        private FTPAgent m_DownloadAgent;
        private UpdateManagerConfig m_UpdateManagerCfg;

        #endregion

        #region Operations

        /// <summary>
        /// Private, so instances come only from RunUpdate.
        /// </summary>
        private UpdateManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order matters: the worker and the transfer are stopped first, then the mutex handles
        /// are closed, and only after that are the apps relaunched, so those names are no longer
        /// held by this process when the apps start.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((m_UpdateThread != null) && 
                (m_UpdateThread.IsAlive))
            {
                m_UpdateThread.Abort();
            }

            if (m_DownloadAgent != null)
            {
                m_DownloadAgent.StopTransfering();
            }

            CloseSingletons();
            RunMainApps();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Joins all arguments after the executable with single spaces and splits on '['. For
        /// example, [f%:pkg.exe] [a%:App.exe|AppLock] gives "", "f%:pkg.exe] " and
        /// "a%:App.exe|AppLock]". Each piece is trimmed of ']' and spaces at both ends. Returns
        /// true only when an f%: value was found.
        /// </summary>
        private bool RetrieveCmdData()
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length < 2)
            {
                return false;
            }

            string StitchedArgs = string.Empty;
            for (int i = 1; i < args.Length; ++i)
            {
                StitchedArgs += " " + args[i];
            }

            string[] ArgParts = StitchedArgs.Split('[');                                                                    
            foreach (string s in ArgParts)
            {
                string curArg = s;

                int n = curArg.IndexOf(']');
                // Pieces with no ']', such as any text before the first '[', are ignored.
                if (n == -1) continue;

                curArg = curArg.Trim(']', ' ');
                // A bare prefix like "f%:" is exactly 3 characters, so it passes this check and
                // yields an empty value.
                if (curArg.Length < 3) continue;

                if (curArg.IndexOf(STR_UPDATE_IDENTIFIER) == 0)
                {
                    curArg = curArg.Substring(STR_UPDATE_IDENTIFIER.Length);
                    // A later f%: argument overwrites an earlier one.
                    m_UpdateToDownload = curArg;
                }
                else if (curArg.IndexOf(STR_REFERENCE_IDENTIFIER) == 0)
                {
                    curArg = curArg.Substring(STR_REFERENCE_IDENTIFIER.Length);
                    string[] ApplicationInfo = curArg.Split('|');
                    // Needs exactly one '|'. "App.exe|" adds only the app, "|AppLock" adds only
                    // the mutex, and a value without '|' or with two of them is ignored entirely.
                    if (ApplicationInfo.Length == 2)
                    {
                        if (ApplicationInfo[0] != string.Empty)
                        {
                            AddMainApp(ApplicationInfo[0]);
                        }

                        if (ApplicationInfo[1] != string.Empty)
                        {
                            AddSingleton(ApplicationInfo[1]);
                        }
                    }
                }
                else if (curArg.IndexOf(STR_LANG_IDENTIFIER) == 0)
                {
                    curArg = curArg.Substring(STR_LANG_IDENTIFIER.Length);
                    m_CurrentLanguage = curArg;
                }
            }

            if (m_UpdateToDownload == string.Empty)
            {
                return false;
            }

            return true;
        }

        private void AddMainApp(string AppName)
        {
            AppName = AppName.Trim();
            if (AppName == string.Empty)
            {
                return;
            }

            // Replace .vshost.exe with .exe
            AppName = AppName.Replace(".vshost.exe", ".exe");

            // No duplicate check; the same path given twice is started twice.
            MainAppsToRun.Add(AppName);
        }

        private void AddSingleton(string SingletonName)
        {
            SingletonName = SingletonName.Trim();
            if (SingletonName == string.Empty)
            {
                return;
            }

            System.Threading.Mutex mHandle = null;
            try
            {
                // Requesting initial ownership only grants it if this call creates the mutex; if
                // the name already exists, the handle is still kept, but it is not owned. Any
                // exception drops the name silently.
                mHandle = new System.Threading.Mutex(true, SingletonName);
            }
            catch (Exception)
            {
                return;
            }

            MainAppsSingleton.Add(mHandle);
        }

        /// <summary>
        /// Called from the update thread before installing and again from Dispose; after the first
        /// call the list is empty, so the second call does nothing.
        /// </summary>
        private void CloseSingletons()
        {
            while (MainAppsSingleton.Count > 0)
            {
                MainAppsSingleton[0].Close();
                MainAppsSingleton.RemoveAt(0);
            }
        }

        /// <summary>
        /// Each start is attempted independently; a failure is swallowed so the remaining apps
        /// still run.
        /// </summary>
        private void RunMainApps()
        { 
            for (int i = 0; i < MainAppsToRun.Count; ++i)
            {
                try
                {
                    System.Diagnostics.Process.Start(MainAppsToRun[i]);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Blocks until the form's message loop ends, either through OnUpdate when finished or on a
        /// failed Load.
        /// </summary>
        internal static void RunUpdate()
        {
            Application.Run(new UpdateManager());
        }

        /// <summary>
        /// Runs on the UI thread. An empty status leaves the label as it is. Progress values sent
        /// by this class stay within 1 to 100, which fits the bar's default 0 to 100 range.
        /// </summary>
        private void OnUpdate()
        {
            if (m_UpdateStatus != string.Empty)
            {
                m_StatusLabel.Text = m_UpdateStatus;
            }
            m_ProgressBar.Value = m_UpdateProgress;

            if (m_Finished)
            {
                // Ends Application.Run in RunUpdate, which is how every path of the update thread
                // closes the window.
                Application.ExitThread();
            }
        }

        #endregion
      
        #region Events

        /// <summary>
        /// Any user close, including the Cancel button, asks for confirmation; answering No cancels
        /// the close and the update keeps running.
        /// </summary>
        private void UpdateManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The next line will show the message box.
            
            DialogResult result = CultureSupport.ShowMessageBox(
                                      ApplicationTexts.Global.Text(ApplicationTexts.ID.CANCEL_UPLOAD_TITLE),
                                      ApplicationTexts.Global.Text(ApplicationTexts.ID.CANCEL_UPLOAD_QUESTION),
                                      MessageBoxButtons.YesNo);
            if (result == DialogResult.No)
            {
                e.Cancel = true;
            }
        }

        private void m_CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stops at the first failure among argument parsing, config read and config validation. It
        /// shows the error text if there is one and exits the message loop without starting the
        /// worker.
        /// </summary>
        private void UpdateManager_Load(object sender, EventArgs e)
        {
            bool Continue = RetrieveCmdData();
            string Error = string.Empty;

            if (Continue == true)
            {
                m_UpdateManagerCfg = new UpdateManagerConfig();
                Continue = m_UpdateManagerCfg.ReadLocalConfig();
                if (Continue == true)
                {
                    Continue = m_UpdateManagerCfg.ValidateConfig();
                    if (Continue == false)
                    {
                        Error = m_UpdateManagerCfg.GetLastError();
                    }
                }
                else
                {
                    Error = m_UpdateManagerCfg.GetLastError();
                }
            }
            else
            {
                Error = "Wrong Command line arguments recieved";
            }

            if (Continue == false)
            {
                if (string.IsNullOrEmpty(Error) == false)
                    System.Windows.Forms.MessageBox.Show(Error, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                WindowState = FormWindowState.Minimized;
                Application.ExitThread();
                return;
            }

            SetLanguage();
            
            FileSupport.ResolveWorkingDir();

            m_FtpSettings = m_UpdateManagerCfg.GetFTPSettings();
            // Forces a single transfer thread whatever the config says.
            m_FtpSettings.NumOfThreads = 1;
            m_DownloadAgent = new MPhoto.Utilities.FTPAgent(m_FtpSettings);

            // Start the Update thread
            m_UpdateThread = new System.Threading.Thread(UpdateThreadFunc);
            // As a background thread it cannot keep the process alive once the UI thread has
            // ended.
            m_UpdateThread.IsBackground = true;
            m_UpdateThread.Start();
        }

        /// <summary>
        /// If the language files fail to load, the form keeps the designer's default texts.
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                MPRAppTexts.Init(Path.Combine(Application.StartupPath, "Lang"), m_CurrentLanguage);
            }
            catch (Exception)
            {
                return;
            }

            Text = ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_TITLE);
            m_StatusLabel.Text = ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_STATUS);
            m_CancelButton.Text = ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_CANCEL);
        }

        #endregion

        #region Thread for download and update process

        /// <summary>
        /// Progress goes 1 (init), 2 (download start), 2 to 80 while downloading, 80 (install), 90
        /// (finish) and 100 on any end message. Every failure path returns through SendEndMessage,
        /// which also closes the window.
        /// </summary>
        private void UpdateThreadFunc()
        {
            // NOTE: This thread does not have any global locks at this given point, hence it may
            // be safely aborted at any given point.

            System.Threading.Thread.Sleep(500);
            SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_INIT), 1);

            if (m_UpdateToDownload == string.Empty)
            {
                SendEndMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_NO_UPDATE));
                return;
            }

            SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD), 2);

            System.Threading.Thread.Sleep(500);

            string DownloadedFile = DownloadFile(m_UpdateToDownload, DOWNLOAD_DIR);

            if (DownloadedFile == string.Empty)
            {
                SendEndMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_NO_DOWNLOAD));
                return;
            }

            SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_INSTALL), 80);

            // The mutexes are released before the downloaded file is started, so their names are
            // free while it runs.
            CloseSingletons();

            System.Threading.Thread.Sleep(1500);

            // Run the Update
            EnterCriticalSection();

            string Error = RunFile(DownloadedFile);

            if (Error != string.Empty)
            {
                SendEndMessage(Error);
                return;
            }

            ExitCriticalSection();

            SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_FINISH), 90);

            System.Threading.Thread.Sleep(CFG_ONE_SEC);

            SendEndMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DONE));
        }

        /// <summary>
        /// Starts the file in the current directory and polls its exit once per second. The counter
        /// counts consecutive unresponsive polls and goes back to 60 whenever the process responds;
        /// for example, 59 unresponsive polls followed by one responsive poll resets it to 60. An
        /// error text is returned only when the start throws or gives no process.
        /// </summary>
        private string RunFile(string FileToProcess)
        {
            System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo(FileToProcess);
            pi.WorkingDirectory = System.IO.Directory.GetCurrentDirectory();

            System.Diagnostics.Process HandleToExe = null; 			
            try
            {
                HandleToExe = System.Diagnostics.Process.Start(pi);
            }
            catch
            {
                return ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_FAIL_TO_RUN);
            }

            if (HandleToExe == null)
            {
                return ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_FAIL_TO_RUN);
            }

            int HandleToExeNotRespondingCounter = CFG_ONE_MINUTE;
            int CurrentCounter = HandleToExeNotRespondingCounter;

            while (false == HandleToExe.WaitForExit(CFG_ONE_SEC))
            {
                if (false == HandleToExe.Responding)
                {
                    --CurrentCounter;

                    // After 60 unresponsive polls in a row, the method stops waiting and reports
                    // success while the process may still be running.
                    if (CurrentCounter <= 0)
                    {
                        // Don't report error yet - the running process might not respond at the
                        // end of the process
                        return string.Empty;
                    }
                }
                else
                {
                    // Reset counter
                    CurrentCounter = HandleToExeNotRespondingCounter;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Starts the transfer and polls the agent every 300 ms. The loop leaves only once the
        /// agent is idle with Completed set; idle-and-incomplete and stalled transfers are both
        /// restarted rather than abandoned.
        /// </summary>
        private string DownloadFile(string FileName, string Directory)
        {
            DateTime TransferStartTime = DateTime.Now;
            
            Directory = Path.GetFullPath(Directory);
            string DownloadedFile = Path.Combine(Directory, FileName);

            m_DownloadAgent.StartTransfering(FileName, DownloadedFile, 0, false, true);

            SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD_START), 2);

            bool Finished = false;
            DateTime LastProgressTime = DateTime.Now;
            ulong LastBytesCompleted = 0;

            while (false == Finished)
            {
                if (false == m_DownloadAgent.IsRunning)
                {
                    if (m_DownloadAgent.Completed == true)
                    {
                        Finished = true;
                    }
                    else if (DateTime.Compare(DateTime.Now, m_DownloadAgent.TimeTransferStarted.AddSeconds(CFG_TWENTY_SECONDS)) > 0)
                    {
                        // Try to keep process alive
                        SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD_START) + " : " + 
                            ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD_NO_RESPONSE), -1);
                        m_DownloadAgent.StartTransfering(FileName, DownloadedFile, 0, false, true);
                    }
                    else if (m_DownloadAgent.Status == string.Empty)
                    {
                        SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD_START),
                                        GetDownloadPercentage(m_DownloadAgent.BytesCompleted, m_DownloadAgent.FileSize));
                    }
                    else
                    {
                        SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD_START) + " : " +
                                        m_DownloadAgent.Status,
                                       GetDownloadPercentage(m_DownloadAgent.BytesCompleted, m_DownloadAgent.FileSize));
                    }
                }
                // Check if there any progress - if not, for too long, restart the transfer
                else if (LastBytesCompleted == m_DownloadAgent.BytesCompleted)
                {
                    // Running, but no new bytes for over 20 seconds since the last change: the
                    // baseline is reset and the transfer restarted, so another restart needs a
                    // further 20 silent seconds.
                    if (DateTime.Compare(DateTime.Now, LastProgressTime.AddSeconds(CFG_TWENTY_SECONDS)) > 0) // no response for 20 seconds
                    {
                        // Update the last progress and its time
                        LastBytesCompleted = m_DownloadAgent.BytesCompleted;
                        LastProgressTime = DateTime.Now;

                        // Retry transfer
                        m_DownloadAgent.StartTransfering(FileName, DownloadedFile, 0, false, true);

                        if (DateTime.Compare(DateTime.Now, TransferStartTime.AddMinutes(1)) > 0)
                        {
                            TransferStartTime = DateTime.Now;
                        }
                    }
                }
                else
                {
                    // Update the last progress and its time
                    LastBytesCompleted = m_DownloadAgent.BytesCompleted;
                    LastProgressTime = DateTime.Now;

                    // Update screen
                    SendMessage(ApplicationTexts.Global.Text(ApplicationTexts.ID.UPDATE_BOX_DOWNLOAD_START),
                                    GetDownloadPercentage(m_DownloadAgent.BytesCompleted, m_DownloadAgent.FileSize));
                }

                // Sleep for 300 ms
                System.Threading.Thread.Sleep(300);
            }

            // Check if the file was actually created
			if (false == File.Exists(DownloadedFile))
            {
                return string.Empty;
            }

            return DownloadedFile;
        }

        /// <summary>
        /// Maps the transfer onto the 2 to 80 part of the bar: the value from RawToPercentage is
        /// scaled by 80/100, raised by 2 and capped at 80. For example, 50 gives 50*80/100+2 = 42,
        /// and 100 gives 82, which is capped to 80.
        /// </summary>
        private int GetDownloadPercentage(ulong BytesCompleted, ulong FileSize)
        {
            const int CFG_START_POINT = 2;
            const int CFG_END_POINT = 80;
            const int CFG_PERCENTAGE_COUNT = 100;
            // if file size is 0, the other thread may have not fetch the file info - return minimum percentage
            if (FileSize == 0)
            {
                // A size of 0 also avoids dividing by zero in the percentage.
                return CFG_START_POINT;
            }

            float Val = FTPAgent.RawToPercentage(BytesCompleted, FileSize);
            Val = (Val * CFG_END_POINT) / CFG_PERCENTAGE_COUNT;
            Val = Val + CFG_START_POINT;

            if (Val > CFG_END_POINT)
            {
                Val = CFG_END_POINT;
            }

            return (int)Val;
        }

        /// <summary>
        /// Runs on the update thread. It shows the final text at 100, keeps the window up for 3
        /// seconds so the text can be read, then sets the finished flag and posts again so OnUpdate
        /// exits the loop.
        /// </summary>
        private void SendEndMessage(string Message)
        {
            // Setting the new values
            m_UpdateStatus = Message;
            m_UpdateProgress = 100;

            // Delay the end for a few seconds before killing the window
            BeginInvoke(new System.Threading.ThreadStart(OnUpdate));
            System.Threading.Thread.Sleep(3000);            

            m_Finished = true;

            // Message the window
            BeginInvoke(new System.Threading.ThreadStart(OnUpdate));
        }

        /// <summary>
        /// An empty message keeps the current status and a progress of -1 keeps the current bar
        /// value. BeginInvoke returns at once, so the worker does not wait for the UI.
        /// </summary>
        private void SendMessage(string Message, int progress)
        {
            // Setting the new values
            if (Message != string.Empty)
            {
                m_UpdateStatus = Message;
            }

            if (progress != -1)
            {
                m_UpdateProgress = progress;
            }

            // Message the window
            BeginInvoke(new System.Threading.ThreadStart(OnUpdate));
        }

        /// <summary>
        /// Invoke waits until the UI thread has hidden the form; any exception, such as a form with
        /// no handle, is swallowed.
        /// </summary>
        private void EnterCriticalSection()
        {
            try
            {
                Invoke(new System.Threading.ThreadStart(Hide));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the form again and raises it above other windows, waiting for the UI thread each
        /// time and swallowing exceptions.
        /// </summary>
        private void ExitCriticalSection()
        { 
            // Make the form top most again
            try
            {
                Invoke(new System.Threading.ThreadStart(Show));
                Invoke(new System.Threading.ThreadStart(BringToFront));
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region UI Auto Generated Code

        /// <summary>
        /// Designer layout; SetLanguage later replaces the title, label and button texts when the
        /// language files load.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_StatusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.Location = new System.Drawing.Point(126, 50);
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.Size = new System.Drawing.Size(159, 23);
            this.m_CancelButton.TabIndex = 0;
            this.m_CancelButton.Text = "Cancel";
            this.m_CancelButton.UseVisualStyleBackColor = true;
            this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
            // 
            // m_ProgressBar
            // 
            this.m_ProgressBar.Location = new System.Drawing.Point(12, 28);
            this.m_ProgressBar.Name = "m_ProgressBar";
            this.m_ProgressBar.Size = new System.Drawing.Size(389, 16);
            this.m_ProgressBar.TabIndex = 1;
            // 
            // m_StatusLabel
            // 
            this.m_StatusLabel.Location = new System.Drawing.Point(12, 9);
            this.m_StatusLabel.Name = "m_StatusLabel";
            this.m_StatusLabel.Size = new System.Drawing.Size(389, 16);
            this.m_StatusLabel.TabIndex = 2;
            this.m_StatusLabel.Text = "Starting";
            this.m_StatusLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // UploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(413, 80);
            this.Controls.Add(this.m_StatusLabel);
            this.Controls.Add(this.m_ProgressBar);
            this.Controls.Add(this.m_CancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "UpdateManager";
            this.Text = "Album Maker Update";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateManager_FormClosing);
            this.Load += new System.EventHandler(this.UpdateManager_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
