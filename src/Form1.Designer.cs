namespace ElriVel
{
    partial class Form1
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip1 = new MenuStrip();
            ファイルToolStripMenuItem = new ToolStripMenuItem();
            csvSaveToolStripMenuItem = new ToolStripMenuItem();
            csvLoadToolStripMenuItem = new ToolStripMenuItem();
            HelpToolStripMenuItem = new ToolStripMenuItem();
            VerInfoToolStripMenuItem = new ToolStripMenuItem();
            ManualToolStripMenuItem = new ToolStripMenuItem();
            buttonClearLog = new Button();
            textBoxLog = new TextBox();
            textBoxSelectedDevice = new TextBox();
            labelSelectedDevice = new Label();
            buttonConnectDevice = new Button();
            listViewAdvDevices = new ListView();
            name = new ColumnHeader();
            rssi = new ColumnHeader();
            id = new ColumnHeader();
            buttonClearListView = new Button();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            tabPage2 = new TabPage();
            panel2 = new Panel();
            buttonConnectUSB = new Button();
            textBoxDeviceNameUSB = new TextBox();
            labelDeviceNameUSB = new Label();
            comboBoxComPort = new ComboBox();
            labelComPort = new Label();
            checkBoxUSB = new CheckBox();
            panel1 = new Panel();
            checkBoxBluetooth = new CheckBox();
            labelConnectedDeviceName = new Label();
            textBoxStatus = new TextBox();
            labelStatus = new Label();
            textBoxConnectedDeviceName = new TextBox();
            menuStrip1.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] { ファイルToolStripMenuItem, HelpToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(884, 24);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // ファイルToolStripMenuItem
            // 
            ファイルToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { csvSaveToolStripMenuItem, csvLoadToolStripMenuItem });
            ファイルToolStripMenuItem.Name = "ファイルToolStripMenuItem";
            ファイルToolStripMenuItem.Size = new Size(53, 20);
            ファイルToolStripMenuItem.Text = "ファイル";
            // 
            // csvSaveToolStripMenuItem
            // 
            csvSaveToolStripMenuItem.Name = "csvSaveToolStripMenuItem";
            csvSaveToolStripMenuItem.Size = new Size(141, 22);
            csvSaveToolStripMenuItem.Text = "csvデータ保存";
            csvSaveToolStripMenuItem.Click += csvSaveToolStripMenuItem_Click;
            // 
            // csvLoadToolStripMenuItem
            // 
            csvLoadToolStripMenuItem.Name = "csvLoadToolStripMenuItem";
            csvLoadToolStripMenuItem.Size = new Size(141, 22);
            csvLoadToolStripMenuItem.Text = "csvデータ読込";
            csvLoadToolStripMenuItem.Click += csvLoadToolStripMenuItem_Click;
            // 
            // HelpToolStripMenuItem
            // 
            HelpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { VerInfoToolStripMenuItem, ManualToolStripMenuItem });
            HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
            HelpToolStripMenuItem.Size = new Size(48, 20);
            HelpToolStripMenuItem.Text = "ヘルプ";
            // 
            // VerInfoToolStripMenuItem
            // 
            VerInfoToolStripMenuItem.Name = "VerInfoToolStripMenuItem";
            VerInfoToolStripMenuItem.Size = new Size(146, 22);
            VerInfoToolStripMenuItem.Text = "バージョン情報";
            VerInfoToolStripMenuItem.Click += VerInfoToolStripMenuItem_Click;
            // 
            // ManualToolStripMenuItem
            // 
            ManualToolStripMenuItem.Name = "ManualToolStripMenuItem";
            ManualToolStripMenuItem.Size = new Size(146, 22);
            ManualToolStripMenuItem.Text = "簡易操作説明";
            ManualToolStripMenuItem.Click += ManualToolStripMenuItem_Click;
            // 
            // buttonClearLog
            // 
            buttonClearLog.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            buttonClearLog.Location = new Point(724, 3);
            buttonClearLog.Name = "buttonClearLog";
            buttonClearLog.Size = new Size(125, 40);
            buttonClearLog.TabIndex = 4;
            buttonClearLog.Text = "データクリア";
            buttonClearLog.UseVisualStyleBackColor = true;
            buttonClearLog.Click += buttonClearLog_Click;
            // 
            // textBoxLog
            // 
            textBoxLog.BackColor = SystemColors.ButtonHighlight;
            textBoxLog.Font = new Font("Courier New", 11.25F, FontStyle.Regular, GraphicsUnit.Point);
            textBoxLog.Location = new Point(3, 49);
            textBoxLog.Multiline = true;
            textBoxLog.Name = "textBoxLog";
            textBoxLog.ReadOnly = true;
            textBoxLog.ScrollBars = ScrollBars.Both;
            textBoxLog.Size = new Size(846, 384);
            textBoxLog.TabIndex = 5;
            textBoxLog.WordWrap = false;
            // 
            // textBoxSelectedDevice
            // 
            textBoxSelectedDevice.Font = new Font("Yu Gothic UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point);
            textBoxSelectedDevice.Location = new Point(241, 235);
            textBoxSelectedDevice.Name = "textBoxSelectedDevice";
            textBoxSelectedDevice.ReadOnly = true;
            textBoxSelectedDevice.Size = new Size(305, 35);
            textBoxSelectedDevice.TabIndex = 11;
            // 
            // labelSelectedDevice
            // 
            labelSelectedDevice.AutoSize = true;
            labelSelectedDevice.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            labelSelectedDevice.Location = new Point(91, 240);
            labelSelectedDevice.Name = "labelSelectedDevice";
            labelSelectedDevice.Size = new Size(125, 25);
            labelSelectedDevice.TabIndex = 10;
            labelSelectedDevice.Text = "選択デバイス名";
            // 
            // buttonConnectDevice
            // 
            buttonConnectDevice.Font = new Font("Yu Gothic UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            buttonConnectDevice.Location = new Point(575, 231);
            buttonConnectDevice.Name = "buttonConnectDevice";
            buttonConnectDevice.Size = new Size(172, 40);
            buttonConnectDevice.TabIndex = 9;
            buttonConnectDevice.Text = "接続";
            buttonConnectDevice.UseVisualStyleBackColor = true;
            buttonConnectDevice.Click += buttonConnectDevice_Click;
            // 
            // listViewAdvDevices
            // 
            listViewAdvDevices.Columns.AddRange(new ColumnHeader[] { name, rssi, id });
            listViewAdvDevices.Font = new Font("Yu Gothic UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point);
            listViewAdvDevices.FullRowSelect = true;
            listViewAdvDevices.GridLines = true;
            listViewAdvDevices.Location = new Point(89, 54);
            listViewAdvDevices.Name = "listViewAdvDevices";
            listViewAdvDevices.Size = new Size(658, 171);
            listViewAdvDevices.TabIndex = 8;
            listViewAdvDevices.UseCompatibleStateImageBehavior = false;
            listViewAdvDevices.View = View.Details;
            listViewAdvDevices.SelectedIndexChanged += listViewAdvDevices_SelectedIndexChanged;
            // 
            // name
            // 
            name.Text = "デバイス名";
            name.Width = 300;
            // 
            // rssi
            // 
            rssi.Text = "受信強度";
            rssi.Width = 150;
            // 
            // id
            // 
            id.Text = "Bluetooth ID";
            id.Width = 200;
            // 
            // buttonClearListView
            // 
            buttonClearListView.Font = new Font("Yu Gothic UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            buttonClearListView.Location = new Point(648, 8);
            buttonClearListView.Name = "buttonClearListView";
            buttonClearListView.Size = new Size(99, 40);
            buttonClearListView.TabIndex = 14;
            buttonClearListView.Text = "リストクリア";
            buttonClearListView.UseVisualStyleBackColor = true;
            buttonClearListView.Click += buttonClearListView_Click;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Location = new Point(12, 103);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(860, 464);
            tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(textBoxLog);
            tabPage1.Controls.Add(buttonClearLog);
            tabPage1.Location = new Point(4, 24);
            tabPage1.Name = "tabPage1";
            tabPage1.Size = new Size(852, 436);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "表示タブ";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(panel2);
            tabPage2.Controls.Add(panel1);
            tabPage2.Location = new Point(4, 24);
            tabPage2.Name = "tabPage2";
            tabPage2.Size = new Size(852, 436);
            tabPage2.TabIndex = 0;
            tabPage2.Text = "接続タブ";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(buttonConnectUSB);
            panel2.Controls.Add(textBoxDeviceNameUSB);
            panel2.Controls.Add(labelDeviceNameUSB);
            panel2.Controls.Add(comboBoxComPort);
            panel2.Controls.Add(labelComPort);
            panel2.Controls.Add(checkBoxUSB);
            panel2.Location = new Point(3, 3);
            panel2.Name = "panel2";
            panel2.Size = new Size(846, 137);
            panel2.TabIndex = 19;
            // 
            // buttonConnectUSB
            // 
            buttonConnectUSB.Enabled = false;
            buttonConnectUSB.Font = new Font("Yu Gothic UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            buttonConnectUSB.Location = new Point(576, 81);
            buttonConnectUSB.Name = "buttonConnectUSB";
            buttonConnectUSB.Size = new Size(172, 40);
            buttonConnectUSB.TabIndex = 22;
            buttonConnectUSB.Text = "接続";
            buttonConnectUSB.UseVisualStyleBackColor = true;
            buttonConnectUSB.Click += buttonConnectUSB_Click;
            // 
            // textBoxDeviceNameUSB
            // 
            textBoxDeviceNameUSB.Enabled = false;
            textBoxDeviceNameUSB.Font = new Font("Yu Gothic UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point);
            textBoxDeviceNameUSB.Location = new Point(252, 36);
            textBoxDeviceNameUSB.Name = "textBoxDeviceNameUSB";
            textBoxDeviceNameUSB.Size = new Size(264, 35);
            textBoxDeviceNameUSB.TabIndex = 21;
            // 
            // labelDeviceNameUSB
            // 
            labelDeviceNameUSB.AutoSize = true;
            labelDeviceNameUSB.Enabled = false;
            labelDeviceNameUSB.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            labelDeviceNameUSB.Location = new Point(96, 43);
            labelDeviceNameUSB.Name = "labelDeviceNameUSB";
            labelDeviceNameUSB.Size = new Size(87, 25);
            labelDeviceNameUSB.TabIndex = 20;
            labelDeviceNameUSB.Text = "デバイス名";
            // 
            // comboBoxComPort
            // 
            comboBoxComPort.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxComPort.Enabled = false;
            comboBoxComPort.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            comboBoxComPort.FormattingEnabled = true;
            comboBoxComPort.Location = new Point(252, 85);
            comboBoxComPort.Name = "comboBoxComPort";
            comboBoxComPort.Size = new Size(120, 33);
            comboBoxComPort.TabIndex = 19;
            comboBoxComPort.DropDown += comboBoxComPort_DropDown;
            // 
            // labelComPort
            // 
            labelComPort.AutoSize = true;
            labelComPort.Enabled = false;
            labelComPort.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            labelComPort.Location = new Point(92, 88);
            labelComPort.Name = "labelComPort";
            labelComPort.Size = new Size(134, 25);
            labelComPort.TabIndex = 18;
            labelComPort.Text = "接続COMポート";
            // 
            // checkBoxUSB
            // 
            checkBoxUSB.AutoSize = true;
            checkBoxUSB.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            checkBoxUSB.Location = new Point(96, 11);
            checkBoxUSB.Name = "checkBoxUSB";
            checkBoxUSB.Size = new Size(103, 29);
            checkBoxUSB.TabIndex = 16;
            checkBoxUSB.Text = "USB接続";
            checkBoxUSB.UseVisualStyleBackColor = true;
            checkBoxUSB.CheckedChanged += checkBoxUSB_CheckedChanged;
            // 
            // panel1
            // 
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(buttonClearListView);
            panel1.Controls.Add(checkBoxBluetooth);
            panel1.Controls.Add(buttonConnectDevice);
            panel1.Controls.Add(listViewAdvDevices);
            panel1.Controls.Add(textBoxSelectedDevice);
            panel1.Controls.Add(labelSelectedDevice);
            panel1.Location = new Point(3, 146);
            panel1.Name = "panel1";
            panel1.Size = new Size(846, 286);
            panel1.TabIndex = 18;
            // 
            // checkBoxBluetooth
            // 
            checkBoxBluetooth.AutoSize = true;
            checkBoxBluetooth.Checked = true;
            checkBoxBluetooth.CheckState = CheckState.Checked;
            checkBoxBluetooth.Font = new Font("Yu Gothic UI", 14.25F, FontStyle.Regular, GraphicsUnit.Point);
            checkBoxBluetooth.Location = new Point(95, 11);
            checkBoxBluetooth.Name = "checkBoxBluetooth";
            checkBoxBluetooth.Size = new Size(151, 29);
            checkBoxBluetooth.TabIndex = 17;
            checkBoxBluetooth.Text = "Bluetooth接続";
            checkBoxBluetooth.UseVisualStyleBackColor = true;
            checkBoxBluetooth.CheckedChanged += checkBoxBluetooth_CheckedChanged;
            // 
            // labelConnectedDeviceName
            // 
            labelConnectedDeviceName.AutoSize = true;
            labelConnectedDeviceName.Font = new Font("Yu Gothic UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point);
            labelConnectedDeviceName.Location = new Point(42, 46);
            labelConnectedDeviceName.Name = "labelConnectedDeviceName";
            labelConnectedDeviceName.Size = new Size(139, 30);
            labelConnectedDeviceName.TabIndex = 15;
            labelConnectedDeviceName.Text = "接続デバイス名";
            // 
            // textBoxStatus
            // 
            textBoxStatus.Font = new Font("Yu Gothic UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point);
            textBoxStatus.Location = new Point(614, 46);
            textBoxStatus.Name = "textBoxStatus";
            textBoxStatus.ReadOnly = true;
            textBoxStatus.Size = new Size(199, 35);
            textBoxStatus.TabIndex = 12;
            textBoxStatus.Text = "未接続";
            // 
            // labelStatus
            // 
            labelStatus.AutoSize = true;
            labelStatus.Font = new Font("Yu Gothic UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point);
            labelStatus.Location = new Point(496, 46);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new Size(97, 30);
            labelStatus.TabIndex = 13;
            labelStatus.Text = "接続状態";
            // 
            // textBoxConnectedDeviceName
            // 
            textBoxConnectedDeviceName.Font = new Font("Yu Gothic UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point);
            textBoxConnectedDeviceName.Location = new Point(204, 46);
            textBoxConnectedDeviceName.Name = "textBoxConnectedDeviceName";
            textBoxConnectedDeviceName.ReadOnly = true;
            textBoxConnectedDeviceName.Size = new Size(220, 35);
            textBoxConnectedDeviceName.TabIndex = 14;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(884, 580);
            Controls.Add(labelConnectedDeviceName);
            Controls.Add(textBoxConnectedDeviceName);
            Controls.Add(labelStatus);
            Controls.Add(textBoxStatus);
            Controls.Add(tabControl1);
            Controls.Add(menuStrip1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MainMenuStrip = menuStrip1;
            MaximumSize = new Size(900, 619);
            Name = "Form1";
            Text = "GMH-201データ受信アプリ";
            Shown += Form1_Shown;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabPage2.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private MenuStrip menuStrip1;
        private ToolStripMenuItem ファイルToolStripMenuItem;
        private ToolStripMenuItem csvSaveToolStripMenuItem;
        private ToolStripMenuItem csvLoadToolStripMenuItem;
        private ToolStripMenuItem HelpToolStripMenuItem;
        private ToolStripMenuItem VerInfoToolStripMenuItem;
        private Button buttonClearLog;
        private TextBox textBoxLog;
        private TextBox textBoxSelectedDevice;
        private Label labelSelectedDevice;
        private Button buttonConnectDevice;
        private ListView listViewAdvDevices;
        private ColumnHeader name;
        private ColumnHeader rssi;
        private ColumnHeader id;
        private Button buttonClearListView;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Label labelConnectedDeviceName;
        private Panel panel1;
        private CheckBox checkBoxBluetooth;
        private CheckBox checkBoxUSB;
        private Panel panel2;
        private ComboBox comboBoxComPort;
        private Label labelComPort;
        private Button buttonConnectUSB;
        private TextBox textBoxDeviceNameUSB;
        private Label labelDeviceNameUSB;
        private ToolStripMenuItem ManualToolStripMenuItem;
        private TextBox textBoxStatus;
        private Label labelStatus;
        private TextBox textBoxConnectedDeviceName;
    }
}
