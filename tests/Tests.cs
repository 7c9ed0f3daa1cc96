/*
 * Tests the tool against the local host by running the real form and helper classes, including
 * registry keys, local servers, an INI file, a printer, mail and FTP. Main does its own discovery
 * rather than using an xUnit runner: it reflects over the [Fact] methods, runs each on a new Tests
 * instance, and prints PASS or FAIL. Helpers write INI files and registry values, start a process
 * and wait for its port, and close message boxes while collecting their text. Results are read
 * back from files under the run folder below Root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Runs on the stand-in for the Windows host that tests/run.sh sets up (stubs/host.sh).
    /// </summary>
    public class Tests
    {
        static string Dir = Application.StartupPath;
        /// <summary>
        /// Root is four levels above the executable's folder, and the stubs and run folders are
        /// resolved from it.
        /// </summary>
        static string Root = Path.GetFullPath(Path.Combine(Dir, "../../../.."));
        System_Set Sys_Fun = new System_Set();
        VA_Chk Chk_Fun = new VA_Chk();

        [STAThread]
        static int Main()
        {
            int Passed = 0, Failed = 0;
            // GetMethods returns only public methods, and each test gets a new Tests instance, so
            // the Sys_Fun and Chk_Fun fields start fresh every time.
            foreach (MethodInfo Test in typeof(Tests).GetMethods().Where(m => m.IsDefined(typeof(FactAttribute))))
            {
                try
                {
                    Test.Invoke(new Tests(), null);
                    Passed++;
                    Console.WriteLine("PASS " + Test.Name);
                }
                catch (TargetInvocationException err)
                {
                    Failed++;
                    Console.WriteLine("FAIL " + Test.Name + ": " + err.InnerException);
                }
            }
            Console.WriteLine(Passed + " passed, " + Failed + " failed");
            // The exit code is 1 when any test failed and 0 otherwise.
            return Failed == 0 ? 0 : 1;
        }

        static T Find<T>(Form Window, string Name) where T : Control
        {
            // Find searches nested controls too, and indexing [0] throws when no control has that
            // Name.
            return (T)Window.Controls.Find(Name, true)[0];
        }

        static string Ini(string Text)
        {
            // A new GUID name for each call keeps tests from sharing INI contents.
            string FilePath = Path.Combine(Dir, Guid.NewGuid() + ".ini");
            File.WriteAllText(FilePath, Text);
            return FilePath;
        }

        static void SetReg(string Key, string Name, object Value)
        {
            using (RegistryKey SubKey = Registry.LocalMachine.CreateSubKey(Key))
            {
                SubKey.SetValue(Name, Value);
            }
        }

        static Process Start(string FileName, string Args, int Port)
        {
            Process Server = Process.Start(FileName, Args);
            // The loop polls up to 50 times, 100 ms apart (about 5 seconds), until the port
            // accepts a connection; it returns the process even if the port never opens.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return Server;
        }

        static void Stop(Process Server)
        {
            Server.Kill();
            // Waiting for exit makes sure the port is closed before the next assertion expects a
            // failed check.
            Server.WaitForExit();
        }

        // Runs Job, closing each message box it shows (Mono's MessageBoxForm), and returns their text.
        static string Boxes(Action Job)
        {
            string Text = "";
            // A Windows Forms timer ticks on the UI thread, so it still fires while a modal
            // message box runs its own loop inside Job.
            System.Windows.Forms.Timer Closer = new System.Windows.Forms.Timer { Interval = 200 };
            Closer.Tick += (sender, e) =>
            {
                foreach (Form Box in Application.OpenForms.Cast<Form>().Where(Open => Open.Modal).ToArray())
                {
                    // The text of each box is appended in the order the boxes are closed, so
                    // several boxes join into one string.
                    Text += Box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Box);
                    Box.Close();
                }
            };
            Closer.Start();
            try
            {
                Job();
            }
            finally
            {
                // The timer is disposed even when Job throws, so it stops closing forms after this
                // call.
                Closer.Dispose();
            }
            return Text;
        }

        [Fact]
        public void CheckButtonListsEveryCheckAndLogShowsThem()
        {
            Form1 Window = new Form1();
            Window.Show();
            Find<TextBox>(Window, "txtVAConfig").Text = Path.Combine(Root, "stubs/VaSvr.ini");
            Find<Button>(Window, "btnCheck").PerformClick();
            string[] Lines = Find<ListBox>(Window, "lstResult").Items.Cast<string>().ToArray();
            // The expected 12 matches the twelve RunJob calls in btnCheck_Click, and the
            // activation check is expected to end in an error line.
            Assert.Equal(12, Lines.Length);
            Assert.Contains("VA网页端口：通过", Lines);
            Assert.Contains(Lines, Line => Line.StartsWith("系统已激活：出错！"));
            foreach (string Line in Lines)
            {
                // Every list line must also appear in txtLog, because RunJob saves each line
                // before DispLog runs.
                Assert.Contains(Line, Find<TextBox>(Window, "txtLog").Text);
            }
            Window.Close();
        }

        [Fact]
        public void SettingsComeBackWhenWindowOpensAgainButNotPasswords()
        {
            Form1 Window = new Form1();
            Window.Show();
            Find<TextBox>(Window, "txtSmtp").Text = "smtp.example";
            Find<TextBox>(Window, "txtMailPwd").Text = "secret";
            // Closing raises FormClosing, which saves the settings, and the new window reads them
            // back in its constructor.
            Window.Close();
            Window = new Form1();
            Assert.Equal("smtp.example", Find<TextBox>(Window, "txtSmtp").Text);
            Assert.Equal("", Find<TextBox>(Window, "txtMailPwd").Text);
            Window.Dispose();
        }

        [Fact]
        public void SaveLogThenDispLogShowsIt()
        {
            string Text = "日志" + Guid.NewGuid();
            Sys_Fun.SaveLog(Text);
            TextBox LogBox = new TextBox();
            Sys_Fun.DispLog(LogBox);
            // DispLog shows each saved entry after "-->" and ends it with CRLF.
            Assert.Contains("-->" + Text + "\r\n", LogBox.Text);
        }

        [Fact]
        public void PortChecksFollowVaSvr()
        {
            string Config = Ini("[FarmSvr]\r\nPort=18090\r\n");
            SetReg(@"SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\vapwd\Tds\tcp", "PortNumber", 18090);
            Process Server = Start("VaSvr.exe", "18090", 18090);
            Assert.True(Chk_Fun.VA_Port_Chk(Config));
            Assert.True(Chk_Fun.VA_Vap_Chk());
            Stop(Server);
            // With the server stopped, both port checks report false.
            Assert.False(Chk_Fun.VA_Port_Chk(Config));
            Assert.False(Chk_Fun.VA_Vap_Chk());
            // A non-numeric port makes VA_Port_Chk return false rather than throw.
            Assert.False(Chk_Fun.VA_Port_Chk(Ini("[FarmSvr]\r\nPort=abc\r\n")));
        }

        [Fact]
        public void RegistryChecksPassAndFail()
        {
            string Rdp = @"\Control\Terminal Server\WinStations\RDP-Tcp";
            SetReg(@"SYSTEM\CurrentControlSet" + Rdp, "UserAuthentication", 0);
            SetReg(@"SYSTEM\ControlSet001" + Rdp, "UserAuthentication", 0);
            Assert.True(Chk_Fun.Chk_NetVerification());
            // Setting only ControlSet001 to 1 is enough to fail the check, so both control sets
            // must be 0 to pass.
            SetReg(@"SYSTEM\ControlSet001" + Rdp, "UserAuthentication", 1);
            Assert.False(Chk_Fun.Chk_NetVerification());

            string Policies = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
            foreach (string Name in new string[] { "ConsentPromptBehaviorAdmin", "EnableLUA", "PromptOnSecureDesktop" })
            {
                SetReg(Policies, Name, 0);
            }
            Assert.True(Sys_Fun.UacDisable());
            // All three UAC values must be 0, and turning EnableLUA back to 1 alone makes the
            // check fail.
            SetReg(Policies, "EnableLUA", 1);
            Assert.False(Sys_Fun.UacDisable());
        }

        [Fact]
        public void VasvrSigTellsSignedFromUnsigned()
        {
            string Unsigned = Path.Combine(Dir, "VA_Chk_Fix.exe");
            Assert.False(Chk_Fun.Vasvr_Sig(Unsigned));
            // A copy whose certificate table (the fifth data directory) points at a certificate.
            byte[] Pe = File.ReadAllBytes(Unsigned);
            int Optional = BitConverter.ToInt32(Pe, 0x3C) + 24;
            int Table = Optional + (BitConverter.ToUInt16(Pe, Optional) == 0x20B ? 112 : 96) + 32;
            // The certificate table entry is set to point at the old end of the file, with size 8,
            // which matches the eight bytes appended below.
            BitConverter.GetBytes(Pe.Length).CopyTo(Pe, Table);
            BitConverter.GetBytes(8).CopyTo(Pe, Table + 4);
            string Signed = Path.Combine(Dir, "Signed.exe");
            File.WriteAllBytes(Signed, Pe.Concat(new byte[] { 8, 0, 0, 0, 0, 2, 2, 0 }).ToArray());
            Assert.True(Chk_Fun.Vasvr_Sig(Signed));
        }

        [Fact]
        public void DEPDisableFollowsNxPolicy()
        {
            string Nx = @"BCD00000000\Objects\{current}\Elements\250000c2";
            SetReg(Nx, "Element", 1);
            // An NX element of 1 reads as DEP not disabled, and 2 reads as disabled.
            Assert.False(Sys_Fun.DEPDisable());
            SetReg(Nx, "Element", 2);
            Assert.True(Sys_Fun.DEPDisable());
        }

        [Fact]
        public void SetupVAprintFindsThePrinter()
        {
            Assert.True(Sys_Fun.SetupVAprint());
            Process.Start("lpadmin", "-x VAPrinter").WaitForExit();
            try
            {
                Assert.False(Sys_Fun.SetupVAprint());
            }
            finally
            {
                // The printer is added back in finally, so later runs still find VAPrinter even if
                // the assertion fails.
                Process.Start("lpadmin", "-p VAPrinter -E -v file:///dev/null").WaitForExit();
            }
        }

        [Fact]
        public void OsVerReadsXpAndServicePack()
        {
            string Version = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            SetReg(Version, "ProductName", "Microsoft Windows XP Professional");
            SetReg(Version, "CSDVersion", "Service Pack 3");
            System_Set.SystemVerInfo VerInfo = Sys_Fun.OsVer()[0];
            // A ProductName containing "Windows XP" maps to "xp", and "Service Pack 3" maps to the
            // number 3.
            Assert.Equal("xp", VerInfo.SystemName);
            Assert.Equal(3, VerInfo.ServicePack);
        }

        [Fact]
        public void ServicesStartManagerSetsStartTypeAndRunsNoShellCharacters()
        {
            string Values = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine/system/currentcontrolset/services/vasvr/values.xml");
            Sys_Fun.ServicesStartManager("disabled", "VaSvr");
            // The service's Start value is read from the registry files under MONO_REGISTRY_PATH,
            // and ">4<" is what "disabled" stores.
            Assert.Contains(">4<", File.ReadAllText(Values));
            // Run as a line, this name would set demand (3).
            Sys_Fun.ServicesStartManager("auto", "VaSvr start= demand |");
            // The value stays 4, so the name with "start= demand |" was not run as part of a
            // command line.
            Assert.Contains(">4<", File.ReadAllText(Values));
        }

        [Fact]
        public void WriteIniThenReadIniAndDefault()
        {
            string FilePath = Dir + "\\" + Guid.NewGuid() + ".ini";
            System_Set.WriteIni("Config", "Key", "One", FilePath);
            System_Set.WriteIni("Other", "Key", "Two", FilePath);
            System_Set.WriteIni("config", "KEY", "Three", FilePath);
            // "config" and "KEY" overwrote "One", so sections and keys match without regard to
            // case.
            Assert.Equal("Three", System_Set.ReadIni("Config", "Key", "", FilePath));
            Assert.Equal("Two", System_Set.ReadIni("Other", "Key", "", FilePath));
            Assert.Equal("1", System_Set.ReadIni("Config", "Missing", "1", FilePath));
            // A missing key and a missing file both give back the default.
            Assert.Equal("1", System_Set.ReadIni("Config", "Key", "1", FilePath + ".missing"));
        }

        [Fact]
        public void SendEmailDelivers()
        {
            string Subject = "VA log " + Guid.NewGuid();
            // The server takes mail only after STARTTLS and a login.
            bool Sent = false;
            // Any message box shown while sending is captured and used as the failure message for
            // Assert.True.
            string Shown = Boxes(() => Sent = NetClass.SendEmail("127.0.0.1", "va", "va_mail", "va@example.com", "admin@example.com", Subject, "日志正文"));
            Assert.True(Sent, Shown);
            // The delivered mail is picked out by its unique subject, and Single requires exactly
            // one match.
            string Mail = Directory.GetFiles(Path.Combine(Root, "run/mail/new")).Select(File.ReadAllText).Single(Text => Text.Contains(Subject));
            Assert.Contains("From: \"VA_Chk_Fix\" <va@example.com>", Mail);
            string Body = Mail.Substring(Mail.IndexOf("\n\n") + 2);
            // The mail body is Base64-encoded UTF-8.
            Assert.Equal("日志正文", Encoding.UTF8.GetString(Convert.FromBase64String(Body)));
        }

        [Fact]
        public void UploadPutsFileUnderRemotePath()
        {
            string Name = Guid.NewGuid() + ".txt";
            File.WriteAllText(Path.Combine(Dir, Name), "上传测试");
            NetClass Net_Fun = new NetClass();
            // The server is given as host:port, and the remote path becomes a folder under
            // run/ftp.
            Net_Fun.FtpWeb("127.0.0.1:2121", "logs", "va", "va_ftp");
            Net_Fun.Upload(Dir + "\\" + Name);
            Assert.Equal("上传测试", File.ReadAllText(Path.Combine(Root, "run/ftp/logs", Name)));
            Net_Fun.FtpWeb("127.0.0.1:2121", "logs", "va", "wrong");
            // A wrong password makes Upload throw a WebException rather than return.
            Assert.ThrowsAny<WebException>(() => Net_Fun.Upload(Dir + "\\" + Name));
        }

        /// <summary>
        /// SoftUpData shows the newer version and its notes in one message box, as the expected
        /// text shows.
        /// </summary>
        [Fact]
        public void SoftUpDataShowsNewerVersion()
        {
            // Application.ProductVersion is this test program's, "1.0.0".
            Assert.Equal("最新版本：1.1\r\n更新说明：修复VAP端口检查，新增服务启动类型设置", Boxes(NetClass.SoftUpData));
        }

        [Fact]
        public void NewsReadsTitleAndBody()
        {
            Assert.Equal(new string[] { "VA_Chk_Fix 1.1 发布", "新版本修复了VAP端口检查，欢迎升级。" }, NetClass.News());
            string Page = Path.Combine(Dir, "no-news.html");
            File.WriteAllText(Page, "VA_Chk_Fix ||1.1|| |||log|||");
            Process Site = Start(Path.Combine(Root, "stubs/update-site.py"), "8898 " + Page, 8898);
            IWebProxy Proxy = WebRequest.DefaultWebProxy;
            // The default proxy sends NetClass's request to the local site on 8898, which serves a
            // page without news.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8898");
            try
            {
                Assert.Equal(new string[] { "", "" }, NetClass.News());
            }
            finally
            {
                // The original proxy is restored and the site stopped even if the assertion fails.
                WebRequest.DefaultWebProxy = Proxy;
                Stop(Site);
            }
        }
    }
}
