using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SydeZo.StationMaster
{
    public partial class Main : Form
    {
        #region Properties and Fields
        private Process? clientProcess;
        #endregion
        #region ctor
        public Main()
        {
            InitializeComponent();
        }
        #endregion
        private void Main_Load(object sender, EventArgs e)
        {
            
        }
        #region Clients
        /// <summary>
        /// The same single-process guard applies here, but these buttons are never enabled or
        /// disabled. Repeated start clicks are ignored while a process is tracked; a process that
        /// failed to start is not kept.
        /// </summary>
        private void btnStartClient_Click(object sender, EventArgs e)
        {
            try
            {
                if (clientProcess == null)
                {
                    clientProcess = new Process();
                    clientProcess.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "SydeZo.ClientConnect.exe";
                    clientProcess.Start();
                }
            }
            catch (System.Exception ex)
            {
                clientProcess?.Dispose();
                clientProcess = null;
                MessageBox.Show(ex.Message, this.Text);
            }
        }
        private void btnStopClient_Click(object sender, EventArgs e)
        {
            try
            {
                StopClient();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text);
            }
        }
        /// <summary>
        /// If the process has already exited or was never started, Kill is skipped. The field is
        /// then cleared so the next start launches a new process.
        /// </summary>
        private void StopClient()
        {
            if (clientProcess?.HasExited == false)
                clientProcess?.Kill();
            clientProcess?.Dispose();
            clientProcess = null;
        }
        #endregion
    }
}
