namespace SydeZo.StationMaster
{
    partial class FieldClientHome
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            groupBox1 = new GroupBox();
            btnSettings = new Button();
            btnShowLog = new Button();
            btnStopClient = new Button();
            btnStartClient = new Button();
            groupBox2 = new GroupBox();
            txtLog = new TextBox();
            groupBox3 = new GroupBox();
            lblApiConnected = new Label();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(btnSettings);
            groupBox1.Controls.Add(btnShowLog);
            groupBox1.Controls.Add(btnStopClient);
            groupBox1.Controls.Add(btnStartClient);
            groupBox1.Location = new System.Drawing.Point(7, 5);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(238, 433);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            // 
            // btnSettings
            // 
            btnSettings.Location = new System.Drawing.Point(57, 385);
            btnSettings.Name = "btnSettings";
            btnSettings.Size = new System.Drawing.Size(140, 30);
            btnSettings.TabIndex = 3;
            btnSettings.Text = "Settings";
            btnSettings.UseVisualStyleBackColor = true;
            btnSettings.Click += btnSettings_Click;
            // 
            // btnShowLog
            // 
            btnShowLog.Location = new System.Drawing.Point(57, 142);
            btnShowLog.Name = "btnShowLog";
            btnShowLog.Size = new System.Drawing.Size(140, 33);
            btnShowLog.TabIndex = 2;
            btnShowLog.Text = "Show Log";
            btnShowLog.UseVisualStyleBackColor = true;
            btnShowLog.Click += btnShowLog_Click;
            // 
            // btnStopClient
            // 
            btnStopClient.Location = new System.Drawing.Point(57, 95);
            btnStopClient.Name = "btnStopClient";
            btnStopClient.Size = new System.Drawing.Size(140, 31);
            btnStopClient.TabIndex = 1;
            btnStopClient.Text = "Stop Client";
            btnStopClient.UseVisualStyleBackColor = true;
            btnStopClient.Click += StopClient_Click;
            // 
            // btnStartClient
            // 
            btnStartClient.Location = new System.Drawing.Point(57, 45);
            btnStartClient.Name = "btnStartClient";
            btnStartClient.Size = new System.Drawing.Size(140, 31);
            btnStartClient.TabIndex = 0;
            btnStartClient.Text = "Start Client";
            btnStartClient.UseVisualStyleBackColor = true;
            btnStartClient.Click += StartClient_Click;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(txtLog);
            groupBox2.Location = new System.Drawing.Point(256, 5);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(532, 379);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            // 
            // txtLog
            // 
            txtLog.Dock = DockStyle.Fill;
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Both;
            txtLog.TabIndex = 0;
            txtLog.WordWrap = false;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(lblApiConnected);
            groupBox3.Location = new System.Drawing.Point(258, 390);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(530, 48);
            groupBox3.TabIndex = 2;
            groupBox3.TabStop = false;
            // 
            // lblApiConnected
            // 
            lblApiConnected.AutoSize = true;
            lblApiConnected.Location = new System.Drawing.Point(11, 17);
            lblApiConnected.Name = "lblApiConnected";
            lblApiConnected.Size = new System.Drawing.Size(34, 15);
            lblApiConnected.TabIndex = 0;
            lblApiConnected.Text = "API : ";
            // 
            // FieldClientHome
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FieldClientHome";
            Text = "FieldClientHome";
            Load += FieldClientHome_Load;
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private GroupBox groupBox1;
        private Button btnShowLog;
        private Button btnStopClient;
        private Button btnStartClient;
        private GroupBox groupBox2;
        private TextBox txtLog;
        private Button btnSettings;
        private GroupBox groupBox3;
        private Label lblApiConnected;
    }
}
