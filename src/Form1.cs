/*
 * Backs the main window, which runs checks and service, mail, FTP, update and news actions on one
 * VA server and keeps a shared log. On opening it fills ten setting boxes from Config.ini beside
 * the executable, and on closing it writes them back. Every action goes through RunJob, which
 * turns the job's return value or exception into one "name：result" line and saves it with
 * Sys_Fun.SaveLog. After an action, the handler calls Sys_Fun.DispLog to refresh txtLog. The news
 * and update buttons call NetClass directly and write nothing to the log.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        //实例化检查与系统设置类
        System_Set Sys_Fun = new System_Set();
        /// <summary>
        /// These helper instances are created once per window and shared by every click handler.
        /// </summary>
        VA_Chk Chk_Fun = new VA_Chk();
        /// <summary>
        /// FtpWeb and Upload are called on this one instance, so the FTP settings given to FtpWeb
        /// decide where Upload sends the file.
        /// </summary>
        NetClass Net_Fun = new NetClass();

        string IniPath = Application.StartupPath + "\\Config.ini";

        public Form1()
        {
            InitializeComponent();
            // cmbStartType is a DropDownList, so selecting index 0 ("auto") means its Text is one
            // of the three start types before btnStartType is ever clicked.
            cmbStartType.SelectedIndex = 0;
            //读取上次保存的设置
            foreach (TextBox SetBox in SetBoxes())
            {
                // Each box's Name is its key under the "Config" section, and a missing key or file
                // gives an empty box.
                SetBox.Text = System_Set.ReadIni("Config", SetBox.Name, "", IniPath);
            }
            Sys_Fun.DispLog(txtLog);
        }

        //需要保存的设置（不含密码）
        TextBox[] SetBoxes()
        {
            // txtMailPwd and txtFtpPwd are left out, so passwords are never written to Config.ini
            // and come back empty when the window opens again.
            return new TextBox[] { txtVAConfig, txtVaSvr, txtService, txtSmtp, txtMailUser, txtMailFrom, txtMailTo, txtFtpServer, txtFtpPath, txtFtpUser };
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (TextBox SetBox in SetBoxes())
            {
                // This runs on every close and saves empty boxes too, which overwrites any earlier
                // value.
                System_Set.WriteIni("Config", SetBox.Name, SetBox.Text, IniPath);
            }
        }

        //执行一项操作并记录结果，出错时记录错误信息
        string RunJob(string JobName, Func<string> Job)
        {
            string Result;
            try
            {
                // Job runs inside the try, so a failing check becomes a line such as
                // "系统已激活：出错！<message>" instead of stopping the handler and skipping the later
                // checks.
                Result = JobName + "：" + Job();
            }
            catch (Exception err)
            {
                Result = JobName + "：出错！" + err.Message;
            }
            // Both passing and failing results are saved, but they only appear in txtLog after the
            // caller calls DispLog.
            Sys_Fun.SaveLog(Result);
            return Result;
        }

        static string PassText(bool Pass)
        {
            return Pass ? "通过" : "未通过";
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            // Clearing first leaves only this run's twelve result lines in the list.
            lstResult.Items.Clear();
            lstResult.Items.Add(RunJob("VA网页端口", () => PassText(Chk_Fun.VA_Port_Chk(txtVAConfig.Text))));
            lstResult.Items.Add(RunJob("VAP端口", () => PassText(Chk_Fun.VA_Vap_Chk())));
            lstResult.Items.Add(RunJob("VA Users管理员", () =>
            {
                int NoAdmin;
                List<string> NoAdminNames = new List<string>();
                foreach (VA_Chk.VA_User_Info UserInfo in Chk_Fun.VA_User_Is_Admin(out NoAdmin))
                {
                    if (!UserInfo.AllIsAdmin)
                    {
                        NoAdminNames.Add(UserInfo.UserName);
                    }
                }
                // The count from the out parameter decides pass or fail, and the names come from
                // entries whose AllIsAdmin is false; for example, NoAdmin 2 with users A and B
                // gives "非管理员用户：A,B".
                return NoAdmin == 0 ? "通过" : "非管理员用户：" + string.Join(",", NoAdminNames);
            }));
            lstResult.Items.Add(RunJob("VaSvr.exe数字签名", () => PassText(Chk_Fun.Vasvr_Sig(txtVaSvr.Text))));
            lstResult.Items.Add(RunJob("网络身份验证NLA已关闭", () => PassText(Chk_Fun.Chk_NetVerification())));
            lstResult.Items.Add(RunJob("系统已激活", () => PassText(Chk_Fun.Chk_SysIsActive())));
            lstResult.Items.Add(RunJob("UAC已关闭", () => PassText(Sys_Fun.UacDisable())));
            lstResult.Items.Add(RunJob("DEP", () => PassText(Sys_Fun.DEPDisable())));
            lstResult.Items.Add(RunJob("VA打印机", () => PassText(Sys_Fun.SetupVAprint())));
            lstResult.Items.Add(RunJob("MSTSCAX版本", () =>
            {
                string MstscaxVerInfo;
                bool Pass = Sys_Fun.MstscaxVer(out MstscaxVerInfo);
                return PassText(Pass) + "（" + MstscaxVerInfo + "）";
            }));
            lstResult.Items.Add(RunJob("操作系统版本", () => Sys_Fun.OSVer() ?? "未知"));
            lstResult.Items.Add(RunJob("操作系统及SP", () =>
            {
                // Only the first entry is used, and an empty result throws, which RunJob records
                // as an error; for example, XP with Service Pack 3 gives "xp SP3".
                System_Set.SystemVerInfo VerInfo = Sys_Fun.OsVer()[0];
                return (VerInfo.SystemName ?? "未知") + " SP" + VerInfo.ServicePack;
            }));
            Sys_Fun.DispLog(txtLog);
        }

        //服务操作：1停止，2启动，3重启
        void RunService(int ManagerType)
        {
            // The job name carries the numeric code; for example, restarting VaSvr logs as
            // "服务VaSvr操作3".
            RunJob("服务" + txtService.Text + "操作" + ManagerType, () =>
            {
                // Checking that the service exists first means ServicesRunManager is only called
                // for a name that exists.
                if (!Sys_Fun.IsServiceIsExisted(txtService.Text))
                {
                    return "服务不存在！";
                }
                Sys_Fun.ServicesRunManager(ManagerType, txtService.Text);
                return "完成";
            });
            Sys_Fun.DispLog(txtLog);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            RunService(1);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            RunService(2);
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            RunService(3);
        }

        private void btnStartType_Click(object sender, EventArgs e)
        {
            RunJob("服务" + txtService.Text + "启动类型", () =>
            {
                // The combo text goes through unchanged, and the same text becomes the logged
                // result.
                Sys_Fun.ServicesStartManager(cmbStartType.Text, txtService.Text);
                return cmbStartType.Text;
            });
            Sys_Fun.DispLog(txtLog);
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            RunJob("安装服务" + txtService.Text, () => PassText(Sys_Fun.InstallService(txtService.Text)));
            Sys_Fun.DispLog(txtLog);
        }

        private void btnMail_Click(object sender, EventArgs e)
        {
            // The log is shown before sending because the mail body is txtLog.Text, and the send
            // result itself is shown only after the second DispLog.
            Sys_Fun.DispLog(txtLog);
            RunJob("发送日志", () => PassText(NetClass.SendEmail(txtSmtp.Text, txtMailUser.Text, txtMailPwd.Text, txtMailFrom.Text, txtMailTo.Text, "VA_Chk_Fix日志", txtLog.Text)));
            Sys_Fun.DispLog(txtLog);
        }

        private void btnFtp_Click(object sender, EventArgs e)
        {
            RunJob("上传日志", () =>
            {
                Net_Fun.FtpWeb(txtFtpServer.Text, txtFtpPath.Text, txtFtpUser.Text, txtFtpPwd.Text);
                // FtpWeb must come first, because it supplies the server, path and login that
                // Upload uses for Log.txt.
                Net_Fun.Upload(Application.StartupPath + "\\Log.txt");
                return txtFtpServer.Text + "/" + txtFtpPath.Text;
            });
            Sys_Fun.DispLog(txtLog);
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // This runs outside RunJob, so nothing it does is saved to the log.
            NetClass.SoftUpData();
        }

        private void btnNews_Click(object sender, EventArgs e)
        {
            // The first element is the title and the second is the body; both are empty strings
            // when the page has no news.
            string[] NewsInfo = NetClass.News();
            lblNewsTitle.Text = NewsInfo[0];
            txtNews.Text = NewsInfo[1];
        }
    }
}
