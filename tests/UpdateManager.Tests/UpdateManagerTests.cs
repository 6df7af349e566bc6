/*
 * End-to-end tests. Each test builds a fresh temporary tree: a Program folder holding the built
 * executable, its config and the English texts; a Caller folder the program is started from; and
 * an Ftp folder served by pyftpdlib with the marker program as Setup.exe. The constructor writes a
 * free port into the config and waits for the server to log its start. Each test then runs the
 * executable with bracketed arguments, watches and clicks windows by name through xdotool, and
 * checks the ".ran" marker files. Dispose kills both processes and deletes the tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace UpdateManager.Tests
{
    // Runs the built UpdateManager.exe as a main application would, on the X display of the test run (xvfb-run),
    // against Debian's pyftpdlib on 127.0.0.1, and reads and clicks its windows with xdotool.
    public class UpdateManagerTests : IDisposable
    {
        #region Members

        /// <summary>
        /// A new GUID per instance gives each test its own files, since xUnit builds one instance
        /// per test.
        /// </summary>
        private string m_Root = Path.Combine(Path.GetTempPath(), "UpdateManagerTests-" + Guid.NewGuid().ToString("N"));
        private string m_ProgramDir;
        private string m_CallerDir;
        private string m_FtpDir;
        private string m_MainApp;
        private List<string> m_FtpLog = new List<string>();
        private Process m_FtpServer;
        private Process m_Program;

        #endregion

        #region Set up

        public UpdateManagerTests()
        {
            string BuildDir = AppDomain.CurrentDomain.BaseDirectory;
            // Creates Program and Program/Lang at once; Parent yields the Program folder.
            m_ProgramDir = Directory.CreateDirectory(Path.Combine(m_Root, "Program", "Lang")).Parent.FullName;
            m_CallerDir = Directory.CreateDirectory(Path.Combine(m_Root, "Caller")).FullName;
            m_FtpDir = Directory.CreateDirectory(Path.Combine(m_Root, "Ftp")).FullName;
            foreach (string Name in new string[] { "UpdateManager.exe", "UpdateManager.exe.config", Path.Combine("Lang", "english.txt") })
            {
                File.Copy(Path.Combine(BuildDir, Name), Path.Combine(m_ProgramDir, Name));
            }

            // The same small program stands for the installer on the server and for the main application
            File.Copy(Path.Combine(BuildDir, "Marker.exe"), Path.Combine(m_FtpDir, "Setup.exe"));
            m_MainApp = Path.Combine(m_ProgramDir, "MainApp.exe");
            File.Copy(Path.Combine(BuildDir, "Marker.exe"), m_MainApp);

            // Port 0 lets the system pick a free port; the listener is stopped again so the FTP
            // server can bind that port.
            TcpListener FreePort = new TcpListener(IPAddress.Loopback, 0);
            FreePort.Start();
            int Port = ((IPEndPoint)FreePort.LocalEndpoint).Port;
            FreePort.Stop();
            SetSetting("FtpPort", Port.ToString());

            m_FtpServer = Start("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -d \"" + m_FtpDir + "\" -u update -P update", m_Root);
            // The FTP server logs to stderr. The handler runs on another thread, so the list is
            // locked here and in CountFtpLog.
            m_FtpServer.ErrorDataReceived += (Sender, e) => { lock (m_FtpLog) { m_FtpLog.Add(e.Data); } };
            m_FtpServer.BeginErrorReadLine();
            // Exactly one start line must appear within 10 seconds before any test runs.
            Assert.True(WaitFor(() => CountFtpLog("starting FTP server") == 1, 10));
        }

        public void Dispose()
        {
            // A test that failed early may leave the program running; killing it ends its hold on
            // the temporary tree.
            if ((m_Program != null) && (m_Program.HasExited == false))
            {
                m_Program.Kill();
            }
            m_FtpServer.Kill();
            m_FtpServer.WaitForExit();
            Directory.Delete(m_Root, true);
        }

        #endregion

        #region Tests

        [Fact]
        public void Update_IsDownloadedAndRunThenTheMainAppStartsAgain()
        {
            // Passes the update file, the main application to start afterwards (before the "|")
            // and the language.
            StartProgram("[f%:Setup.exe]", "[a%:" + m_MainApp + "|MainAppSingleton]", "[l%:english]");

            // english.txt's UPDATE_BOX_DONE in the status
            Assert.True(WaitForWindow("The update is done", 60));
            WaitForEnd();
            // The download lands under the program's folder, not the caller's, so the change of
            // working folder took effect.
            Assert.True(File.Exists(Path.Combine(m_ProgramDir, "Update Downloads", "Setup.exe")));
            Assert.True(File.Exists(Path.Combine(m_ProgramDir, "Setup.exe.ran")));
            Assert.True(WaitFor(() => File.Exists(Path.Combine(m_ProgramDir, "MainApp.exe.ran")), 10));
        }

        [Fact]
        public void CommandLine_WithoutUpdateFile_ShowsErrorAndEnds()
        {
            StartProgram("[a%:" + m_MainApp + "|]");

            CloseErrorBox();
            WaitForEnd();
            // No login in the FTP log shows the program ended before connecting.
            Assert.Equal(0, CountFtpLog("logged in"));
            // The settings were not reached, nor the change to the program's folder
            Assert.True(WaitFor(() => File.Exists(Path.Combine(m_CallerDir, "MainApp.exe.ran")), 10));
        }

        [Theory]
        [InlineData("FtpPassword", null)]
        [InlineData("FtpPort", "21x")]
        public void Settings_MissingOrWrongValue_ShowsErrorAndEnds(string Key, string Value)
        {
            // A null value removes the key; "21x" is not a number.
            SetSetting(Key, Value);
            StartProgram("[f%:Setup.exe]");

            CloseErrorBox();
            WaitForEnd();
            Assert.Equal(0, CountFtpLog("logged in"));
        }

        [Fact]
        public void Language_WithoutLangFile_TheUpdateStillRuns()
        {
            // There is no klingon.txt in Lang.
            StartProgram("[f%:Setup.exe]", "[l%:klingon]");

            // No text is loaded, so the id's name stands in for it
            Assert.True(WaitForWindow("UPDATE_BOX_DONE", 60));
            WaitForEnd();
            Assert.True(File.Exists(Path.Combine(m_ProgramDir, "Setup.exe.ran")));
        }

        [Fact]
        public void Download_Failed_ShowsTheServerErrorAndIsRetried()
        {
            // Moving the installer away makes the first download fail with 550.
            File.Move(Path.Combine(m_FtpDir, "Setup.exe"), Path.Combine(m_Root, "Setup.exe"));
            StartProgram("[f%:Setup.exe]", "[l%:english]");

            Assert.True(WaitForWindow("Downloading the update : 550 No such file or directory.", 60));
            // Cancel opens the "Cancel Update" question; answering No keeps the update going.
            Click("Cancel", () => HasWindow("Cancel Update"));
            Click("No", () => HasWindow("Cancel Update") == false);

            // The update reaches the server after the first try; the retry, 20 seconds on, fetches and runs it
            File.Move(Path.Combine(m_Root, "Setup.exe"), Path.Combine(m_FtpDir, "Setup.exe"));
            Assert.True(WaitForWindow("The update is done", 60));
            WaitForEnd();
            Assert.True(File.Exists(Path.Combine(m_ProgramDir, "Setup.exe.ran")));
        }

        [Fact]
        public void Cancel_Yes_StopsTheTransferAndEnds()
        {
            // Missing.exe is never on the server, so every try fails.
            StartProgram("[f%:Missing.exe]", "[a%:" + m_MainApp + "|]", "[l%:english]");

            Assert.True(WaitForWindow("Downloading the update : 550 No such file or directory.", 60));
            Click("Cancel", () => HasWindow("Cancel Update"));
            Click("Yes", () => HasWindow("Cancel Update") == false);
            WaitForEnd();
            // Even after a cancel, the main application is started again, in the program's folder.
            Assert.True(WaitFor(() => File.Exists(Path.Combine(m_ProgramDir, "MainApp.exe.ran")), 10));
        }

        #endregion

        #region Helpers

        private void SetSetting(string Key, string Value)
        {
            string ConfigFile = Path.Combine(m_ProgramDir, "UpdateManager.exe.config");
            XDocument Config = XDocument.Load(ConfigFile);
            // Single throws unless the config holds exactly one entry with this key.
            XElement Setting = Config.Descendants("add").Single(e => (string)e.Attribute("key") == Key);
            if (Value == null)
            {
                Setting.Remove();
            }
            else
            {
                Setting.SetAttributeValue("value", Value);
            }
            Config.Save(ConfigFile);
        }

        private void StartProgram(params string[] Args)
        {
            // Each argument is quoted because the temporary paths and bracketed arguments may
            // contain spaces.
            string Arguments = "\"" + Path.Combine(m_ProgramDir, "UpdateManager.exe") + "\"";
            foreach (string Arg in Args)
            {
                Arguments += " \"" + Arg + "\"";
            }
            // Run under mono from the caller folder, as a main application would start it from its
            // own folder.
            m_Program = Start("mono", Arguments, m_CallerDir);
        }

        private void WaitForEnd()
        {
            // Fails the test if the program has not exited within 60 seconds.
            Assert.True(m_Program.WaitForExit(60000));
        }

        private int CountFtpLog(string Text)
        {
            lock (m_FtpLog)
            {
                // Null lines come through when the stream closes, so they are skipped.
                return m_FtpLog.Count(Line => (Line != null) && Line.Contains(Text));
            }
        }

        private static void CloseErrorBox()
        {
            Assert.True(WaitForWindow("Error", 60));
            Click("OK", () => HasWindow("Error") == false);
        }

        private static bool WaitForWindow(string Name, int Seconds)
        {
            return WaitFor(() => HasWindow(Name), Seconds);
        }

        private static bool HasWindow(string Name)
        {
            // Mono names the X window of each control after its text, so the status label is read this way too
            return Xdotool("search --name . getwindowname %@").Split('\n').Contains(Name);
        }

        // A window is named before it takes clicks, so click until the click has done its work
        private static void Click(string Name, Func<bool> Done)
        {
            Assert.True(WaitFor(() =>
            {
                // The ^ and $ anchors keep "Cancel" from matching "Cancel Update"; the click lands
                // at 20,10 inside the first match.
                Xdotool("search --name \"^" + Name + "$\" mousemove --window %1 20 10 click 1");
                // Each click gets 1 second to take effect, with retries for up to 20 seconds.
                return WaitFor(Done, 1);
            }, 20));
        }

        private static string Xdotool(string Arguments)
        {
            Process Tool = Start("xdotool", Arguments, Path.GetTempPath());
            string Output = Tool.StandardOutput.ReadToEnd();
            Tool.WaitForExit();
            return Output;
        }

        private static bool WaitFor(Func<bool> Condition, int Seconds)
        {
            // Polls every 100 ms and checks the condition at least once; returns false only after
            // the deadline has passed.
            DateTime End = DateTime.Now.AddSeconds(Seconds);
            while (Condition() == false)
            {
                if (DateTime.Now > End)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        private static Process Start(string FileName, string Arguments, string Folder)
        {
            ProcessStartInfo Info = new ProcessStartInfo(FileName, Arguments);
            // Shell execute must be off for output redirection and for the working folder to
            // apply.
            Info.UseShellExecute = false;
            Info.WorkingDirectory = Folder;
            Info.RedirectStandardOutput = true;
            // Xdotool reads stdout and the FTP server's log comes from stderr.
            Info.RedirectStandardError = true;
            return Process.Start(Info);
        }

        #endregion
    }
}
