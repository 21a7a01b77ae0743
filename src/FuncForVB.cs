/*
 * Provides static helpers that take and return simple values: a message box through the Win32
 * MessageBox call, and mail sending over authenticated SMTP. SendMail unpacks one delimited string
 * into eleven settings and hands them to SendAuthenticateMail. That method builds a
 * System.Web.Mail message, adds the attachment only if IsFileExist finds it, and sends it.
 * Failures are reported through MsgBox and Trace and come back as false, or as 0 from SendMail.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;  // For MessageBox
using System.Web.Mail;  // For SendMail
using System.Diagnostics;   // For Trace

namespace FuncForVB
{
    public class FuncMain
    {
        /// <summary>
        /// Imported from User32; passing IntPtr.Zero as hwnd gives the box no owner window.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "MessageBox")]
        private static extern int MessageBox(IntPtr hwnd, string text, string caption, uint type);

        public static int MsgBox(string sParams)
        {
            // Type 0 shows an OK-only box; its return value is ignored, so MsgBox always returns
            // 0.
            MessageBox(IntPtr.Zero, sParams, "Note", 0);
            return 0;
        }

        public static int SendMail(string sParams)
        {
            // Fields are split on the \x1 character and read in fixed order. Fewer than eleven
            // fields throws IndexOutOfRangeException, and a non-numeric port makes Convert.ToInt32
            // throw FormatException.
            string[] sParmArr = sParams.Split("\x1".ToCharArray());
            int i = 0;
            bool bSend = false;
            string sUserAccount = sParmArr[i++];
            string sPsw = sParmArr[i++];
            string sSmtpServer = sParmArr[i++];
            int nPort = Convert.ToInt32(sParmArr[i++]);
            // Any value other than exactly "0" turns SSL on, so both "1" and "no" enable it.
            bool bEnableSSL = sParmArr[i++] != "0";
            string sFromUser = sParmArr[i++];
            string sTo = sParmArr[i++];
            string sSubject = sParmArr[i++];
            string sBody = sParmArr[i++];
            string sAttachFileName = sParmArr[i++];
            bool bShowError = sParmArr[i++] != "0";
            bSend = SendAuthenticateMail(sUserAccount, sPsw, sSmtpServer, nPort, bEnableSSL, sFromUser, sTo, sSubject, sBody, sAttachFileName, bShowError);
            // Maps the bool result to 1 when the mail was sent and 0 on any failure.
            if (!bSend)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// 发送邮件提醒功能（验证方式）
        /// </summary>
        /// <param name="sSmtpServer">SMTP Server. </param>
        /// <param name="sTo">收件人</param>
        /// <param name="sSubject">标题</param>
        /// <param name="sBody">正文</param>
        /// <param name="sAttachFileName">附件文件</param>
        /// <param name="bShowError">是否要显示失败消息</param>
        public static bool SendAuthenticateMail(string sUserAccount, string sPsw, string sSmtpServer, int nPort, bool bEnableSSL, string sFromUser, string sTo, string sSubject, string sBody, string sAttachFileName, bool bShowError)
        {
            MailMessage oMail = new MailMessage();
            oMail.To = sTo;
            // Pairs the display name with the login account, so name X and account Y give "X" <Y>.
            oMail.From = string.Format("\"{0}\" <{1}>", sFromUser, sUserAccount);
            oMail.Subject = sSubject;
            oMail.BodyFormat = MailFormat.Html; // 邮件内容格式为HTML
            oMail.Body = sBody;
            // A port of 0 counts as unset and falls back to 25, the standard SMTP port.
            if (nPort == 0)
            {
                nPort = 25;
            }
            // These CDO configuration fields set basic authentication with the account and
            // password, a 10-second connection timeout, and SSL as True or False.
            oMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", nPort.ToString());
            oMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
            oMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", sUserAccount);
            oMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", sPsw);
            oMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpconnectiontimeout", "10");
            oMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", bEnableSSL.ToString());

            // SmtpServer is static, so this value is shared by every send in the process.
            SmtpMail.SmtpServer = sSmtpServer; // 指定邮件服务器，也可以是域名或IP地址
                                               // 加载附件
            if (IsFileExist(sAttachFileName))
            {
                try
                {
                    MailAttachment oAttach = new MailAttachment(sAttachFileName);
                    oMail.Attachments.Add(oAttach);
                }
                catch
                {
                    return false;
                }
            }
            try
            {
                SmtpMail.Send(oMail);
            }
            catch (Exception ex)
            {
                // Send errors are shown only when bShowError is set, but they are always traced.
                if (bShowError)
                {
                    MsgBox(ex.Message);
                }

                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        public static bool IsFileExist(string sFileName)
        {
            // Null and empty names both count as no file.
            if (String.IsNullOrEmpty(sFileName))
            {
                return false; // 检查文件名为空或只为Nothing
            }
            return System.IO.File.Exists(sFileName);
        }
    }
}
