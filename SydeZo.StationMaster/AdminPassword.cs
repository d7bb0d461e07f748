/*
 * Puts a password check in front of the Startup dialog. It passes on the user it was given and
 * closes itself once that dialog returns.
 */
using SydeZo.ClientConnect.Common;
using SydeZo.ClientConnect.Common.Model;
using System;
using System.Windows.Forms;

namespace SydeZo.StationMaster
{
    public partial class AdminPassword : Form
    {
        #region Properties and Fields
        public SydeZoUser SydeZoUser { get; set; }
        #endregion
        public AdminPassword()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // This is an exact, case-sensitive comparison with a fixed string. Empty or different
            // text shows the error and leaves the form open for another try.
            if (txtAdminPassword.Text == "ADMIN_PASSWORD_PLACEHOLDER")
            {
                Startup objStartup = new Startup();
                objStartup.SydeZoUser = SydeZoUser;
                this.Hide();
                objStartup.ShowDialog();
                this.Close();
            }
            else
            {
                MessageBox.Show("Invalid Password", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }            
        }

        private void AdminPassword_Load(object sender, EventArgs e)
        {

        }
    }
}
