/*
 * Runs the subscription request window. The constructor copies the request code, application name,
 * a third-party message and buyer details from the license into the form, and keeps the license
 * for later. The user can copy, save or email the request code, then load or type the subscription
 * code that comes back, which Subscribe hands to the stored license before the window closes. File
 * and message dialogs come from Windows Forms, although this window is WPF.
 */
using System;
using System.IO;
using System.Windows;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace JalveBex
{
    public partial class Dlg_License : Window
    {
        /// <summary>
        /// Application name taken from the license; it is used in the saved file name, the mail
        /// sender name and the subject.
        /// </summary>
        string mvar_appName;
        /// <summary>
        /// The license passed to the constructor; Btn_Subscribe_Click later sends the entered code
        /// to this same reference.
        /// </summary>
        Dravirio_License mvar_myLicense;

        public Dlg_License(Dravirio_License myLicense)
        {
            InitializeComponent();
            this.RCode.Text = myLicense.GetRequestCode();
            Message3dPartyApp.Text = myLicense.Message3PartApp;
            this.mvar_appName = myLicense.AppName;
            this.Rpirkejas.Text = myLicense.Buyer.Pavadinimas;
            this.Rpirkejoadresas.Text = myLicense.Buyer.Adresas;
            this.Rpirkejokodas.Text = myLicense.Buyer.Kodas;
            this.Rpirkejopastas.Text = myLicense.Buyer.ElPastas;
            this.Rpirkejotelefonas.Text = myLicense.Buyer.Telefonas;
            this.mvar_myLicense = myLicense;
            this.useCommand.Content = "Automatiškai užkraunami aktyvūs veiklos duomenys, kad juos pakeisti naudok komandą „" + myLicense.ActivityDetailsCommandName + "“";
        }

        private void Btn_RCsave_Click(object sender, EventArgs e)
        {
            // While the request code is empty, nothing is saved and no dialog opens.
            if (this.RCode.Text.Length > 0)
            {
                // The suggested name joins machine name, application name and today's date in the
                // current culture's short format; the dialog adds the .txt extension from its
                // filter.
                string filename = Environment.MachineName + "_" + this.mvar_appName + "_RequestCode_" + System.DateTime.Today.ToShortDateString();
                System.Windows.Forms.SaveFileDialog fd = new System.Windows.Forms.SaveFileDialog
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Filter = "Tekstinis failas (*.txt)|*.txt",
                    RestoreDirectory = true,
                    FileName = filename,
                    Title = "Išsaugoti užklausos kodą",
                    CheckFileExists = false
                };
                // The file is written only when the user picks OK; File.WriteAllText replaces any
                // existing content.
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    File.WriteAllText(fd.FileName, this.RCode.Text);
                }
            }
        }

        private void Btn_SCopen_Click(object sender, EventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog())
            {
                fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                fd.Filter = "txt files (*.txt)|*.txt";
                fd.RestoreDirectory = true;
                fd.CheckFileExists = true;
                fd.Title = "Atverti prenumeratos kodą";

                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Reads the whole file into the subscription code box, replacing anything
                    // typed there; the using block closes the stream.
                    using (StreamReader sr = new StreamReader(fd.OpenFile()))
                    {
                        this.SCode.Text = sr.ReadToEnd();
                    }
                }
            }
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Btn_Subscribe_Click(object sender, EventArgs e)
        {
            // An empty code does nothing and the window stays open; otherwise the text goes to
            // Subscribe as it is, and the window closes after Subscribe returns.
            if (this.SCode.Text.Length > 0)
            {
                mvar_myLicense.Subscribe(this.SCode.Text);
                this.Close();
            }
        }

        private void Btn_RCsend_Click(object sender, EventArgs e)
        {
            // Buyer name, address and email are required; the code and phone boxes may be empty
            // and are then sent with blank values.
            if (this.Rpirkejas.Text.Length == 0 || this.Rpirkejoadresas.Text.Length == 0 || this.Rpirkejopastas.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Užpildykite pirkėjo pavadinimą, adresą, el. paštą!", "Klaida", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            MimeMessage msj = new MimeMessage();
            msj.From.Add(new MailboxAddress(this.mvar_appName, "orders@mailer.example"));
            msj.Sender = new MailboxAddress(this.mvar_appName, "orders@mailer.example");
            msj.To.Add(new MailboxAddress("Vendor Support", "support@vendor.example"));
            msj.Subject = this.mvar_appName + " prenumerata";
            // The plain-text body puts each buyer field and the months from the subscription box
            // after its label, one per line, and the request code on its own line after its label.
            var builder = new MimeKit.BodyBuilder
            {
                TextBody = ("Pirkėjas: " + this.Rpirkejas.Text +
                          System.Environment.NewLine + "Pirkėjo adresas: " + this.Rpirkejoadresas.Text +
                          System.Environment.NewLine + "Pirkėjo kodas: " + this.Rpirkejokodas.Text +
                          System.Environment.NewLine + "Prenumerata mėn: " + this.Rprenumerata.Text +
                          System.Environment.NewLine + "Pirkėjo el. paštas: " + this.Rpirkejopastas.Text +
                          System.Environment.NewLine + "Pirkėjo telefonas: " + this.Rpirkejotelefonas.Text +
                          System.Environment.NewLine + "Užklausos kodas:" + System.Environment.NewLine + this.RCode.Text + System.Environment.NewLine)
            };
            msj.Body = builder.ToMessageBody();
            try
            {
                using (var client = new SmtpClient())
                {
                    // MailKit counts Timeout in milliseconds, so each network operation gets 500
                    // ms before it fails into the catch blocks below.
                    client.Timeout = 500;
                    // Port 465 with SslOnConnect starts TLS at once on connect instead of
                    // upgrading the connection with STARTTLS.
                    client.Connect("smtp.mailer.example", 465, SecureSocketOptions.SslOnConnect);
                    client.Authenticate("orders@mailer.example", "<SMTP_PASSWORD>");
                    client.Send(msj);
                    System.Windows.Forms.MessageBox.Show("Elektroninis laiškas su prenumeratos užsakymu sėkmingai išsiųstas" + System.Environment.NewLine + "Per kelias valandas nurodytu el. paštu gausite prenumeratos kodą ir sąskaitą apmokėjimui.", "Pranešimas", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            catch (SmtpCommandException ex)
            {
                // Server command errors and every other failure, including connection and
                // authentication, are shown the same way with the exception message; there is no
                // retry.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Klaida", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Klaida", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        private void Btn_RCcopy_Click(object sender, EventArgs e)
        {
            // Copies the current text of the request code box to the clipboard.
            System.Windows.Forms.Clipboard.SetText(this.RCode.Text);
        }
    }
}
