namespace RALVEVIK {
    partial class ModifyNetworkConfigPanel {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            label10 = new System.Windows.Forms.Label();
            textPMCDefaultIP = new RALVEVIK.IPv4BoxControl();
            lblIPAddressTitle = new System.Windows.Forms.Label();
            lblPMCSubnetAddress = new System.Windows.Forms.Label();
            textPMCGateway = new RALVEVIK.IPv4BoxControl();
            lblPMCGateway = new System.Windows.Forms.Label();
            label_EthernetIP = new System.Windows.Forms.Label();
            llblHowToModifyNetworkSettings = new System.Windows.Forms.LinkLabel();
            ckbUseStaticIP = new System.Windows.Forms.CheckBox();
            ckbUseStaticPortNumber = new System.Windows.Forms.CheckBox();
            label3 = new System.Windows.Forms.Label();
            numericUpDownStaticPortNumber = new System.Windows.Forms.NumericUpDown();
            label1 = new System.Windows.Forms.Label();
            textPMCIP = new RALVEVIK.IPv4BoxControl();
            label5 = new System.Windows.Forms.Label();
            textPMCSubnet = new RALVEVIK.IPv4BoxControl();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownStaticPortNumber).BeginInit();
            SuspendLayout();
            // 
            // toolTip1
            // 
            toolTip1.IsBalloon = true;
            toolTip1.ToolTipTitle = "RE-CONFIGURATION";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 38.26401F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 61.73599F));
            tableLayoutPanel1.Controls.Add(label10, 0, 3);
            tableLayoutPanel1.Controls.Add(textPMCDefaultIP, 1, 0);
            tableLayoutPanel1.Controls.Add(lblIPAddressTitle, 0, 1);
            tableLayoutPanel1.Controls.Add(lblPMCSubnetAddress, 0, 2);
            tableLayoutPanel1.Controls.Add(textPMCGateway, 1, 1);
            tableLayoutPanel1.Controls.Add(lblPMCGateway, 0, 7);
            tableLayoutPanel1.Controls.Add(label_EthernetIP, 0, 0);
            tableLayoutPanel1.Controls.Add(llblHowToModifyNetworkSettings, 1, 6);
            tableLayoutPanel1.Controls.Add(ckbUseStaticIP, 0, 4);
            tableLayoutPanel1.Controls.Add(ckbUseStaticPortNumber, 0, 5);
            tableLayoutPanel1.Controls.Add(label3, 1, 5);
            tableLayoutPanel1.Controls.Add(numericUpDownStaticPortNumber, 1, 4);
            tableLayoutPanel1.Controls.Add(label1, 1, 7);
            tableLayoutPanel1.Controls.Add(textPMCIP, 1, 2);
            tableLayoutPanel1.Controls.Add(label5, 0, 6);
            tableLayoutPanel1.Controls.Add(textPMCSubnet, 1, 3);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 8;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new System.Drawing.Size(575, 332);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // label10
            // 
            label10.Anchor = System.Windows.Forms.AnchorStyles.None;
            label10.AutoSize = true;
            label10.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            label10.Location = new System.Drawing.Point(0, 109);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(124, 17);
            label10.TabIndex = 22;
            label10.Text = "Default Subnet Mask";
            label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(label10, "Subnet Mask address for your selected PMC. Changing this value, replaces it permanently to the PMC address.");
            // 
            // textPMCDefaultIP
            // 
            textPMCDefaultIP.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            textPMCDefaultIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            textPMCDefaultIP.Dock = System.Windows.Forms.DockStyle.Fill;
            textPMCDefaultIP.Enabled = false;
            textPMCDefaultIP.IPAddress = System.Net.IPAddress.Parse("0.0.0.0");
            textPMCDefaultIP.Location = new System.Drawing.Point(222, 3);
            textPMCDefaultIP.Name = "textPMCDefaultIP";
            textPMCDefaultIP.Size = new System.Drawing.Size(350, 30);
            textPMCDefaultIP.TabIndex = 1;
            textPMCDefaultIP.Text = "Type IP...";
            textPMCDefaultIP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTip1.SetToolTip(textPMCDefaultIP, "This IP address is the default PMC's IP address.\r\n\r\n-Selected PMC: Changing this IP will change the LantaVia Controller default IP to the new value. Power cycling is required for an effect.\r\n-PM4000 1R: The IP address of your PMC is fixed. (169.254.0.4) and you cannot change it.\r\n-PM4000 1R Linear: The IP address of your PMC is fixed. (169.254.0.6) and you cannot recinfigure it.\r\n-PM6000 DIN Rail: The default IP address is static and it is 169.254.0.2. This IP can not be changed.\r\n-PM6000 Rack Mount: This IP address is the selected PMC's default IP. You can change this IP address from this page.");
            // 
            // lblIPAddressTitle
            // 
            lblIPAddressTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
            lblIPAddressTitle.AutoSize = true;
            lblIPAddressTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            lblIPAddressTitle.Location = new System.Drawing.Point(67, 37);
            lblIPAddressTitle.Name = "lblIPAddressTitle";
            lblIPAddressTitle.Size = new System.Drawing.Size(97, 17);
            lblIPAddressTitle.TabIndex = 15;
            lblIPAddressTitle.Text = "Default Gateway";
            toolTip1.SetToolTip(lblIPAddressTitle, "The gateway address for the PMC. Changing this value, replaces it permanently to the PMC address.");
            // 
            // lblPMCSubnetAddress
            // 
            lblPMCSubnetAddress.Anchor = System.Windows.Forms.AnchorStyles.None;
            lblPMCSubnetAddress.AutoSize = true;
            lblPMCSubnetAddress.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            lblPMCSubnetAddress.Location = new System.Drawing.Point(0, 73);
            lblPMCSubnetAddress.Name = "lblPMCSubnetAddress";
            lblPMCSubnetAddress.Size = new System.Drawing.Size(164, 17);
            lblPMCSubnetAddress.TabIndex = 19;
            lblPMCSubnetAddress.Text = "PMC Subnet Mask Address";
            lblPMCSubnetAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(lblPMCSubnetAddress, "Subnet Mask address for the PMC. Changing this value, replaces it permanently to the PMC address.");
            // 
            // textPMCGateway
            // 
            textPMCGateway.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            textPMCGateway.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            textPMCGateway.Dock = System.Windows.Forms.DockStyle.Fill;
            textPMCGateway.Enabled = false;
            textPMCGateway.IPAddress = System.Net.IPAddress.Parse("0.0.0.0");
            textPMCGateway.Location = new System.Drawing.Point(222, 39);
            textPMCGateway.Name = "textPMCGateway";
            textPMCGateway.Size = new System.Drawing.Size(350, 30);
            textPMCGateway.Text = "Type IP...";
            textPMCGateway.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTip1.SetToolTip(textPMCGateway, "This IP address is the default PMC's IP address.\r\n\r\n-Selected PMC: Changing this IP will change the LantaVia Controller default IP to the new value. Power cycling is required for an effect.\r\n-PM4000 1R: The IP address of your PMC is fixed. (169.254.0.4) and you cannot change it.\r\n-PM4000 1R Linear: The IP address of your PMC is fixed. (169.254.0.6) and you cannot recinfigure it.\r\n-PM6000 DIN Rail: The default IP address is static and it is 169.254.0.2. This IP can not be changed.\r\n-PM6000 Rack Mount: This IP address is the selected PMC's default IP. You can change this IP address from this page.");
            // 
            // lblPMCGateway
            // 
            lblPMCGateway.Anchor = System.Windows.Forms.AnchorStyles.None;
            lblPMCGateway.AutoSize = true;
            lblPMCGateway.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            lblPMCGateway.Location = new System.Drawing.Point(67, 145);
            lblPMCGateway.Name = "lblPMCGateway";
            lblPMCGateway.Size = new System.Drawing.Size(97, 17);
            lblPMCGateway.TabIndex = 23;
            lblPMCGateway.Text = "PMC Gateway";
            lblPMCGateway.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(lblPMCGateway, "This IP address is the default PMC's IP address. Changing this value, replaces it permanently to the PMC address.");
            // 
            // label_EthernetIP
            // 
            label_EthernetIP.Anchor = System.Windows.Forms.AnchorStyles.None;
            label_EthernetIP.AutoSize = true;
            label_EthernetIP.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            label_EthernetIP.Location = new System.Drawing.Point(66, 1);
            label_EthernetIP.Name = "label_EthernetIP";
            label_EthernetIP.Size = new System.Drawing.Size(98, 34);
            label_EthernetIP.TabIndex = 0;
            label_EthernetIP.Text = "PC IP Address";
            label_EthernetIP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip1.SetToolTip(label_EthernetIP, "The IP Address of the Network Interface on your PC. This IP address is assigned to your interface by your network administrator or your IT or your ISP. This IP address is NOT the PMC controller default IP address.");
            // 
            // llblHowToModifyNetworkSettings
            // 
            llblHowToModifyNetworkSettings.Anchor = System.Windows.Forms.AnchorStyles.None;
            llblHowToModifyNetworkSettings.AutoSize = true;
            llblHowToModifyNetworkSettings.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            llblHowToModifyNetworkSettings.Location = new System.Drawing.Point(222, 312);
            llblHowToModifyNetworkSettings.Name = "llblHowToModifyNetworkSettings";
            llblHowToModifyNetworkSettings.Size = new System.Drawing.Size(234, 13);
            llblHowToModifyNetworkSettings.TabIndex = 111;
            llblHowToModifyNetworkSettings.TabStop = true;
            llblHowToModifyNetworkSettings.Text = "How do I modify network interface properties on OS?";
            llblHowToModifyNetworkSettings.LinkVisited = true;
            // 
            // ckbUseStaticIP
            // 
            ckbUseStaticIP.Anchor = System.Windows.Forms.AnchorStyles.None;
            ckbUseStaticIP.AutoSize = true;
            ckbUseStaticIP.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::RALVEVIK.Properties.Settings.Default, "UseStaticIP", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            ckbUseStaticIP.Location = new System.Drawing.Point(3, 181);
            ckbUseStaticIP.Name = "ckbUseStaticIP";
            ckbUseStaticIP.Size = new System.Drawing.Size(212, 18);
            ckbUseStaticIP.TabIndex = 119;
            ckbUseStaticIP.Text = "Connect Using Custom PMC IP Address";
            ckbUseStaticIP.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            ckbUseStaticIP.UseVisualStyleBackColor = true;
            ckbUseStaticIP.CheckedChanged += ckbUseStaticIP_CheckedChanged;
            // 
            // ckbUseStaticPortNumber
            // 
            ckbUseStaticPortNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
            ckbUseStaticPortNumber.AutoSize = true;
            ckbUseStaticPortNumber.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::RALVEVIK.Properties.Settings.Default, "UseStaticPortNumber", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            ckbUseStaticPortNumber.Location = new System.Drawing.Point(69, 218);
            ckbUseStaticPortNumber.Name = "ckbUseStaticPortNumber";
            ckbUseStaticPortNumber.Size = new System.Drawing.Size(146, 18);
            ckbUseStaticPortNumber.TabIndex = 120;
            ckbUseStaticPortNumber.Text = "Connect Using Custom Port";
            ckbUseStaticPortNumber.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            ckbUseStaticPortNumber.UseVisualStyleBackColor = true;
            ckbUseStaticPortNumber.CheckedChanged += ckbUseStaticPortNumber_CheckedChanged;
            // 
            // label3
            // 
            label3.Anchor = System.Windows.Forms.AnchorStyles.None;
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(222, 220);
            label3.Margin = new System.Windows.Forms.Padding(3);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(350, 13);
            label3.TabIndex = 121;
            label3.Text = "Note: PM6000 has a fixed port number, hence custom port is not supported.";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // numericUpDownStaticPortNumber
            // 
            numericUpDownStaticPortNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
            numericUpDownStaticPortNumber.Enabled = false;
            numericUpDownStaticPortNumber.Location = new System.Drawing.Point(222, 184);
            numericUpDownStaticPortNumber.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            numericUpDownStaticPortNumber.Name = "numericUpDownStaticPortNumber";
            numericUpDownStaticPortNumber.Size = new System.Drawing.Size(350, 26);
            numericUpDownStaticPortNumber.TabIndex = 123;
            numericUpDownStaticPortNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(222, 112);
            label1.Margin = new System.Windows.Forms.Padding(3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(350, 26);
            label1.TabIndex = 25;
            label1.Text = "PM6000 has a fixed subnet mask. This value can not be modified. If you are using Rack Mount PMC,\r\nyou can modify the network address from PMC Settings -> Network Configuration.\r\n";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textPMCIP
            // 
            textPMCIP.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            textPMCIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            textPMCIP.Dock = System.Windows.Forms.DockStyle.Fill;
            textPMCIP.IPAddress = System.Net.IPAddress.Parse("192.168.100.1");
            textPMCIP.Location = new System.Drawing.Point(222, 75);
            textPMCIP.Name = "textPMCIP";
            textPMCIP.Size = new System.Drawing.Size(350, 30);
            textPMCIP.TabIndex = 6;
            textPMCIP.Text = "192.168.100.1";
            toolTip1.SetToolTip(textPMCIP, "IP address of the LantaVia Controller you are connected. If your PMC IP address is not shown in this page, this shows the address that your PMC is configured.");
            // 
            // label5
            // 
            label5.Anchor = System.Windows.Forms.AnchorStyles.None;
            label5.AutoSize = true;
            label5.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label5.Location = new System.Drawing.Point(59, 307);
            label5.Margin = new System.Windows.Forms.Padding(3);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(114, 22);
            label5.TabIndex = 29;
            label5.Text = "Help";
            label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textPMCSubnet
            // 
            textPMCSubnet.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            textPMCSubnet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            textPMCSubnet.Dock = System.Windows.Forms.DockStyle.Fill;
            textPMCSubnet.Enabled = false;
            textPMCSubnet.IPAddress = System.Net.IPAddress.Parse("0.0.0.0");
            textPMCSubnet.Location = new System.Drawing.Point(222, 111);
            textPMCSubnet.Name = "textPMCSubnet";
            textPMCSubnet.Size = new System.Drawing.Size(350, 30);
            textPMCSubnet.TabIndex = 128;
            textPMCSubnet.Text = "Type IP...";
            textPMCSubnet.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            toolTip1.SetToolTip(textPMCSubnet, "This value is the subnet address of your selected PMC, is set by the network administrator or your IT or your ISP. This value is unique for the LAN and must match with the PC IP address. If you leave empty, then the default subnet address of this PMC will be used. If peer to peer connection is used, then you can leave here empty.\r\n-LantaVia Controller Subnet: subnet = \"255.255.255.0\"\r\n-Connected to an Internet Router: subnet = [255].[255].[255].[0]");
            // 
            // ModifyNetworkConfigPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ModifyNetworkConfigPanel";
            Size = new System.Drawing.Size(575, 332);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownStaticPortNumber).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.ToolTip toolTip1;
        internal System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblPMCSubnetAddress;
        private System.Windows.Forms.Label lblPMCGateway;
        private System.Windows.Forms.Label lblIPAddressTitle;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label_EthernetIP;
        private System.Windows.Forms.LinkLabel llblHowToModifyNetworkSettings;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox ckbUseStaticIP;
        private System.Windows.Forms.CheckBox ckbUseStaticPortNumber;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownStaticPortNumber;
        internal IPv4BoxControl textPMCDefaultIP;
        internal IPv4BoxControl textPMCGateway;
        internal IPv4BoxControl textPMCIP;
        internal IPv4BoxControl textPMCSubnet;
    }
}
