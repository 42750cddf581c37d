/*
 * Static helpers for logging and notifications. Log calls are passed through to
 * Utilities.WriteToLog. An SMS is sent by issuing a GET to a URL built from a format template.
 * Email goes through an SMTP server given by name. Sending errors are caught and written to the
 * log, never thrown to the caller.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Mail;

namespace Neurotec.LicenseCommon
{
    public class Logging
    {
        public static string WriteToLog(string message)
        {
            return Utilities.WriteToLog(message);
        }

        public static string WriteToLog(string format, params object[] args)
        {
            return Utilities.WriteToLog(format, args);
        }

        public static void SendSms(string pageUri, string dstPhone, string message)
        {
            SendSms(pageUri, new string[]{dstPhone}, message);
        }

        public static void SendSms(string pageUri, string[] dstPhones, string message)
        {
            // A null or empty recipient list sends nothing.
            if (dstPhones == null || dstPhones.Length <= 0)
            {
                return;
            }

            // Line breaks are flattened to spaces before encoding. Encoding.ASCII turns any
            // non-ASCII character into '?', and the result is Base64-encoded, so "hi" becomes
            // "aGk=".
            string str = message.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
            foreach(string dstPhone in dstPhones)
            {
                try
                {
                    string base64Str = Convert.ToBase64String(Encoding.ASCII.GetBytes(str));
                    // pageUri is a format string: {0} takes the phone number and {1} the Base64
                    // text, which is inserted as is, including any '+', '/' or '='.
                    string uri = string.Format(pageUri, dstPhone, base64Str);
                    HttpWebRequest webReq = WebRequest.Create(uri) as HttpWebRequest;
                    if (webReq != null)
                    {
                        using (HttpWebResponse webResp = webReq.GetResponse() as HttpWebResponse)
                        {
                            if (webResp != null)
                            {
                                StreamReader sr = new StreamReader(webResp.GetResponseStream());
                                // The gateway's reply is logged with "\n" turned into "\r\n".
                                WriteToLog(sr.ReadToEnd().Replace("\n", "\r\n"));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one number is logged and the loop moves on to the remaining
                    // numbers.
                    WriteToLog("Failed to send sms to {0}. Reason: {1}", dstPhone, ex);
                }
            }
        }

        public static void SendEmail(String srcEmail, String smtp, String dstEmail, String subject, String text)
        {
            SendEmail(srcEmail, smtp, new string[] { dstEmail }, subject, text);
        }

        public static void SendEmail(string srcEmail, String smtp, string[] dstEmails, string subject, string text)
        {
            if (dstEmails == null || dstEmails.Length <= 0)
            {
                return;
            }

            try
            {
                // All recipients share one message, so a single malformed address or SMTP error
                // cancels the whole send and is logged once.
                using (MailMessage mail = new MailMessage { From = new MailAddress(srcEmail) })
                {
                    foreach (string dstEmail in dstEmails)
                    {
                        mail.To.Add(new MailAddress(dstEmail));
                    }
                    mail.Subject = subject;
                    mail.Body = text;
                    using (SmtpClient client = new SmtpClient(smtp))
                    {
                        client.Send(mail);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Failed to send e-mail. Reason: {0}", ex);
            }
        }
    }
}
