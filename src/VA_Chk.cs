/*
 * Runs the diagnostic checks whose results the caller reports, most returning a bool and one
 * returning a list with a count. Most checks run shell commands through a shared System_Set
 * instance, parse the captured text by position, and write each intermediate value to the log with
 * SaveLog. VA_Port_Chk reads a port from an INI file and follows it from netstat to tasklist to a
 * process name, while VA_Vap_Chk reads its port from the registry. The user checks list members of
 * the local "VA Users" group through WinNT directory entries and compare them with the text
 * printed by net localgroup administrators. The other checks read registry values, run a signing
 * tool, or test activation with a modified copy of slmgr.vbs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.IO;
using System.DirectoryServices;
using System.Threading;

namespace WindowsFormsApplication1
{
    class VA_Chk
    {
        //实例化Sys_Fun
        System_Set Sys_Fun = new System_Set();

        //检查VA网页端口开放
        public bool VA_Port_Chk(string VAServerPath)
        {

           

            //获取VAP端口
            string VA_Port = System_Set.ReadIni("FarmSvr", "Port", "1", VAServerPath);
            
            // "1" is the default passed to ReadIni, so a missing file, section or key shows up
            // here as "1".
            if (VA_Port == "1")
            {
                Sys_Fun.SaveLog("Section:FarmSvr,Key:Port只读取失败！");

                MessageBox.Show("请检查VA配置文件路径!",
                "提示：",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

                return false;
            }

            int PortNum;
            // The parse only validates the text; the original string is what gets placed in the
            // findstr pattern.
            if (!int.TryParse(VA_Port, out PortNum))
            {
                Sys_Fun.SaveLog("Section:FarmSvr,Key:Port格式错误！");
                return false;
            }
            
            // The findstr \< and \> anchors match the port as a whole word, so 80 does not match
            // 8080.
            string VaServerTcpState = Sys_Fun.cmd("netstat /ano | findstr \"\\<" + VA_Port + "\\>\"");
            Sys_Fun.SaveLog("Netstat:" + VaServerTcpState);
            // The second "TCP" is searched so that the text just before it, the end of the
            // previous row, holds that row's PID. With fewer than two matches the method returns
            // false.
            int TwoTcpIndex = VaServerTcpState.IndexOf("TCP", VaServerTcpState.IndexOf("TCP") + 3);
            if (TwoTcpIndex < 1)
            {
                return false;
            }
            // For a row ending in "1234", then \r\n and two spaces before the next "TCP", the 5
            // characters from TwoTcpIndex - 9 are " 1234", which trims to "1234".
            string VAPPortPidNum = VaServerTcpState.Substring(TwoTcpIndex - 9, 5).Trim();
            Sys_Fun.SaveLog("TwoTcpIndex:" + TwoTcpIndex);
            Sys_Fun.SaveLog("VAPPortPidNum:" + VAPPortPidNum);

            string VA_PID_Task = Sys_Fun.cmd("tasklist |findstr \"\\<" + VAPPortPidNum + "\\>\"");

            // The name is read from the start of the second line after the first blank line
            // (\r\n\r\n) in the tasklist output.
            int Tasklist_rn_Index = VA_PID_Task.IndexOf("\r\n\r\n");
            Sys_Fun.SaveLog("\\r\\n\\r\\nIndex01:" + Tasklist_rn_Index);

            int Tasklist_AfterrnIndex = VA_PID_Task.IndexOf("\r\n", Tasklist_rn_Index + 4);
            Sys_Fun.SaveLog("Tasklist r\\nIndex:" + Tasklist_AfterrnIndex);

            // Nine characters is exactly the length of "VaSvr.exe", so the comparison is exact and
            // case-sensitive. Shorter output makes Substring throw, and that exception is not
            // caught here.
            string TasklistName = VA_PID_Task.Substring(Tasklist_AfterrnIndex + 2, 9);
            Sys_Fun.SaveLog("TasklistName:" + TasklistName);
            if (TasklistName == "VaSvr.exe")
            {
                Sys_Fun.SaveLog(TasklistName + "=VaSvr.exe");
                return true;
            }
            else
            {
                Sys_Fun.SaveLog(TasklistName + "<>VaSvr.exe");
                return false;
            }
        }

        //检查VAP端口开放
        public bool VA_Vap_Chk()
        {
            // The key is opened for writing, so this check needs write rights under HKLM; a
            // missing key gives null and the next line throws.
            RegistryKey Get_VAP_Port = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\vapwd\Tds\tcp", true);

            // A missing PortNumber value converts to 0.
            int VA_Port = Convert.ToUInt16(Get_VAP_Port.GetValue("PortNumber"));//8081
            Get_VAP_Port.Close();
            Sys_Fun.SaveLog("VAP:" + VA_Port);
            string NetState = Sys_Fun.cmd("netstat /ano |findstr \"\\<" + VA_Port + "\\>\"");

            Sys_Fun.SaveLog("Netstat:" + NetState);
            int VAP_Listen_Index = NetState.IndexOf("0.0.0.0:" + VA_Port);
            if (VAP_Listen_Index < 1)
            {
                Sys_Fun.SaveLog("NetstatVAPIndex:False");
                return false;
            }
            else
            {
                Sys_Fun.SaveLog("NetstatVAPIndex:" + VAP_Listen_Index);
                return true;
            }
        }


        //自定义一个类UserInfo
        public class UserInfo
        {
            /// <summary>
            /// 用户名
            /// </summary>
            public string UserName { get; set; }
            /// <summary>
            /// 用户全名
            /// </summary>
            public string FullName { get; set; }
            /// <summary>
            /// 用户描述
            /// </summary>
            public string Description { get; set; }
        }

        //获取用户信息——其中localGroup为用户组


        public static List<UserInfo> GetUserInfoArrayList(string localGroup)
        {
            // Errors while enumerating the group are swallowed, so a missing group gives an empty
            // list rather than an exception.
            List<UserInfo> userInfoList = new List<UserInfo>();
            try
            {
                foreach (string userName in GetUsersArrayList(new DirectoryEntry("WinNT://" + Environment.MachineName + "/" + localGroup + ",group")))
                {
                    // When details for a member cannot be read, an entry with only UserName set is
                    // added, so the list keeps one entry per member.
                    userInfoList.Add(GetSingleUserInfo(userName, localGroup) ?? new UserInfo { UserName = userName });
                }
            }
            catch (Exception err)
            {
                err.ToString();
            }
            return userInfoList;
        }


        public static UserInfo GetSingleUserInfo(string userName, string localGroup)
        {
            try
            {
                // Both catches swallow every error and fall through to return null, which the
                // caller replaces with a name-only entry.
                DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");

                try
                {
                    DirectoryEntry user = localMachine.Children.Find(userName, "User");

                    // FullName and Description are read through the directory Get method;
                    // Convert.ToString turns a null result into an empty string.
                    string fullName = Convert.ToString(user.Invoke("Get", new object[] { "FullName" }));

                    string description = Convert.ToString(user.Invoke("Get", new object[] { "Description" }));


                    return new UserInfo{ UserName = userName, FullName = fullName, Description = description };
                    
                   
                }
                catch
                {
                }
            }
            catch
            {
            }
            return null;
        }

        public static List<string> GetUsersArrayList(DirectoryEntry directoryEntry)
        {
            List<string> userList = new List<string>();
            try
            {
                // Members is invoked on the group's native object, and each returned member is
                // wrapped in a DirectoryEntry only to read its Name.
                foreach (object member in (IEnumerable)directoryEntry.Invoke("Members", new object[0]))
                {
                    DirectoryEntry entry = new DirectoryEntry(member); //用户属性：取出名称

                    userList.Add(entry.Name);
                }
                return userList;
            }
            catch
            {
                // On error, the names gathered so far are still returned.
                return userList;
            }
        }

        //AdminList自定义类
        public class VA_User_Info
        {
            /// <summary>
            /// Set per user: true when that user's name was found in the administrators text.
            /// </summary>
            private bool _AllIsAdmin;

            public bool AllIsAdmin
            {
                get { return _AllIsAdmin; }
                set { _AllIsAdmin = value; }
            }

            private string _UserName;

            public string UserName
            {
                get { return _UserName; }
                set { _UserName = value; }
            }

        }


        //检查VA用户组成员是否全部是administrator本地管理员组

        public List<VA_User_Info> VA_User_Is_Admin(out int NoAdmin)
        {


            // The group name is fixed to "VA Users".
            List<UserInfo> VA_Users = GetUserInfoArrayList("VA Users");
            int VA_Users_Num = VA_Users.Count;

            bool isInAdmin = false;
 

            // Membership is tested against the raw text printed by net localgroup administrators,
            // not through a directory lookup.
            string Getlocaladmingroup = Sys_Fun.cmd("net localgroup administrators");

           
            List<VA_User_Info> AdminList = new List<VA_User_Info>();

            NoAdmin = 0;//计算非管理员数目

            for(int i=0;i<VA_Users_Num;i++) 
            {
                // Uses a plain case-sensitive substring search over the whole output, which also
                // matches a name contained in a longer one. A match at index 0 counts as not
                // found.
                isInAdmin = Getlocaladmingroup.IndexOf(VA_Users[i].UserName) >= 1;

                if (isInAdmin == false)
                {
                    VA_User_Info SelectedUserInfo = new VA_User_Info();
                     SelectedUserInfo.AllIsAdmin = false;
                     SelectedUserInfo.UserName = VA_Users[i].UserName;
                     Sys_Fun.SaveLog(VA_Users[i].UserName + "(Admin:No)");
                     AdminList.Add(SelectedUserInfo);

                    // NoAdmin ends as the number of entries with AllIsAdmin false; the returned
                    // list holds every group member, in group order.
                    NoAdmin = NoAdmin + 1;
                }
                else
                {
                    VA_User_Info SelectedUserInfo = new VA_User_Info();
                     SelectedUserInfo.AllIsAdmin = true;
                     SelectedUserInfo.UserName = VA_Users[i].UserName;
                     Sys_Fun.SaveLog(VA_Users[i].UserName + "(Admin:Yes)");
                     AdminList.Add(SelectedUserInfo);
                }
            }

        
            return AdminList;
            
            
            

        }

        //检查Vasvr.exe数字签名VA_Work目录中的
        public bool Vasvr_Sig(string VAWork)
        {

            // Quotes are stripped from VAWork so that it stays one quoted argument, and null
            // becomes an empty argument. The tool path is relative, so it resolves against the
            // current directory.
            string SignatureVerificationResult = Sys_Fun.cmd(".\\Tools\\SigCheck.exe \"" + (VAWork ?? "").Replace("\"", "") + "\"");//签名验证

            Sys_Fun.SaveLog("SigCheckResual:" + SignatureVerificationResult);
            // A signature counts as present when the tool output contains "Signing date" at index
            // 1 or later.
            int VA_Sig_Index = SignatureVerificationResult.IndexOf("Signing date");
            if (VA_Sig_Index < 1)
            {
                Sys_Fun.SaveLog("VaSvrSigIndex:" + VA_Sig_Index);
                return false;
            }
            else
            {
                Sys_Fun.SaveLog("VaSvrSigIndex:" + VA_Sig_Index);
                return true;
            }
        }

        //检查网络身份验证NLA
        public bool Chk_NetVerification()
        {

            //读取字节	
            RegistryKey RdpTcpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp", true);
            // Both CurrentControlSet and ControlSet001 are read, and both values must be 0 for
            // true. A missing value converts to 0, and a missing key makes GetValue throw.
            RegistryKey RdpTcpKey001 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Control\Terminal Server\WinStations\RDP-Tcp", true);

            //读取字节	
            int UserAuth = Convert.ToInt16(RdpTcpKey.GetValue("UserAuthentication"));//0
            int UserAuth001 = Convert.ToInt16(RdpTcpKey001.GetValue("UserAuthentication"));//0
            RdpTcpKey.Close();
            RdpTcpKey001.Close();


            //Get NLA开关状态
            if ((UserAuth001 == 0) && (UserAuth == 0))
            {
                return true;



            }
            else
            {
                return false;
            }

        }

        //检查操作系统是否激活
        public bool Chk_SysIsActive()
        {
            Sys_Fun.SaveLog("System Active Chk Start ...");

            //获取系统激活状态
            string LsFile = Environment.GetEnvironmentVariable("temp") + @"\ls.txt";

            // Any ls.txt left from an earlier run is deleted first, because the result depends
            // only on whether the file exists afterwards.
            if (File.Exists(LsFile))
            {
                File.Delete(LsFile);
            }
            Sys_Fun.SaveLog("Ls.txt Path :" + LsFile);

            string SlmgrPath = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\slmgr.vbs";
            

            string SlmgrPathToTmp = Application.StartupPath + "\\slmgr_tmp.vbs";

            //判断执行目录下是否已有名同的VBS文件，若有，先删除本目录同名的slmgr.vbs
            Sys_Fun.SaveLog("App Path slmgr.vbs Existe");
            if (File.Exists(Application.StartupPath + "\\slmgr.vbs"))
            {
                
                File.Delete(Application.StartupPath + "\\slmgr.vbs");
            }
            //判断执行目录下是否已有slmgr_tmp.vbs若有，则删除
            if (File.Exists(SlmgrPathToTmp))
            {
                File.Delete(SlmgrPathToTmp);
            }
            // The system slmgr.vbs is copied to slmgr_tmp.vbs and only the copy is read; the
            // existing copy was deleted above because File.Copy will not overwrite.
            File.Copy(SlmgrPath, SlmgrPathToTmp);

            //读取slmgr_tmp.vbs文件
            StreamReader Sread = File.OpenText(SlmgrPathToTmp);
            string All_String = Sread.ReadToEnd();


            //计算系统VBS文件特征码的位置
            int TezhengMaStart = All_String.IndexOf("ls = 1");

            Sys_Fun.SaveLog("ls = 1 Index:" + TezhengMaStart);
            // The reader is disposed before the delete, because the open reader keeps the file
            // locked; false is returned when the marker text is absent.
            if (TezhengMaStart < 0)
            {
                Sread.Dispose();
                File.Delete(SlmgrPathToTmp);
                return false;
            }


            string PrefixCmd = "CreateObject(\"Wscript.Shell\")";
            string PostfixCmd = ".Run" + "\"cmd /c echo 2 >%temp%\\ls.txt\"";

            // When executed, the built VBScript line runs cmd to write ls.txt in the temp folder.
            // It is inserted 11 characters past the start of the marker, and whether the script
            // reaches it is what the later File.Exists reports.
            string NewCmd = PrefixCmd + PostfixCmd;

            Sys_Fun.SaveLog("Cmd:" + NewCmd);
            //特征码后插入
            string ReplaceResult = All_String.Insert(TezhengMaStart + 11, "\r\n" + NewCmd);


            //vbs文件写入 执行目录中写入slmgr.vbs
            StreamWriter Restream = new StreamWriter(Application.StartupPath + "\\slmgr.vbs");
            Restream.Write(ReplaceResult);

            Restream.Dispose();
            Sys_Fun.SaveLog("SlmgrOk:" + ReplaceResult);
            // The modified script is started through the shell's association for .vbs files, with
            // /dli as its argument.
            Process.Start(Application.StartupPath + "\\slmgr.vbs ", " /dli");

            Sread.Dispose();
            // A fixed 2-second wait is the only synchronization; after it, taskkill /im ends every
            // wscript.exe process by image name.
            Thread.Sleep(2000);

            Sys_Fun.cmd("taskkill /im wscript.exe /f");

            //删除原目录下文件
            File.Delete(Application.StartupPath + "\\slmgr.vbs");



            // True only if the inserted line ran before the wait ended.
            bool ck_ls = File.Exists(LsFile);

            //删除Slmgr_tmp.vbs文件
            File.Delete(SlmgrPathToTmp);

            if (ck_ls == true)
            {
                return true;
            }
            else
            {
                return false;
            }



        }
    }
}
