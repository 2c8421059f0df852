/*
 * Lets the user edit the e-mail account settings in a form and stores them as XML through
 * XmlSerializer. The constructor first loads the saved settings, or the defaults, into
 * SendEmailsSettings, then builds the layout and copies those settings into the fields. OK checks
 * the port, builds a new SendEmails from the fields, writes it to the file and closes the form.
 * LoadSettings and SaveSettings are static, so other code can read or write the same file without
 * opening the form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CyneVex.Helpers
{
    /// <summary>
    /// E-mail settings of CyneVex and QXAutotrader (SMTP server, port, SSL, account, sender and
    /// recipient), kept in EmailSettings.xml beside the program. SendEmailsSettings is never null:
    /// with no saved file it holds the default account (SendEmails.GetDefaultSmtpSettings).
    /// OK saves the edits and closes with DialogResult.OK.
    /// </summary>
    public class EmailConfiguration : Form
    {
        /// <summary>
        /// The path is rebuilt on every access from the application's base directory, so the file
        /// is found whatever the current working directory is.
        /// </summary>
        public static string SettingsFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailSettings.xml");

        public SendEmails SendEmailsSettings { get; set; }

        private readonly TextBox textSmtpServer = new TextBox { Name = "textSmtpServer" };
        private readonly TextBox textSmtpPort = new TextBox { Name = "textSmtpPort" };
        private readonly CheckBox chEnableSsl = new CheckBox { Name = "chEnableSsl", Text = "SSL" };
        private readonly TextBox textUserName = new TextBox { Name = "textUserName" };
        private readonly TextBox textPassword = new TextBox { Name = "textPassword", UseSystemPasswordChar = true };
        private readonly TextBox textFromEmail = new TextBox { Name = "textFromEmail" };
        private readonly TextBox textToEmail = new TextBox { Name = "textToEmail" };

        public EmailConfiguration()
        {
            Text = "E-mail Configuration";
            Width = 380;
            Height = 300;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // This must run before UpdateUIFromSettings at the end of the constructor, which reads
            // every property of this object.
            SendEmailsSettings = LoadSettings();
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            // Each call adds two controls to the two-column table, so a label and its control fill
            // one row; an empty label keeps the checkbox and the buttons in the right-hand column.
            void Row(string label, Control control)
            {
                control.Dock = DockStyle.Fill;
                table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(control);
            }
            Row("SMTP server:", textSmtpServer);
            Row("Port:", textSmtpPort);
            Row("", chEnableSsl);
            Row("User name:", textUserName);
            Row("Password:", textPassword);
            Row("From:", textFromEmail);
            Row("To:", textToEmail);
            var ok = new Button { Name = "btnOK", Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                // When the port is not an integer, the dialog stays open with the fields as typed
                // and nothing is saved.
                if (!int.TryParse(textSmtpPort.Text, out var port))
                {
                    MessageBox.Show(this, "Please enter a valid port number.", "E-mail Configuration");
                    return;
                }
                // A new object replaces the loaded one, so a reference taken earlier to
                // SendEmailsSettings still points to the old values.
                SendEmailsSettings = new SendEmails
                {
                    SmtpServer = textSmtpServer.Text.Trim(),
                    SmtpPort = port,
                    EnableSsl = chEnableSsl.Checked,
                    AccountUserName = textUserName.Text.Trim(),
                    AccountPass = textPassword.Text,
                    FromEmail = textFromEmail.Text.Trim(),
                    ToEmail = textToEmail.Text.Trim()
                };
                SaveSettings(SendEmailsSettings);
                // The OK button has no DialogResult of its own, so the result is set here only
                // after the save succeeds; if SaveSettings throws, the form stays open.
                DialogResult = DialogResult.OK;
                Close();
            };
            Row("", ok);
            Row("", cancel);
            CancelButton = cancel;
            Controls.Add(table);
            UpdateUIFromSettings();
        }

        /// <summary>Shows SendEmailsSettings in the fields.</summary>
        public void UpdateUIFromSettings()
        {
            textSmtpServer.Text = SendEmailsSettings.SmtpServer;
            textSmtpPort.Text = SendEmailsSettings.SmtpPort.ToString();
            chEnableSsl.Checked = SendEmailsSettings.EnableSsl;
            textUserName.Text = SendEmailsSettings.AccountUserName;
            textPassword.Text = SendEmailsSettings.AccountPass;
            textFromEmail.Text = SendEmailsSettings.FromEmail;
            textToEmail.Text = SendEmailsSettings.ToEmail;
        }

        public static SendEmails LoadSettings()
        {
            // When the file is missing, the defaults are returned without being written to disk; a
            // file that does not deserialize as SendEmails makes XmlSerializer throw.
            if (File.Exists(SettingsFile))
            {
                using (var stream = File.OpenRead(SettingsFile))
                {
                    return (SendEmails)new XmlSerializer(typeof(SendEmails)).Deserialize(stream);
                }
            }
            var defaults = new SendEmails();
            SendEmails.GetDefaultSmtpSettings(defaults);
            return defaults;
        }

        public static void SaveSettings(SendEmails settings)
        {
            // File.Create replaces any existing file, so the whole settings object is written each
            // time.
            using (var stream = File.Create(SettingsFile))
            {
                new XmlSerializer(typeof(SendEmails)).Serialize(stream, settings);
            }
        }
    }
}
