/*
 * Provides the forms with three static network helpers and one FTP uploader that works per
 * instance. SendEmail sends a plain-text UTF-8 message over SMTP with SSL turned on; on failure it
 * shows a message box and returns false. SoftUpData and News both download the same remote text
 * page and cut pieces out of it by searching for runs of pipe characters. Two pipes surround the
 * version number, three surround the update log, and four surround a news item. For the FTP part,
 * FtpWeb must be called on the instance first, because it builds the base URI that Upload later
 * reads from a field.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.Windows.Forms;
using System.IO;

namespace WindowsFormsApplication1
{
    class NetClass
    {

        //发送邮件
        public static bool SendEmail(string SmtpServer, string User, string Pwd, string SendMail,string ToMail,string Title,string Content)
        {
            
            // The message is built outside the try block, so an invalid SendMail or ToMail address
            // throws to the caller instead of producing a false return.
            MailMessage Msg = new MailMessage();

                // The display name is fixed and encoded as UTF-8; only the address comes from
                // SendMail.
                Msg.From = new MailAddress(SendMail, "VA_Chk_Fix", System.Text.Encoding.UTF8);// 发送人的邮箱信息，
                Msg.To.Add(ToMail);
               
                Msg.Subject = Title;
                Msg.Body = Content;
                Msg.IsBodyHtml = false;
                Msg.Priority = MailPriority.High;//邮件优先级
                Msg.BodyEncoding = System.Text.Encoding.UTF8;

                // No port is set, so the client keeps its default port.
                SmtpClient client = new SmtpClient();

                client.Host = SmtpServer;

                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                // SSL is always on, so the server named in SmtpServer must accept a secure
                // connection; User and Pwd are passed as given.
                client.EnableSsl = true;
                client.Credentials = new System.Net.NetworkCredential(User, Pwd);
                try
                {
                    // Send blocks until the server accepts or rejects the message.
                    client.Send(Msg);
                    return true;
                }
                catch (Exception em)
                {
                    
                    // Any failure during sending is shown to the user and swallowed, so callers
                    // see only the false return and never an exception.
                    MessageBox.Show(em.Message,
                    "反馈信息：",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                    return false;
                    
                }
        }

        //自动升级
        public static void SoftUpData()
        {

            try
            {
                string VersionID = new Version(Application.ProductVersion).ToString(2);
                WebClient SoftWebClient = new WebClient();
                // Default credentials let the request through servers that ask for the current
                // Windows login.
                SoftWebClient.Credentials = CredentialCache.DefaultCredentials;
                Byte[] pageData = SoftWebClient.DownloadData("http://update.example/version.html");
                string strWeb = Encoding.UTF8.GetString(pageData);
                // The page is parsed by position only; the first pair of pipes marks where the
                // version number starts.
                int Start_String = strWeb.IndexOf("||");

                // A result of 0 or 1 is treated the same as not found, so the marker must begin at
                // position 2 or later.
                if (Start_String > 1)
                {
                    // Length is the distance between the opening and closing markers. For
                    // "ab||2.1||", Start_String is 2, the closing marker is at 7, Length is 5, and
                    // the substring from 4 with length 3 gives "2.1".
                    int Length = strWeb.IndexOf("||", Start_String + 2) - Start_String;
                    string NewVerID = strWeb.Substring(Start_String + 2, Length - 2);

                    // The update log uses the same distance arithmetic as the version, with a
                    // marker width of 3 instead of 2.
                    int UpdateLogStart = strWeb.IndexOf("|||");
                    if (UpdateLogStart > 1)
                    {
                        int UpdateLogLength = strWeb.IndexOf("|||", UpdateLogStart + 3) - UpdateLogStart;
                        string UpdateLog = strWeb.Substring(UpdateLogStart + 3, UpdateLogLength - 3);

                        // Both values are parsed as doubles using the current culture, so "2.10"
                        // and "2.1" count as equal.
                        if (Convert.ToDouble(NewVerID) == Convert.ToDouble(VersionID))
                        {
                            MessageBox.Show("当前为最新版本，无需升级！",
                           "提示：",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Information);
                        }
                        else if (Convert.ToDouble(NewVerID) > Convert.ToDouble(VersionID))
                        {

                            MessageBox.Show("最新版本：" + NewVerID + "\r\n" + "更新说明：" + UpdateLog,
                            "提示：",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);

                        }
                        else
                        {
                            // Reached when the local version is higher than the published one.
                            MessageBox.Show("居然是内测版！",
                            "提示：",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        MessageBox.Show("获取更新日志出错！",
                        "提示：",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    }


                }
                else
                {
                    MessageBox.Show("获取最新版本出错！",
                    "提示：",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                }  

            }
            catch(WebException err)
            {
                MessageBox.Show(err.Message);
            }
        }

        //新闻
        public static string[] News()
        {
            try
            {
                WebClient SoftWebClient = new WebClient();
                SoftWebClient.Credentials = CredentialCache.DefaultCredentials;
                Byte[] pageData = SoftWebClient.DownloadData("http://update.example/version.html");
                string strWeb = Encoding.UTF8.GetString(pageData);
                // The news item lies between two four-pipe markers and is cut out with the same
                // IndexOf and Substring arithmetic as SoftUpData, using a width of 4.
                int Start_String = strWeb.IndexOf("||||");
                if (Start_String > 1)
                {
                    int Length = strWeb.IndexOf("||||", Start_String + 4) - Start_String;
                    string NewsString = strWeb.Substring(Start_String + 4, Length - 4);

                    // A backquote separates the title from the body. For "Hi`body", SplitNum is 2
                    // and StrLength is 5, so the title is "Hi" and the body is Substring(3, 4),
                    // "body".
                    int SplitNum = NewsString.IndexOf("`");
                    int StrLength = NewsString.Length - SplitNum;
                    string NewsTitle = NewsString.Substring(0, SplitNum);
                    string NewsBody = NewsString.Substring(SplitNum + 1, StrLength - 1);


                    // Index 0 holds the title and index 1 the body; both failure paths return two
                    // empty strings.
                    return new string[] { NewsTitle, NewsBody };
                }
                else
                {
                    return new string[] { "", "" };
                }

            }
            catch (Exception err)
            {
                // Every exception ends here, including a missing closing marker or backquote,
                // where a negative index makes Substring throw. It is shown with its full stack
                // text.
                MessageBox.Show(err.ToString());
                return new string[] { "","" };
                
            }
        }

        //FTP
        //ftp服务器IP地址
        private string ftpServerIP;
        //指定FTP连接成功后的当前目录, 如果不指定即默认为根目录
        private string ftpRemotePath;
        //ftp用户名
        private string ftpUserID;
        //ftp用户密码
        private string ftpPassword;
        //ftp服务器地址
        private string ftpURI;

        public void FtpWeb(string FtpServerIP, string FtpRemotePath, string FtpUserID, string FtpPassword)
        {
            ftpServerIP = FtpServerIP;
            ftpRemotePath = FtpRemotePath;
            ftpUserID = FtpUserID;
            ftpPassword = FtpPassword;
            ftpURI = "ftp://" + ftpServerIP + "/" + ftpRemotePath + "/";
        }

        //上传
        public  void Upload(string filename)
        {
            FileInfo fileInf = new FileInfo(filename);
            // Only the file name is appended, so the remote file keeps its local name inside the
            // configured directory.
            string uri = ftpURI + fileInf.Name;
            FtpWebRequest reqFTP;

            // 根据uri创建FtpWebRequest对象 
            reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(uri));
            // ftp用户名和密码
            reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
            // 默认为true，连接不会被关闭
            // 在一个命令之后被执行
            reqFTP.KeepAlive = false;
            // 指定执行什么命令
            reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
            // 指定数据传输类型
            reqFTP.UseBinary = true;
            // 上传文件时通知服务器文件的大小
            reqFTP.ContentLength = fileInf.Length;
            // 缓冲大小设置为2kb
            int buffLength = 2048;
            // The 2048-byte buffer is reused for every chunk, and each write passes contentLen so
            // a short final read is not padded.
            byte[] buff = new byte[buffLength];
            int contentLen;

            // 打开一个文件流 (System.IO.FileStream) 去读上传的文件
            FileStream fs = fileInf.OpenRead();

            // If the copy fails, the local file stream is closed and the same exception is
            // rethrown to the caller.
            try
            {
                // 把上传的文件写入流
                Stream strm = reqFTP.GetRequestStream();
                // 每次读文件流的2kb
                contentLen = fs.Read(buff, 0, buffLength);
                // 流内容没有结束
                while (contentLen != 0)
                {
                    // 把内容从file stream 写入 upload stream
                    strm.Write(buff, 0, contentLen);
                    // Read returns 0 only at end of file, which ends the loop.
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                // 关闭两个流
                strm.Close();
                fs.Close();
            }
            catch (Exception)
            {
                fs.Close();
                throw;
            }
        }

        
    }
}
