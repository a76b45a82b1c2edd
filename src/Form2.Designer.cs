namespace ElriVel
{
    partial class Form2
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
            textBoxManual = new TextBox();
            SuspendLayout();
            // 
            // textBoxManual
            // 
            textBoxManual.Font = new Font("Yu Gothic UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point);
            textBoxManual.Location = new Point(12, 12);
            textBoxManual.Multiline = true;
            textBoxManual.Name = "textBoxManual";
            textBoxManual.ReadOnly = true;
            textBoxManual.ScrollBars = ScrollBars.Vertical;
            textBoxManual.Size = new Size(560, 337);
            textBoxManual.TabIndex = 0;
            textBoxManual.Text = "1. 接続タブで「Bluetooth接続」または「USB接続」を選択します。\r\n"
                + "\r\n"
                + "2. Bluetoothの場合\r\n"
                + "   リストから接続するデバイスを選択し、「接続」を押します。\r\n"
                + "   「切断」を押すと接続を終了します。\r\n"
                + "\r\n"
                + "3. USBの場合\r\n"
                + "   接続COMポートを選択し、デバイス名を入力して「接続」を押します。\r\n"
                + "   「切断」を押すと接続を終了します。\r\n"
                + "\r\n"
                + "4. 受信したデータは表示タブに表示されます。\r\n"
                + "   「データクリア」を押すと表示欄を消去します。\r\n"
                + "\r\n"
                + "5. ファイル → csvデータ保存 で受信データをcsvファイルに保存し、\r\n"
                + "   ファイル → csvデータ読込 で保存したcsvファイルを表示します。";
            // 
            // Form2
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(584, 361);
            Controls.Add(textBoxManual);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form2";
            StartPosition = FormStartPosition.CenterParent;
            Text = "簡易操作説明";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TextBox textBoxManual;
    }
}
