namespace StudioOpcManaged.XmlClient
{
    partial class ConnectionForm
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
            this.lblConnectionName = new System.Windows.Forms.Label();
            this.tbConnectionName = new System.Windows.Forms.TextBox();
            this.lblHostName = new System.Windows.Forms.Label();
            this.tbHostName = new System.Windows.Forms.TextBox();
            this.lblSpectification = new System.Windows.Forms.Label();
            this.tbSpectification = new System.Windows.Forms.TextBox();
            this.lblServerName = new System.Windows.Forms.Label();
            this.tbServerName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.lblPassWord = new System.Windows.Forms.Label();
            this.tbPassWord = new System.Windows.Forms.TextBox();
            this.lblSubscriptionPingRate = new System.Windows.Forms.Label();
            this.tbSubscriptionPingRate = new System.Windows.Forms.TextBox();
            this.lblSubscriptionTimeOut = new System.Windows.Forms.Label();
            this.tbSubscriptionTimeOut = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btncancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblConnectionName
            // 
            this.lblConnectionName.AutoSize = true;
            this.lblConnectionName.Location = new System.Drawing.Point(12, 15);
            this.lblConnectionName.Name = "lblConnectionName";
            this.lblConnectionName.Size = new System.Drawing.Size(120, 13);
            this.lblConnectionName.TabIndex = 20;
            this.lblConnectionName.Text = "ConnectionName";
            // 
            // tbConnectionName
            // 
            this.tbConnectionName.Location = new System.Drawing.Point(140, 12);
            this.tbConnectionName.Name = "tbConnectionName";
            this.tbConnectionName.Size = new System.Drawing.Size(200, 20);
            this.tbConnectionName.TabIndex = 0;
            // 
            // lblHostName
            // 
            this.lblHostName.AutoSize = true;
            this.lblHostName.Location = new System.Drawing.Point(12, 41);
            this.lblHostName.Name = "lblHostName";
            this.lblHostName.Size = new System.Drawing.Size(120, 13);
            this.lblHostName.TabIndex = 21;
            this.lblHostName.Text = "HostName";
            // 
            // tbHostName
            // 
            this.tbHostName.Location = new System.Drawing.Point(140, 38);
            this.tbHostName.Name = "tbHostName";
            this.tbHostName.Size = new System.Drawing.Size(200, 20);
            this.tbHostName.TabIndex = 1;
            // 
            // lblSpectification
            // 
            this.lblSpectification.AutoSize = true;
            this.lblSpectification.Location = new System.Drawing.Point(12, 67);
            this.lblSpectification.Name = "lblSpectification";
            this.lblSpectification.Size = new System.Drawing.Size(120, 13);
            this.lblSpectification.TabIndex = 22;
            this.lblSpectification.Text = "Spectification";
            // 
            // tbSpectification
            // 
            this.tbSpectification.Location = new System.Drawing.Point(140, 64);
            this.tbSpectification.Name = "tbSpectification";
            this.tbSpectification.Size = new System.Drawing.Size(200, 20);
            this.tbSpectification.TabIndex = 2;
            // 
            // lblServerName
            // 
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new System.Drawing.Point(12, 93);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new System.Drawing.Size(120, 13);
            this.lblServerName.TabIndex = 23;
            this.lblServerName.Text = "ServerName";
            // 
            // tbServerName
            // 
            this.tbServerName.Location = new System.Drawing.Point(140, 90);
            this.tbServerName.Name = "tbServerName";
            this.tbServerName.Size = new System.Drawing.Size(200, 20);
            this.tbServerName.TabIndex = 3;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(12, 119);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(120, 13);
            this.lblUserName.TabIndex = 24;
            this.lblUserName.Text = "UserName";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(140, 116);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(200, 20);
            this.tbUserName.TabIndex = 4;
            // 
            // lblPassWord
            // 
            this.lblPassWord.AutoSize = true;
            this.lblPassWord.Location = new System.Drawing.Point(12, 145);
            this.lblPassWord.Name = "lblPassWord";
            this.lblPassWord.Size = new System.Drawing.Size(120, 13);
            this.lblPassWord.TabIndex = 25;
            this.lblPassWord.Text = "PassWord";
            // 
            // tbPassWord
            // 
            this.tbPassWord.Location = new System.Drawing.Point(140, 142);
            this.tbPassWord.Name = "tbPassWord";
            this.tbPassWord.PasswordChar = '*';
            this.tbPassWord.Size = new System.Drawing.Size(200, 20);
            this.tbPassWord.TabIndex = 5;
            // 
            // lblSubscriptionPingRate
            // 
            this.lblSubscriptionPingRate.AutoSize = true;
            this.lblSubscriptionPingRate.Location = new System.Drawing.Point(12, 171);
            this.lblSubscriptionPingRate.Name = "lblSubscriptionPingRate";
            this.lblSubscriptionPingRate.Size = new System.Drawing.Size(120, 13);
            this.lblSubscriptionPingRate.TabIndex = 26;
            this.lblSubscriptionPingRate.Text = "SubscriptionPingRate";
            // 
            // tbSubscriptionPingRate
            // 
            this.tbSubscriptionPingRate.Location = new System.Drawing.Point(140, 168);
            this.tbSubscriptionPingRate.Name = "tbSubscriptionPingRate";
            this.tbSubscriptionPingRate.Size = new System.Drawing.Size(200, 20);
            this.tbSubscriptionPingRate.TabIndex = 6;
            // 
            // lblSubscriptionTimeOut
            // 
            this.lblSubscriptionTimeOut.AutoSize = true;
            this.lblSubscriptionTimeOut.Location = new System.Drawing.Point(12, 197);
            this.lblSubscriptionTimeOut.Name = "lblSubscriptionTimeOut";
            this.lblSubscriptionTimeOut.Size = new System.Drawing.Size(120, 13);
            this.lblSubscriptionTimeOut.TabIndex = 27;
            this.lblSubscriptionTimeOut.Text = "SubscriptionTimeOut";
            // 
            // tbSubscriptionTimeOut
            // 
            this.tbSubscriptionTimeOut.Location = new System.Drawing.Point(140, 194);
            this.tbSubscriptionTimeOut.Name = "tbSubscriptionTimeOut";
            this.tbSubscriptionTimeOut.Size = new System.Drawing.Size(200, 20);
            this.tbSubscriptionTimeOut.TabIndex = 7;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(184, 230);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btncancel
            // 
            this.btncancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btncancel.Location = new System.Drawing.Point(265, 230);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(75, 25);
            this.btncancel.TabIndex = 9;
            this.btncancel.Text = "Cancel";
            this.btncancel.UseVisualStyleBackColor = true;
            this.btncancel.Click += new System.EventHandler(this.btncancel_Click);
            // 
            // ConnectionForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btncancel;
            this.ClientSize = new System.Drawing.Size(354, 267);
            this.Controls.Add(this.lblConnectionName);
            this.Controls.Add(this.tbConnectionName);
            this.Controls.Add(this.lblHostName);
            this.Controls.Add(this.tbHostName);
            this.Controls.Add(this.lblSpectification);
            this.Controls.Add(this.tbSpectification);
            this.Controls.Add(this.lblServerName);
            this.Controls.Add(this.tbServerName);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.lblPassWord);
            this.Controls.Add(this.tbPassWord);
            this.Controls.Add(this.lblSubscriptionPingRate);
            this.Controls.Add(this.tbSubscriptionPingRate);
            this.Controls.Add(this.lblSubscriptionTimeOut);
            this.Controls.Add(this.tbSubscriptionTimeOut);
            this.Controls.Add(this.btncancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ConnectionForm";
            this.Text = "Connection";
            this.Load += new System.EventHandler(this.ConnectionForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }

}
