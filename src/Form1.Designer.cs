using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblVAConfig = new Label();
            this.txtVAConfig = new TextBox();
            this.lblVaSvr = new Label();
            this.txtVaSvr = new TextBox();
            this.btnCheck = new Button();
            this.lstResult = new ListBox();
            this.lblService = new Label();
            this.txtService = new TextBox();
            this.btnStop = new Button();
            this.btnStart = new Button();
            this.btnRestart = new Button();
            this.cmbStartType = new ComboBox();
            this.btnStartType = new Button();
            this.btnInstall = new Button();
            this.txtLog = new TextBox();
            this.lblSmtp = new Label();
            this.txtSmtp = new TextBox();
            this.lblMailUser = new Label();
            this.txtMailUser = new TextBox();
            this.lblMailPwd = new Label();
            this.txtMailPwd = new TextBox();
            this.lblMailFrom = new Label();
            this.txtMailFrom = new TextBox();
            this.lblMailTo = new Label();
            this.txtMailTo = new TextBox();
            this.btnMail = new Button();
            this.lblFtpServer = new Label();
            this.txtFtpServer = new TextBox();
            this.lblFtpPath = new Label();
            this.txtFtpPath = new TextBox();
            this.lblFtpUser = new Label();
            this.txtFtpUser = new TextBox();
            this.lblFtpPwd = new Label();
            this.txtFtpPwd = new TextBox();
            this.btnFtp = new Button();
            this.btnUpdate = new Button();
            this.btnNews = new Button();
            this.lblNewsTitle = new Label();
            this.txtNews = new TextBox();
            this.SuspendLayout();
            this.lblVAConfig.Location = new Point(12, 15);
            this.lblVAConfig.Size = new Size(95, 20);
            this.lblVAConfig.Text = "VA配置文件：";
            this.txtVAConfig.Location = new Point(110, 12);
            this.txtVAConfig.Name = "txtVAConfig";
            this.txtVAConfig.Size = new Size(300, 21);
            this.lblVaSvr.Location = new Point(12, 45);
            this.lblVaSvr.Size = new Size(95, 20);
            this.lblVaSvr.Text = "VaSvr.exe：";
            this.txtVaSvr.Location = new Point(110, 42);
            this.txtVaSvr.Name = "txtVaSvr";
            this.txtVaSvr.Size = new Size(300, 21);
            this.btnCheck.Location = new Point(420, 12);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new Size(92, 51);
            this.btnCheck.Text = "开始检查";
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            this.lstResult.Location = new Point(12, 75);
            this.lstResult.Name = "lstResult";
            this.lstResult.Size = new Size(500, 200);
            this.lblService.Location = new Point(12, 290);
            this.lblService.Size = new Size(95, 20);
            this.lblService.Text = "服务名：";
            this.txtService.Location = new Point(110, 287);
            this.txtService.Name = "txtService";
            this.txtService.Size = new Size(150, 21);
            this.btnStop.Location = new Point(270, 285);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(75, 25);
            this.btnStop.Text = "停止";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            this.btnStart.Location = new Point(350, 285);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(75, 25);
            this.btnStart.Text = "启动";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.btnRestart.Location = new Point(430, 285);
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Size = new Size(82, 25);
            this.btnRestart.Text = "重启";
            this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
            this.cmbStartType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbStartType.Items.AddRange(new object[] { "auto", "demand", "disabled" });
            this.cmbStartType.Location = new Point(110, 317);
            this.cmbStartType.Name = "cmbStartType";
            this.cmbStartType.Size = new Size(150, 20);
            this.btnStartType.Location = new Point(270, 315);
            this.btnStartType.Name = "btnStartType";
            this.btnStartType.Size = new Size(155, 25);
            this.btnStartType.Text = "设置启动类型";
            this.btnStartType.Click += new System.EventHandler(this.btnStartType_Click);
            this.btnInstall.Location = new Point(430, 315);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new Size(82, 25);
            this.btnInstall.Text = "安装服务";
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            this.txtLog.Location = new Point(12, 350);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Vertical;
            this.txtLog.Size = new Size(500, 250);
            this.lblSmtp.Location = new Point(530, 15);
            this.lblSmtp.Size = new Size(95, 20);
            this.lblSmtp.Text = "SMTP服务器：";
            this.txtSmtp.Location = new Point(630, 12);
            this.txtSmtp.Name = "txtSmtp";
            this.txtSmtp.Size = new Size(200, 21);
            this.lblMailUser.Location = new Point(530, 45);
            this.lblMailUser.Size = new Size(95, 20);
            this.lblMailUser.Text = "用户名：";
            this.txtMailUser.Location = new Point(630, 42);
            this.txtMailUser.Name = "txtMailUser";
            this.txtMailUser.Size = new Size(200, 21);
            this.lblMailPwd.Location = new Point(530, 75);
            this.lblMailPwd.Size = new Size(95, 20);
            this.lblMailPwd.Text = "密码：";
            this.txtMailPwd.Location = new Point(630, 72);
            this.txtMailPwd.Name = "txtMailPwd";
            this.txtMailPwd.PasswordChar = '*';
            this.txtMailPwd.Size = new Size(200, 21);
            this.lblMailFrom.Location = new Point(530, 105);
            this.lblMailFrom.Size = new Size(95, 20);
            this.lblMailFrom.Text = "发件人：";
            this.txtMailFrom.Location = new Point(630, 102);
            this.txtMailFrom.Name = "txtMailFrom";
            this.txtMailFrom.Size = new Size(200, 21);
            this.lblMailTo.Location = new Point(530, 135);
            this.lblMailTo.Size = new Size(95, 20);
            this.lblMailTo.Text = "收件人：";
            this.txtMailTo.Location = new Point(630, 132);
            this.txtMailTo.Name = "txtMailTo";
            this.txtMailTo.Size = new Size(200, 21);
            this.btnMail.Location = new Point(630, 160);
            this.btnMail.Name = "btnMail";
            this.btnMail.Size = new Size(200, 25);
            this.btnMail.Text = "发送日志";
            this.btnMail.Click += new System.EventHandler(this.btnMail_Click);
            this.lblFtpServer.Location = new Point(530, 205);
            this.lblFtpServer.Size = new Size(95, 20);
            this.lblFtpServer.Text = "FTP服务器：";
            this.txtFtpServer.Location = new Point(630, 202);
            this.txtFtpServer.Name = "txtFtpServer";
            this.txtFtpServer.Size = new Size(200, 21);
            this.lblFtpPath.Location = new Point(530, 235);
            this.lblFtpPath.Size = new Size(95, 20);
            this.lblFtpPath.Text = "远程路径：";
            this.txtFtpPath.Location = new Point(630, 232);
            this.txtFtpPath.Name = "txtFtpPath";
            this.txtFtpPath.Size = new Size(200, 21);
            this.lblFtpUser.Location = new Point(530, 265);
            this.lblFtpUser.Size = new Size(95, 20);
            this.lblFtpUser.Text = "用户名：";
            this.txtFtpUser.Location = new Point(630, 262);
            this.txtFtpUser.Name = "txtFtpUser";
            this.txtFtpUser.Size = new Size(200, 21);
            this.lblFtpPwd.Location = new Point(530, 295);
            this.lblFtpPwd.Size = new Size(95, 20);
            this.lblFtpPwd.Text = "密码：";
            this.txtFtpPwd.Location = new Point(630, 292);
            this.txtFtpPwd.Name = "txtFtpPwd";
            this.txtFtpPwd.PasswordChar = '*';
            this.txtFtpPwd.Size = new Size(200, 21);
            this.btnFtp.Location = new Point(630, 320);
            this.btnFtp.Name = "btnFtp";
            this.btnFtp.Size = new Size(200, 25);
            this.btnFtp.Text = "上传日志";
            this.btnFtp.Click += new System.EventHandler(this.btnFtp_Click);
            this.btnUpdate.Location = new Point(530, 365);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(145, 25);
            this.btnUpdate.Text = "检查更新";
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnNews.Location = new Point(685, 365);
            this.btnNews.Name = "btnNews";
            this.btnNews.Size = new Size(145, 25);
            this.btnNews.Text = "新闻";
            this.btnNews.Click += new System.EventHandler(this.btnNews_Click);
            this.lblNewsTitle.Location = new Point(530, 400);
            this.lblNewsTitle.Name = "lblNewsTitle";
            this.lblNewsTitle.Size = new Size(300, 20);
            this.txtNews.Location = new Point(530, 425);
            this.txtNews.Multiline = true;
            this.txtNews.Name = "txtNews";
            this.txtNews.ReadOnly = true;
            this.txtNews.Size = new Size(300, 175);
            this.ClientSize = new Size(845, 612);
            this.Controls.AddRange(new Control[] {
            this.lblVAConfig, this.txtVAConfig, this.lblVaSvr, this.txtVaSvr, this.btnCheck, this.lstResult,
            this.lblService, this.txtService, this.btnStop, this.btnStart, this.btnRestart,
            this.cmbStartType, this.btnStartType, this.btnInstall, this.txtLog,
            this.lblSmtp, this.txtSmtp, this.lblMailUser, this.txtMailUser, this.lblMailPwd, this.txtMailPwd,
            this.lblMailFrom, this.txtMailFrom, this.lblMailTo, this.txtMailTo, this.btnMail,
            this.lblFtpServer, this.txtFtpServer, this.lblFtpPath, this.txtFtpPath,
            this.lblFtpUser, this.txtFtpUser, this.lblFtpPwd, this.txtFtpPwd, this.btnFtp,
            this.btnUpdate, this.btnNews, this.lblNewsTitle, this.txtNews});
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "VA服务器检查修复工具";
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Label lblVAConfig;
        private TextBox txtVAConfig;
        private Label lblVaSvr;
        private TextBox txtVaSvr;
        private Button btnCheck;
        private ListBox lstResult;
        private Label lblService;
        private TextBox txtService;
        private Button btnStop;
        private Button btnStart;
        private Button btnRestart;
        private ComboBox cmbStartType;
        private Button btnStartType;
        private Button btnInstall;
        private TextBox txtLog;
        private Label lblSmtp;
        private TextBox txtSmtp;
        private Label lblMailUser;
        private TextBox txtMailUser;
        private Label lblMailPwd;
        private TextBox txtMailPwd;
        private Label lblMailFrom;
        private TextBox txtMailFrom;
        private Label lblMailTo;
        private TextBox txtMailTo;
        private Button btnMail;
        private Label lblFtpServer;
        private TextBox txtFtpServer;
        private Label lblFtpPath;
        private TextBox txtFtpPath;
        private Label lblFtpUser;
        private TextBox txtFtpUser;
        private Label lblFtpPwd;
        private TextBox txtFtpPwd;
        private Button btnFtp;
        private Button btnUpdate;
        private Button btnNews;
        private Label lblNewsTitle;
        private TextBox txtNews;
    }
}
