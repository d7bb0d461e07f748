/*
 * Launches and stops one field-client process from this program's folder, shows that client's
 * newest log, and leads to the admin settings. The loaded user is kept for the settings step.
 * While a client is held, Start and Settings are disabled and Stop is enabled; a successful stop
 * reverses this.
 */
using SydeZo.ClientConnect.Common;
using SydeZo.ClientConnect.Common.Model;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SydeZo.StationMaster
{
    public partial class FieldClientHome : Form
    {
        #region Properties and Fields
        /// <summary>
        /// This is null when no client is tracked. It is set on a start and cleared only by
        /// StopClient or by a failed start.
        /// </summary>
        private Process? clientProcess;
        private SydeZoUser sydeZoUser { get; set; }
        #endregion
        #region ctor
        public FieldClientHome()
        {
            InitializeComponent();
        }
        #endregion
        #region Clients
        /// <summary>
        /// Only one child process is tracked per form. While one is held, another click starts
        /// nothing, even if that process has already exited; a process that failed to start is not
        /// kept.
        /// </summary>
        private void StartClient_Click(object sender, EventArgs e)
        {
            try
            {
                if (clientProcess == null)
                {
                    clientProcess = new Process();
                    clientProcess.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "SydeZo.FieldConnect.exe";
                    clientProcess.Start();
                }
                btnStartClient.Enabled = false;
                btnStopClient.Enabled = true;
                btnSettings.Enabled = false;

            }
            catch (System.Exception ex)
            {
                // Disposing and resetting here lets the next click build a new Process instead of
                // being blocked by the failed one.
                clientProcess?.Dispose();
                clientProcess = null;
                MessageBox.Show(ex.Message, this.Text);
            }
        }

        private void StopClient_Click(object sender, EventArgs e)
        {
            try
            {
                // If StopClient throws, the buttons keep their running state, so Stop can be
                // clicked again.
                StopClient();
                btnStartClient.Enabled = true;
                btnStopClient.Enabled = false;
                btnSettings.Enabled = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text);
            }
        }

        private void StopClient()
        {
            // With nothing tracked, the nullable comparison yields null rather than false, so Kill
            // is skipped. A process that has already exited is only disposed.
            if (clientProcess?.HasExited == false)
                clientProcess?.Kill();
            clientProcess?.Dispose();
            clientProcess = null;
        }
        #endregion
        /// <summary>
        /// Shows the newest log of the field client, which writes logs/sydezoclient*.txt in its
        /// working folder, the one it inherits from this program.
        /// </summary>
        private void btnShowLog_Click(object sender, EventArgs e)
        {
            var logFolder = new DirectoryInfo("logs");
            // The folder is relative to the current working folder. Among the matching files, the
            // one with the latest write time is chosen.
            var logFile = logFolder.Exists ? logFolder.GetFiles("sydezoclient*.txt").OrderBy(f => f.LastWriteTime).LastOrDefault() : null;
            if (logFile == null)
            {
                MessageBox.Show("No field client log found", this.Text);
                return;
            }
            // The field client keeps its log open for writing, so it is read with sharing.
            using (var reader = new StreamReader(new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                txtLog.Text = reader.ReadToEnd();
            }
            // Moving the caret to the end brings the newest lines into view.
            txtLog.SelectionStart = txtLog.TextLength;
            txtLog.ScrollToCaret();
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            AdminPassword adminPassword = new AdminPassword();
            adminPassword.SydeZoUser = sydeZoUser;
            // This form stays hidden while the password dialog is shown modally. It closes after
            // that dialog returns, whether or not the password was accepted.
            this.Hide();
            adminPassword.ShowDialog();
            this.Close();
        } 

        private void FieldClientHome_Load(object sender, EventArgs e)
        {
            // A null user leaves the API label at its designer text, and Settings still passes
            // that null on.
            sydeZoUser = SydeZoClient.GetCurrentSydeZoUser();
            if (sydeZoUser == null)
            {
                MessageBox.Show("Invalid API/User Settings found", "SydeZo Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                lblApiConnected.Text = "API : " + sydeZoUser.ApiUrl + " | User : " + sydeZoUser.UserName;
            }
            // No client is tracked at load, so Stop starts disabled.
            btnStopClient.Enabled = false;
        }
    }
}
