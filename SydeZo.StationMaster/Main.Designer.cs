namespace SydeZo.StationMaster
{
    partial class Main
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
            btnShowLog = new Button();
            btnStopClient = new Button();
            btnStartClient = new Button();
            groupBox2 = new GroupBox();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(btnShowLog);
            groupBox1.Controls.Add(btnStopClient);
            groupBox1.Controls.Add(btnStartClient);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(188, 426);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            // 
            // btnShowLog
            // 
            btnShowLog.Location = new System.Drawing.Point(6, 133);
            btnShowLog.Name = "btnShowLog";
            btnShowLog.Size = new System.Drawing.Size(156, 38);
            btnShowLog.TabIndex = 2;
            btnShowLog.Text = "Show Log";
            btnShowLog.UseVisualStyleBackColor = true;
            // 
            // btnStopClient
            // 
            btnStopClient.Location = new System.Drawing.Point(6, 77);
            btnStopClient.Name = "btnStopClient";
            btnStopClient.Size = new System.Drawing.Size(156, 38);
            btnStopClient.TabIndex = 1;
            btnStopClient.Text = "Stop Client";
            btnStopClient.UseVisualStyleBackColor = true;
            btnStopClient.Click += btnStopClient_Click;
            // 
            // btnStartClient
            // 
            btnStartClient.Location = new System.Drawing.Point(6, 22);
            btnStartClient.Name = "btnStartClient";
            btnStartClient.Size = new System.Drawing.Size(156, 38);
            btnStartClient.TabIndex = 0;
            btnStartClient.Text = "Start Client";
            btnStartClient.UseVisualStyleBackColor = true;
            btnStartClient.Click += btnStartClient_Click;
            // 
            // groupBox2
            // 
            groupBox2.Location = new System.Drawing.Point(206, 12);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(582, 426);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            // 
            // Main
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            MaximizeBox = false;
            Name = "Main";
            Text = "SydeZo Station Master";
            Load += Main_Load;
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private GroupBox groupBox1;
        private Button btnShowLog;
        private Button btnStopClient;
        private Button btnStartClient;
        private GroupBox groupBox2;
    }
}
