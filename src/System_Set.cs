/*
 * Wraps Windows system access for the rest of the program. It covers INI files through kernel32,
 * shell commands through a hidden cmd.exe, registry reads, printer and file-version checks, OS
 * version tags, service control and installation, and a plain-text log. The check methods read
 * state and return a bool or a short tag, while the service methods start, stop, reconfigure or
 * install services. The cmd method is the shared path for several features: it feeds one command
 * line and then exit to cmd.exe, and returns everything the shell wrote to standard output.
 * SaveLog and DispLog share Log.txt in the startup folder, written and read as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Drawing.Printing;
using System.ServiceProcess;
using System.Reflection;
using System.Configuration.Install;
using System.Collections;

namespace WindowsFormsApplication1
{
    class System_Set
    {
        //使用Ini方法
        [DllImport("kernel32")]
        static extern long GetPrivateProfileString(string section, string key, string defVal, StringBuilder retVal, int size, string filePath);


        //写Ini文件
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        //Ini文件写入
        public static void WriteIni(string section, string key, string Value, string FilePath)
        {
            // The return value of the native call is dropped, so a failed write is not reported to
            // the caller.
            WritePrivateProfileString(section, key, Value, FilePath);
        }

        //读Ini文件
        public static string ReadIni(string section,string key,string defValue,string filepath)
        {
            StringBuilder sb = new StringBuilder(1024);
            // Only 256 characters are requested although the builder holds 1024, so longer values
            // come back cut off. defValue is returned when the key, section or file is missing.
            GetPrivateProfileString(section, key, defValue, sb, 256,filepath);
            return sb.ToString();
        }

        //检查命令参数是否含有特殊字符
        private static bool IsSafeArg(string arg)
        {
            // Null counts as acceptable. Any of the listed characters rejects the argument, since
            // cmd.exe treats them as operators, quoting, variable expansion or line breaks.
            return arg == null || arg.IndexOfAny(new char[] { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' }) < 0;
        }

        //后台执行命令
        public string cmd(string command)
        {
           
            // Input is written as if typed at a prompt, so the returned text can include the
            // shell's own banner and prompt lines as well as the command's output.
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;    //关闭Shell的使用
            p.StartInfo.RedirectStandardInput = true;   //重定向标准输入
            p.StartInfo.RedirectStandardOutput = true;  //重定向标准输出
            p.StartInfo.RedirectStandardError = true;   //重定向错误输出
            p.StartInfo.CreateNoWindow = true;  //设置进程窗口不显示
            p.Start();
            p.StandardInput.WriteLine(command);
            // Sending exit makes the shell terminate, which closes standard output and lets
            // ReadToEnd return.
            p.StandardInput.WriteLine("exit");
            return p.StandardOutput.ReadToEnd();
        }

        //关闭UAC DISABLE UAC
        public bool UacDisable()
        {

            // The key is opened for writing, so even this read needs write rights under HKLM; the
            // values are only read here.
            RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", true);

            // A missing value is null, and Convert.ToUInt16(null) gives 0, so an absent value
            // counts the same as 0.
            int CBA = Convert.ToUInt16(Key.GetValue("ConsentPromptBehaviorAdmin"));//0

            int LUA = Convert.ToUInt16(Key.GetValue("EnableLUA"));//0

            int PSD = Convert.ToUInt16(Key.GetValue("PromptOnSecureDesktop"));//0
            Key.Close();

            // Returns true only when all three values are 0.
            if ((CBA == 0) && (LUA == 0) && (PSD == 0))
            {
                return true;
            }
            else
            {
                return false;
            }


        }

        //关闭数据执行保护DEP DISABLE DEP
        public bool DEPDisable()
        {


            // Major version 6 or higher runs Tools\bcd.exe from the startup folder through cmd;
            // older systems read c:\boot.ini instead.
            if (Environment.OSVersion.Version.Major >= 6)//VISTA or more
            {
                string DataBaseDepString = cmd(Application.StartupPath + "\\Tools\\bcd.exe");

                int NeedDisableDEP = DataBaseDepString.IndexOf("OptOut");

                // Any index below 1, including -1 for not found, gives true; only "OptOut" found
                // after the first character gives false.
                if (NeedDisableDEP < 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                // Encoding.Default reads boot.ini in the system ANSI code page; a missing file
                // throws to the caller.
                string BootIni = File.ReadAllText("c:\\boot.ini", Encoding.Default);
                int NeedDisableDEP = BootIni.IndexOf("OptOut");

                if (NeedDisableDEP < 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        //检查VA打印机
        public bool SetupVAprint()
        {
            PrinterSettings.StringCollection strCollection = PrinterSettings.InstalledPrinters;
            foreach (object item in strCollection)
            {

                // Names are compared exactly and case-sensitively, and the first match ends the
                // search.
                if (item.ToString() == "VAPrinter") //查询本地系统打印机名称为VAPrinter是否存在
                {
                    
                    return true;
                    
                }
              
            }
            return false;
        }

        //检查MSTSCAX版本
        public bool MstscaxVer(out string MstscaxVerInfo)
        {
            
            // The file path is fixed, and only the major and minor parts of the file version are
            // used.
            FileVersionInfo MstsAxLib = FileVersionInfo.GetVersionInfo(@"C:\Windows\System32\mstscax.dll");
           
            int FileMajor = MstsAxLib.FileMajorPart;
            int FileMinor = MstsAxLib.FileMinorPart;

            Version OsVer = Environment.OSVersion.Version;
            int Major = OsVer.Major;
            int Minor = OsVer.Minor;

            // Every matched branch sets the out string to the OS major and minor digits joined, so
            // 6.1 gives "61" and 10.0 gives "100". Only the return value says whether the file
            // version passed.
            if (Major == 6 && Minor == 2 || Major == 6 && Minor == 3)
            {
                // On OS 6.2 or 6.3 the file needs major 6 or more and minor below 3, so file
                // version 6.2 passes and 6.3 fails.
                if (FileMajor >= 6 && FileMinor < 3)
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return true;
                }
                else
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return false;
                }
            }
            else if (Major == 6 && Minor == 1)
            {
                if (FileMajor >= 6 && FileMinor >= 1)
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return true;
                }
                else
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return false;
                }
            }
            else if (Major == 6 && Minor == 0)
            {
                if (FileMajor >= 6 && FileMinor >= 0)
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return true;
                }
                else
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return false;
                }
            }
            else if (Major == 5 && Minor == 1)
            {
                // On OS 5.1 the file needs major 7 or more; a minor part is never negative, so the
                // minor test never rejects.
                if (FileMajor >= 7 && FileMinor >= 0)
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return true;
                }
                else
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return false;
                }
            }
            else if (Major == 10 & Minor == 0)
            {
                if (FileMajor >= 7 && FileMinor >= 0)
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return true;
                }
                else
                {
                    MstscaxVerInfo = Major.ToString() + Minor.ToString();
                    return false;
                }
            }
            else
            {
                // Any other OS version gives "0" and false.
                MstscaxVerInfo = "0";
                return false;
            }

        }

        //读取操作系统版本
        public string OSVer()
        {
            //Get OS VERSION
            Version OsV = Environment.OSVersion.Version;
            int Major = OsV.Major;
            int Minor = OsV.Minor;
            
            // Checks run from top to bottom and the first match wins.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Major == 5 && Minor == 2)//2003
            {

                return "2k3";

            }
            else if (Major == 6 && Minor == 2 || Major == 6 && Minor == 3)//win8
            {

                return "win8";

            }
            else if (Major == 6 && Minor == 1)//WIN7
            {
                
                return "win7";
                
            }
            else if (Major == 6 && Minor == 0 && OsV.Build == 6000)//vista
            {

                return "winvista";

            }
            else if (Major == 5 && Minor == 1)//xp
            {
                return "xp";
            }
            else if (Major==6 && Minor==0)//2008
            {
                return "2k8";
            }
            else if (Major==6 && Minor==1)//R2
            {
                return "2k8r2";
            }
            else if (Major==6 && Minor==2)//2012
            {
                return "2012";
            }
            // Null is returned for any version not matched above, such as 10.0.
            return null;
        }

        // 管理服务运行状态
        public void ServicesRunManager(int ManagerType, string ServicesName)
        {
            // ManagerType 1 stops a running service, 2 starts a stopped one, and 3 restarts. Any
            // other value, or a service in a pending state, does nothing. An unknown ServicesName
            // throws when Status is read.
            ServiceController myService = new ServiceController(ServicesName);

            if (ManagerType == 1)
            {
                if (myService.Status == ServiceControllerStatus.Running)
                {
                    myService.Stop();
                }
            }
            else if (ManagerType == 2)
            {
                if (myService.Status == ServiceControllerStatus.Stopped)
                {
                    myService.Start();
                    


                }
            }
            else if (ManagerType == 3)
            {
                if (myService.Status == ServiceControllerStatus.Running)
                {
                    
                    myService.Stop();
                    // Stop and Start do not wait for completion, so each is followed by a wait of
                    // up to 30 seconds for the new state before the next command.
                    myService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    // The final Start is not waited on, so the method can return while the service
                    // is still starting.
                    myService.Start();
                    
                }
                else if (myService.Status == ServiceControllerStatus.Stopped)
                {
                    
                    // A stopped service is started, stopped and started again, waiting up to 30
                    // seconds at each step; WaitForStatus throws a timeout exception if a state is
                    // not reached.
                    myService.Start();
                    myService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    myService.Stop();
                    myService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    myService.Start();
                    
                }
            }
            myService.Dispose();
        }

        public void ServicesStartManager(string StartType,string ServicesName)
        {
            // Both arguments go through IsSafeArg because they are pasted into a cmd.exe line; a
            // rejected argument makes the method return silently.
            if (!IsSafeArg(StartType) || !IsSafeArg(ServicesName))
            {
                return;
            }
            // sc needs a space after "start=", which this concatenation supplies, so StartType
            // "auto" gives "sc config Name start= auto".
            cmd("sc config " + ServicesName + " start= " + StartType);


        }

        //检查服务是否存在
        public bool IsServiceIsExisted(string NameService)
        {
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                // Both names are lowercased, so case does not matter. Only the service name is
                // matched, not the display name.
                if (sc.ServiceName.ToLower() == NameService.ToLower()) //查找系统中的指定服务名称
                {
                    return true;
                }

            }
            return false;
        }

        //安装服务
        public void InstallmyService(IDictionary stateSaver, String filepath)
        {
            // UseNewContext starts a fresh install context. Install and Commit share stateSaver,
            // and Commit runs only if Install did not throw.
            AssemblyInstaller AssemblyInstall = new AssemblyInstaller();
            AssemblyInstall.UseNewContext = true;
            AssemblyInstall.Path = filepath;

            AssemblyInstall.Install(stateSaver);
            AssemblyInstall.Commit(stateSaver);
            AssemblyInstall.Dispose();
        }

        public bool InstallService(string NameService)
        {


            // Starts as true, so a service that already exists also returns true; only an
            // exception during installation gives false.
            bool isInstalled = true;
            if (IsServiceIsExisted(NameService) == false)
            {
                try
                {
                    string exeName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // The service executable is expected next to the running assembly and named
                    // after the service, so NameService "Svc" gives dir\Svc.exe.
                    string dir = exeName.Substring(0, exeName.LastIndexOf('\\') + 1);
                    string pathStr = dir + NameService + ".exe";

                    InstallmyService(new Hashtable(), pathStr);
                }
                catch
                {
                    isInstalled = false;
                }
            }
            return isInstalled;
        }

        /// <summary>
        /// Holds one result of OsVer: a short system tag and a service pack number.
        /// </summary>
        public class SystemVerInfo
        {
            public string SystemName;
            public int ServicePack;
        }

        //获取操作系统版本和SP号
        public List<SystemVerInfo> OsVer() //System(xp,2k3) and ServicePack(1/32,3/2,2/32)
        {
            List<SystemVerInfo> SystemVerInformation = new List<SystemVerInfo>();

            // Runs systeminfo through cmd and searches its text; every path below adds exactly one
            // entry and returns a list of that single item.
            string Get_SystemInfo = cmd("systeminfo |more");

            SystemVerInfo VerInfomation = new SystemVerInfo();

            // Output without "Windows XP" after position 0 is checked for Server 2003; if neither
            // is found, the name is null and the pack is 0.
            if (Get_SystemInfo.IndexOf("Windows XP") < 1)
            {
                if (Get_SystemInfo.IndexOf("Server 2003") > 1)
                {
                    // For 2003 only Service Pack 2 is detected; any other text, including no
                    // service pack, is reported as 1.
                    if (Get_SystemInfo.IndexOf("Service Pack 2") > 1)
                    {
                        VerInfomation.ServicePack = 2;
                        VerInfomation.SystemName = "2k3";
                        SystemVerInformation.Add(VerInfomation);
                        return SystemVerInformation;
                    }
                    else
                    {
                        VerInfomation.ServicePack = 1;
                        VerInfomation.SystemName = "2k3";
                        SystemVerInformation.Add(VerInfomation);
                        return SystemVerInformation;
                    }
                }
                else
                {
                    VerInfomation.SystemName = null;
                    VerInfomation.ServicePack = 0;
                    SystemVerInformation.Add(VerInfomation);
                    return SystemVerInformation;

                }
            }
            else
            {
                // Service Pack 3 is checked before 2, and anything else on XP is reported as 1.
                if (Get_SystemInfo.IndexOf("Service Pack 3") > 1)
                {
                    VerInfomation.ServicePack = 3;
                    VerInfomation.SystemName = "xp";
                    SystemVerInformation.Add(VerInfomation);
                    return SystemVerInformation;
                }
                else if (Get_SystemInfo.IndexOf("Service Pack 2") > 1)
                {
                    VerInfomation.ServicePack = 2;
                    VerInfomation.SystemName = "xp";
                    SystemVerInformation.Add(VerInfomation);
                    return SystemVerInformation;
                }
                else
                {
                    VerInfomation.ServicePack = 1;
                    VerInfomation.SystemName = "xp";
                    SystemVerInformation.Add(VerInfomation);
                    return SystemVerInformation;
                }
            }

        }

        

        //记录日志
        public void SaveLog(string txt)
        {
            // FileMode.Append creates Log.txt if needed and writes at its end. Each entry carries
            // a time of day without a date, followed by a blank line.
            FileStream fs = new FileStream(Application.StartupPath + "\\Log.txt", FileMode.Append);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
            sw.Write(DateTime.Now.ToString("HH:mm:ss") + "-->" + txt + "\r\n\r\n");
            sw.Close();
            fs.Close();
            sw.Dispose();
        }

        //显示日志
        public void DispLog(TextBox tBox)
        {
            // OpenOrCreate creates an empty Log.txt when it is absent, so the box shows empty text
            // instead of failing.
            using (FileStream fs = new FileStream(Application.StartupPath + "\\Log.txt", FileMode.OpenOrCreate))
            {

                byte[] byData = new byte[fs.Length];
                // nCount is used so that only the bytes actually read are decoded.
                int nCount = fs.Read(byData, 0, byData.Length);
                string strValue = Encoding.UTF8.GetString(byData, 0, nCount);
                tBox.Text = strValue;

            }

        }

    }
}
