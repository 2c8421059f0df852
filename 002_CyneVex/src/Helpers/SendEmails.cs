/*
 * Holds SMTP settings and sends messages to ToEmail with optional file attachments. SendEmail and
 * SendEmailTo pack their arguments into a PendingEmail and pass it to Send. Send builds the
 * MailMessage, attaches files through AddFiles and ReadFile, and delivers it with SmtpClient. When
 * delivery throws, Send logs the error and saves the PendingEmail as an XML file in
 * PendingEmailsFolder. ResendFailedEmail reads such a file back and sends it again, but lets a
 * failure propagate instead of saving another copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Mail;
using System.Xml.Serialization;

namespace CyneVex.Helpers
{
    /// <summary>
    /// E-mail settings (SMTP host, account, recipient) and the sending of notifications, orders and logs.
    /// A message that cannot be sent is kept in PendingEmails\*.xml beside the program and resent later
    /// (ResendFailedEmail).
    /// </summary>
    public class SendEmails
    {
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; } = 25;
        public bool EnableSsl { get; set; }
        public string AccountUserName { get; set; }
        public string AccountPass { get; set; }
        public string FromEmail { get; set; }
        public string ToEmail { get; set; }
        public bool isDefaultSmtp { get; set; }

        /// <summary>
        /// A message kept for a later resend.
        /// </summary>
        public class PendingEmail
        {
            public string Subject { get; set; }
            public string Body { get; set; }
            public bool IsHtml { get; set; }
            public bool IsError { get; set; }
            public bool ZipFiles { get; set; }
            public int MaxSize { get; set; }
            public List<string> Files { get; set; } = new List<string>();
        }

        public static string PendingEmailsFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PendingEmails"); }
        }

        /// <summary>
        /// The program's own mail account: the SMTP server on this machine.
        /// </summary>
        public static void GetDefaultSmtpSettings(SendEmails settings)
        {
            // Points at an SMTP server on the loopback address with no login and no SSL; the From
            // and To addresses keep their current values.
            settings.SmtpServer = "127.0.0.1";
            settings.SmtpPort = 25;
            settings.EnableSsl = false;
            settings.AccountUserName = "";
            settings.AccountPass = "";
            settings.isDefaultSmtp = true;
        }

        /// <summary>
        /// Sends a message to ToEmail; files longer than maxSize bytes are cut to their last maxSize bytes.
        /// </summary>
        public void SendEmail(string subject, string body, bool isHtml, List<string> files, bool isError, int maxSize = 0)
        {
            // Only this entry point sets IsError, which raises the message priority; a null file
            // list becomes an empty one.
            Send(new PendingEmail { Subject = subject, Body = body, IsHtml = isHtml, IsError = isError, MaxSize = maxSize, Files = files ?? new List<string>() }, true);
        }

        /// <summary>
        /// Sends a message with files to ToEmail, the files packed into one zip archive when zipFile is set.
        /// </summary>
        public void SendEmailTo(string subject, string body, bool isHtml, List<string> files, bool zipFile = false, int maxSize = 0)
        {
            Send(new PendingEmail { Subject = subject, Body = body, IsHtml = isHtml, ZipFiles = zipFile, MaxSize = maxSize, Files = files ?? new List<string>() }, true);
        }

        /// <summary>
        /// Sends a kept message again; throws when it still cannot be sent (the file is left in place).
        /// </summary>
        public void ResendFailedEmail(string xmlPath)
        {
            // This method never deletes the XML file, whether or not sending succeeds.
            PendingEmail email;
            using (var stream = File.OpenRead(xmlPath))
                email = (PendingEmail)new XmlSerializer(typeof(PendingEmail)).Deserialize(stream);
            Send(email, false);
        }

        private void Send(PendingEmail email, bool keepWhenFailed)
        {
            try
            {
                using (var message = new MailMessage())
                {
                    // The sender falls back in order: FromEmail, then AccountUserName if it
                    // contains @, then ToEmail. For example, an empty FromEmail and a user name
                    // without @ make the recipient its own sender.
                    message.From = new MailAddress(string.IsNullOrEmpty(FromEmail) ? (string.IsNullOrEmpty(AccountUserName) || !AccountUserName.Contains("@") ? ToEmail : AccountUserName) : FromEmail);
                    message.To.Add(ToEmail);
                    message.Subject = email.Subject;
                    message.Body = email.Body ?? "";
                    message.IsBodyHtml = email.IsHtml;
                    if (email.IsError)
                        message.Priority = MailPriority.High;
                    AddFiles(message, email);
                    using (var client = new SmtpClient(SmtpServer, SmtpPort))
                    {
                        client.EnableSsl = EnableSsl;
                        // Timeout is in milliseconds, so a send gives up after 30 seconds.
                        client.Timeout = 30000;
                        // Without a user name no credentials are set, which is the case with the
                        // default settings.
                        if (!string.IsNullOrEmpty(AccountUserName))
                            client.Credentials = new NetworkCredential(AccountUserName, AccountPass);
                        client.Send(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.AddToLog("Sending e-mail '" + email.Subject + "' failed: " + ex.Message);
                // A resend rethrows here, so no second copy of its file is saved; a first send
                // ends once the message is stored.
                if (!keepWhenFailed)
                    throw;
                Directory.CreateDirectory(PendingEmailsFolder);
                // A GUID in N format gives a 32-hex-digit name, so saved messages do not overwrite
                // one another.
                using (var stream = File.Create(Path.Combine(PendingEmailsFolder, Guid.NewGuid().ToString("N") + ".xml")))
                    new XmlSerializer(typeof(PendingEmail)).Serialize(stream, email);
            }
        }

        private static byte[] ReadFile(string path, int maxSize)
        {
            // Sharing ReadWrite and Delete lets the file be read while another handle is still
            // writing to it or deleting it.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // Keeps only the tail: a 5000-byte file with maxSize 1000 is read from byte 4000
                // to its end, while maxSize 0 reads everything.
                if (maxSize > 0 && stream.Length > maxSize)
                    stream.Seek(-maxSize, SeekOrigin.End);
                var buffer = new MemoryStream();
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static void AddFiles(MailMessage message, PendingEmail email)
        {
            var files = new List<string>();
            // Paths that are empty or no longer exist are skipped; with none left the message goes
            // out without attachments.
            foreach (string file in email.Files)
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    files.Add(file);
            if (files.Count == 0)
                return;
            if (email.ZipFiles)
            {
                var zip = new MemoryStream();
                // leaveOpen is true, so disposing the archive, which completes the zip, leaves the
                // memory stream usable for the attachment.
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    foreach (string file in files)
                        using (var entry = archive.CreateEntry(Path.GetFileName(file)).Open())
                        {
                            byte[] content = ReadFile(file, email.MaxSize);
                            entry.Write(content, 0, content.Length);
                        }
                // Rewind so the attachment reads the archive from its start.
                zip.Position = 0;
                message.Attachments.Add(new Attachment(zip, "files.zip", "application/zip"));
            }
            else
                foreach (string file in files)
                    message.Attachments.Add(new Attachment(new MemoryStream(ReadFile(file, email.MaxSize)), Path.GetFileName(file)));
        }
    }
}
