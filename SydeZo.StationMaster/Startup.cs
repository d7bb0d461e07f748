/*
 * Start-up Windows Forms window with two tabs: a settings tab that takes an API URL and station
 * key, and a login tab that takes credentials and a client type. The Update button builds a new
 * SydeZoUser from the settings fields and checks it through SydeZoClient. The login path checks
 * the URL, then calls SydeZoClient.RefreshToken with the text box values, constructs
 * TransporterHome and exits the process so the user restarts. SydeZoUser is state shared by the
 * Load handler, both validators and CreateTransporterHome. Both validators also switch the
 * selected tab as a side effect.
 */
using SydeZo.ClientConnect.Common;
using SydeZo.ClientConnect.Common.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows.Forms;

namespace SydeZo.StationMaster
{
    /// <summary>
    /// Start-up window. Set ShowSettings and SydeZoUser before the form loads, because only
    /// Startup_Load reads them.
    /// </summary>
    public class Startup : Form
    {
        /// <summary>
        /// When true, Startup_Load opens on the settings tab instead of the login tab.
        /// </summary>
        public bool ShowSettings { get; set; }

        /// <summary>
        /// Supplies the prefilled URL, station key and user name, and is the object both API checks
        /// send; null skips all prefill.
        /// </summary>
        public SydeZoUser SydeZoUser { get; set; }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TabControl tabMain;
        private TabPage tabPageLogin;
        private TabPage tabPageSettings;
        private GroupBox grpTitle;
        private Label lblAppTitle;
        private Button btnUpdateUrl;
        private TextBox txtApiUrl;
        private Label label1;
        private GroupBox groupBox1;
        private TextBox txtUserName;
        private Label label2;
        private TextBox txtPassword;
        private Label label3;
        private Button btnLogin;
        private Label label4;
        private ComboBox cmbClientType;
        private TextBox txtStationKey;
        private Label label5;

        public Startup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Validating the stored URL here selects a tab whether the check passes or fails, so the
        /// settings tab is selected again afterwards when ShowSettings asks for it.
        /// </summary>
        private void Startup_Load(object sender, EventArgs e)
        {
            // Items.Clear in LoadClientTypes keeps a repeated load from duplicating the entries.
            LoadClientTypes();

            if (ShowSettings)
            {
                tabMain.SelectedTab = tabMain.TabPages["tabPageSettings"];
            }

            // A null user leaves every field empty, and the tab is login unless ShowSettings chose
            // settings.
            if (SydeZoUser != null)
            {
                // Only an exactly empty ApiUrl skips the prefill and the online check; a null
                // ApiUrl is not equal to "" and still enters this branch.
                if (SydeZoUser.ApiUrl != "")
                {
                    txtApiUrl.Text = SydeZoUser.ApiUrl;
                    txtStationKey.Text = SydeZoUser.StationKey;
                    // Example: with ShowSettings true and a reachable API, ValidateApiUrl switches
                    // to login and this line switches back; with an unreachable API, settings is
                    // already selected.
                    if (ValidateApiUrl() && ShowSettings)
                        tabMain.SelectedTab = tabMain.TabPages["tabPageSettings"];
                }
                if (SydeZoUser.UserName != "")
                {
                    txtUserName.Text = SydeZoUser.UserName;
                }

            }
        }
        private void LoadClientTypes()
        {
            cmbClientType.Items.Clear();

            // Index 0 is a placeholder that btnLogin_Click rejects, because it requires
            // SelectedIndex of 1 or more; cmbClientType.Text is passed unchanged to RefreshToken.
            cmbClientType.Items.Add("SELECT");
            cmbClientType.Items.Add("Transporter");
            cmbClientType.Items.Add("Operator");
            cmbClientType.Items.Add("FieldClient");

            cmbClientType.SelectedIndex = 0;
            // DropDownList blocks free typing, so Text is always one of these four items.
            cmbClientType.DropDownStyle = ComboBoxStyle.DropDownList;

        }
        /// <summary>
        /// Checks the URL held in SydeZoUser, not the text box. Success shows the login tab and
        /// failure the settings tab. On an exception the tab is left as it is.
        /// </summary>
        private bool ValidateApiUrl()
        {
            try
            {
                if (SydeZoClient.IsApiOnline(SydeZoUser))
                {
                    // TabPages[0] is tabPageLogin, the first page added to tabMain in
                    // InitializeComponent.
                    tabMain.SelectedTab = tabMain.TabPages[0];
                    return true;
                }
                else
                {
                    tabMain.SelectedTab = tabMain.TabPages["tabPageSettings"];
                    MessageBox.Show("Unable to reach the given URL, please correct it or try again later", "SydeZo Station Master");
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SydeZo Station Master");
            }
            return false;
        }
        /// <summary>
        /// Mirrors ValidateApiUrl for the station key in SydeZoUser: a valid key shows login, an
        /// invalid key shows settings and a message, and an exception shows its message and returns
        /// false with the tab unchanged.
        /// </summary>
        private bool ValidateStationKey()
        {
            try
            {
                if (SydeZoClient.IsStationKeyValid(SydeZoUser))
                {
                    tabMain.SelectedTab = tabMain.TabPages[0];
                    return true;
                }
                else
                {
                    tabMain.SelectedTab = tabMain.TabPages["tabPageSettings"];
                    MessageBox.Show("Invalid Station Key", "SydeZo Station Master");
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SydeZo Station Master");
            }
            return false;
        }

        private void btnUpdateUrl_Click(object sender, EventArgs e)
        {
            if (txtApiUrl.Text.Trim() == "")
            {
                MessageBox.Show("Please provide a valid API Url", "SydeZo Station Master");
            }
            else
            {
                // A new object replaces the old one and only these two properties are set, so a
                // user name passed in at start-up is not carried over.
                SydeZoUser = new SydeZoUser { ApiUrl = txtApiUrl.Text.Trim(), StationKey = txtStationKey.Text.Trim() };
                // Both checks run even when the URL check fails, so two message boxes can appear,
                // and the later check decides the tab. Example: URL reachable but key invalid
                // gives login, then settings.
                ValidateApiUrl();
                ValidateStationKey();
            }
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // Values are trimmed first, so whitespace-only input counts as empty; the station key
            // is not required here.
            if (txtApiUrl.Text.Trim() == "" || txtUserName.Text.Trim() == "" || txtPassword.Text.Trim() == "")
            {
                MessageBox.Show("Please provide a valid Api Url, Username and Password", "SydeZo Station Master");
            }
            else if (cmbClientType.SelectedIndex < 1)
            {
                MessageBox.Show("Please select a Client Type", "SydeZo Station Master");
            }
            else
            {

                // This checks the URL stored in SydeZoUser from start-up or the last Update, while
                // RefreshToken below receives the text box value.
                if (ValidateApiUrl())
                {
                    try
                    {
                        if (SydeZoClient.RefreshToken(txtApiUrl.Text.Trim(), txtUserName.Text.Trim(), txtPassword.Text.Trim(), cmbClientType.Text, txtStationKey.Text.Trim()))
                        {
                            // The TransporterHome instance is not kept; after the message the
                            // process exits with code 0.
                            CreateTransporterHome();
                            MessageBox.Show("Credentials updated successfully. Please re-start the application", "SydeZo Station Master", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            Environment.Exit(0);
                        }
                        else
                        {
                            MessageBox.Show("Invalid User or Password", "SydeZo Station Master", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "SydeZo Station Master", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }


            }
        }

        // Kept apart from btnLogin_Click: a method that names a WPF type cannot run where WPF is missing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTransporterHome()
        {
            new TransporterHome(SydeZoUser);
        }

        private void Startup_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Environment.Exit ends the whole process, so closing this window closes the
            // application.
            Environment.Exit(0);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here and only
            // base.Dispose does any work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tabMain = new TabControl();
            tabPageLogin = new TabPage();
            groupBox1 = new GroupBox();
            label4 = new Label();
            cmbClientType = new ComboBox();
            btnLogin = new Button();
            txtPassword = new TextBox();
            label3 = new Label();
            txtUserName = new TextBox();
            label2 = new Label();
            tabPageSettings = new TabPage();
            btnUpdateUrl = new Button();
            txtApiUrl = new TextBox();
            label1 = new Label();
            grpTitle = new GroupBox();
            lblAppTitle = new Label();
            txtStationKey = new TextBox();
            label5 = new Label();
            tabMain.SuspendLayout();
            tabPageLogin.SuspendLayout();
            groupBox1.SuspendLayout();
            tabPageSettings.SuspendLayout();
            grpTitle.SuspendLayout();
            SuspendLayout();
            // 
            // tabMain
            // 
            tabMain.Controls.Add(tabPageLogin);
            tabMain.Controls.Add(tabPageSettings);
            tabMain.Location = new Point(1, 117);
            tabMain.Margin = new Padding(3, 4, 3, 4);
            tabMain.Name = "tabMain";
            tabMain.SelectedIndex = 0;
            tabMain.Size = new Size(899, 483);
            tabMain.TabIndex = 0;
            // 
            // tabPageLogin
            // 
            tabPageLogin.Controls.Add(groupBox1);
            tabPageLogin.Location = new Point(4, 29);
            tabPageLogin.Margin = new Padding(3, 4, 3, 4);
            tabPageLogin.Name = "tabPageLogin";
            tabPageLogin.Padding = new Padding(3, 4, 3, 4);
            tabPageLogin.Size = new Size(891, 450);
            tabPageLogin.TabIndex = 0;
            tabPageLogin.Text = "Login";
            tabPageLogin.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(cmbClientType);
            groupBox1.Controls.Add(btnLogin);
            groupBox1.Controls.Add(txtPassword);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(txtUserName);
            groupBox1.Controls.Add(label2);
            groupBox1.Location = new Point(231, 32);
            groupBox1.Margin = new Padding(3, 4, 3, 4);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(3, 4, 3, 4);
            groupBox1.Size = new Size(367, 317);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(45, 173);
            label4.Name = "label4";
            label4.Size = new Size(82, 20);
            label4.TabIndex = 6;
            label4.Text = "Client Type";
            // 
            // cmbClientType
            // 
            cmbClientType.FormattingEnabled = true;
            cmbClientType.Location = new Point(46, 196);
            cmbClientType.Margin = new Padding(3, 4, 3, 4);
            cmbClientType.Name = "cmbClientType";
            cmbClientType.Size = new Size(293, 28);
            cmbClientType.TabIndex = 4;
            // 
            // btnLogin
            // 
            btnLogin.Location = new Point(206, 248);
            btnLogin.Margin = new Padding(3, 4, 3, 4);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new Size(134, 39);
            btnLogin.TabIndex = 5;
            btnLogin.Text = "Login";
            btnLogin.UseVisualStyleBackColor = true;
            btnLogin.Click += btnLogin_Click;
            // 
            // txtPassword
            // 
            txtPassword.Location = new Point(46, 132);
            txtPassword.Margin = new Padding(3, 4, 3, 4);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(293, 27);
            txtPassword.TabIndex = 3;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(43, 108);
            label3.Name = "label3";
            label3.Size = new Size(70, 20);
            label3.TabIndex = 2;
            label3.Text = "Password";
            // 
            // txtUserName
            // 
            txtUserName.Location = new Point(46, 64);
            txtUserName.Margin = new Padding(3, 4, 3, 4);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new Size(293, 27);
            txtUserName.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(43, 40);
            label2.Name = "label2";
            label2.Size = new Size(82, 20);
            label2.TabIndex = 0;
            label2.Text = "User Name";
            // 
            // tabPageSettings
            // 
            tabPageSettings.Controls.Add(txtStationKey);
            tabPageSettings.Controls.Add(label5);
            tabPageSettings.Controls.Add(btnUpdateUrl);
            tabPageSettings.Controls.Add(txtApiUrl);
            tabPageSettings.Controls.Add(label1);
            tabPageSettings.Location = new Point(4, 29);
            tabPageSettings.Margin = new Padding(3, 4, 3, 4);
            tabPageSettings.Name = "tabPageSettings";
            tabPageSettings.Padding = new Padding(3, 4, 3, 4);
            tabPageSettings.Size = new Size(891, 450);
            tabPageSettings.TabIndex = 1;
            tabPageSettings.Text = "*";
            tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // btnUpdateUrl
            // 
            btnUpdateUrl.Location = new Point(35, 154);
            btnUpdateUrl.Margin = new Padding(3, 4, 3, 4);
            btnUpdateUrl.Name = "btnUpdateUrl";
            btnUpdateUrl.Size = new Size(111, 39);
            btnUpdateUrl.TabIndex = 2;
            btnUpdateUrl.Text = "Update";
            btnUpdateUrl.UseVisualStyleBackColor = true;
            btnUpdateUrl.Click += btnUpdateUrl_Click;
            // 
            // txtApiUrl
            // 
            txtApiUrl.Location = new Point(35, 45);
            txtApiUrl.Margin = new Padding(3, 4, 3, 4);
            txtApiUrl.Name = "txtApiUrl";
            txtApiUrl.Size = new Size(789, 27);
            txtApiUrl.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(35, 21);
            label1.Name = "label1";
            label1.Size = new Size(54, 20);
            label1.TabIndex = 0;
            label1.Text = "API Url";
            // 
            // grpTitle
            // 
            grpTitle.Controls.Add(lblAppTitle);
            grpTitle.Location = new Point(6, 8);
            grpTitle.Margin = new Padding(3, 4, 3, 4);
            grpTitle.Name = "grpTitle";
            grpTitle.Padding = new Padding(3, 4, 3, 4);
            grpTitle.Size = new Size(895, 101);
            grpTitle.TabIndex = 1;
            grpTitle.TabStop = false;
            // 
            // lblAppTitle
            // 
            lblAppTitle.AutoSize = true;
            lblAppTitle.Font = new Font("Segoe UI", 24F, FontStyle.Regular, GraphicsUnit.Point);
            lblAppTitle.Location = new Point(7, 4);
            lblAppTitle.Name = "lblAppTitle";
            lblAppTitle.Size = new Size(458, 54);
            lblAppTitle.TabIndex = 0;
            lblAppTitle.Text = "SydeZo Station Master";
            // 
            // txtStationKey
            // 
            txtStationKey.Location = new Point(35, 104);
            txtStationKey.Margin = new Padding(3, 4, 3, 4);
            txtStationKey.Name = "txtStationKey";
            txtStationKey.Size = new Size(337, 27);
            txtStationKey.TabIndex = 4;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(35, 80);
            label5.Name = "label5";
            label5.Size = new Size(84, 20);
            label5.TabIndex = 3;
            label5.Text = "Station Key";
            // 
            // Startup
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(914, 600);
            Controls.Add(grpTitle);
            Controls.Add(tabMain);
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Startup";
            Text = "SydeZo";
            FormClosed += Startup_FormClosed;
            Load += Startup_Load;
            tabMain.ResumeLayout(false);
            tabPageLogin.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            tabPageSettings.ResumeLayout(false);
            tabPageSettings.PerformLayout();
            grpTitle.ResumeLayout(false);
            grpTitle.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
