/*
 * Receives measurement lines from a device over Bluetooth LE or a USB serial port, shows them in a
 * log box and keeps them as CSV rows in a ring buffer that can be saved or reloaded. The
 * constructor subscribes to the BLE_NUS and USB events, and Form1_Shown starts the advertisement
 * watcher whose results fill the device list. Data from either link goes through DisplayData,
 * which calls checkAndReshapeData to write the first three CSV columns into the current slot, then
 * appends date, time, device name and link type and advances the slot pointer. The mode flags are
 * set by the two checkboxes, while connectedDeviceFlag is shared by both connect buttons, the CSV
 * loader and the BLE status handler.
 */
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;

namespace ElriVel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shown in the version dialog of VerInfoToolStripMenuItem_Click.
        /// </summary>
        private string rev = "1.2";  //リビジョン

        /// <summary>
        /// Holds device addresses in the same order as the list view rows, so IndexOf(addr) is the
        /// row index; it must be cleared together with the rows, as resetListViewAdv does.
        /// </summary>
        private List<string> ListListview = new List<string>();     //リストビューのソート用リスト
        private BLE_NUS BLE_NUS;                                    //Bluetooth 機能を有効化
        private USB USBDevice;                                      //USB 機能を有效化

        /// <summary>
        /// Set by either connect button; while true, both connect buttons act as disconnect, CSV
        /// loading is refused and BLE status events are handled.
        /// </summary>
        private bool connectedDeviceFlag = false;       //デバイス接続フラグ
        /// <summary>
        /// Set as a pair with USBModeFlag only in the checked branch of the two checkbox handlers;
        /// each connect button ignores clicks unless its own flag is true.
        /// </summary>
        private bool BLEModeFlag = true;               //接続方式がBluetoothかどうか
        private bool USBModeFlag = false;               //接続方式がUSBかどうか

        /// <summary>
        /// Index of the slot being filled; checkAndReshapeData writes the start of the row there
        /// and DisplayData appends the rest and then increments it.
        /// </summary>
        private int latestCsvBufferPoint = 0;               //csv機能向けのバッファ用ポインタ
        /// <summary>
        /// Null slots mean empty and are skipped when saving; once the pointer wraps, the oldest
        /// rows are overwritten.
        /// </summary>
        private string[] csvBuffer = new string[1000000];   //csv機能向けのバッファ



        public Form1()
        {
            // Must run first, since it creates listViewAdvDevices and the other controls used
            // below.
            InitializeComponent();

            // DoubleBuffered is protected, so it is set by reflection in EnableDoubleBuffering.
            EnableDoubleBuffering(this.listViewAdvDevices);

            //Bluetooth BLE NUS 機能の初期化作業
            BLE_NUS = new BLE_NUS();
            // Subscriptions are made here, before Form1_Shown starts the watcher, so no
            // advertisement event is missed.
            BLE_NUS.AdvReceived += AdvReceived;
            BLE_NUS.charTxReceived += TxReceived;
            BLE_NUS.connectionStatusChanged += BLEconnectionStatusChanged;
            BLE_NUS.overFlow += BLEOverFlow;

            //USB機能の初期化作業
            USBDevice = new USB();
            // USB data takes the same DisplayData path as Bluetooth data.
            USBDevice.Received += USBReceived;
            USBDevice.connectionStatusChanged += USBconnectionStatusChanged;
            USBDevice.overFlow += USBOverFlow;
        }

        //Bluetooth接続ボタン
        private async void buttonConnectDevice_Click(object sender, EventArgs e)
        {
            // Clicks are ignored unless Bluetooth is the selected connection method.
            if (BLEModeFlag == true)
            {
                // These controls stay disabled across the awaits below; the block at the end
                // restores them from connectedDeviceFlag.
                buttonConnectDevice.Enabled = false; //ボタン多重クリック避け
                buttonClearListView.Enabled = false; //ボタン多重クリック避け
                checkBoxUSB.Enabled = false;         //接続ホールド作業
                checkBoxBluetooth.Enabled = false;   //接続ホールド作業

                if (connectedDeviceFlag == false)       //接続前のイベント
                {
                    // With no row selected an error is shown and the code falls through to the
                    // restore block, re-enabling everything.
                    if (listViewAdvDevices.SelectedItems.Count > 0)
                    {
                        // SubItems[2] is the address column, the third element of the row array
                        // built in AdvReceived.
                        BLE_NUS.setBLEAdress = listViewAdvDevices.SelectedItems[0].SubItems[2].Text;    //リストビューの選択状況から選択しているアドレスを取得する
                        this.textBoxConnectedDeviceName.Text = textBoxSelectedDevice.Text;              //接続デバイス名へ、選択デバイス名を代入
                        this.textBoxStatus.Text = "接続中...";                                  //接続状況欄に「接続中...」を表示
                        // Awaited on the UI thread, so the form keeps painting while the disabled
                        // controls block repeat clicks.
                        bool connectState = await tryConnectBLEAsync();                         //各種接続プロセスの呼び出し
                        if (connectState)   //接続に成功した場合
                        {
                            textBoxStatus.Text = "Bluetooth接続";      //「Bluetooth接続」を表示
                            // A new session starts with an empty log and buffer, so saved CSV
                            // holds only this device's data.
                            clearLogAndBuffer();                    //表示欄とcsvバッファをクリア
                            resetListViewAdv();                     //見つけたデバイスのリストをクリア
                            connectedDeviceFlag = true;
                            // Stopping the watcher keeps the cleared list from refilling while
                            // connected.
                            BLE_NUS.stopAdvWatcher();               //見つけたデバイスのリストへの追加機能を停止
                        }
                        else                                    //接続に失敗した場合
                        {
                            textBoxStatus.Text = "Bluetooth接続失敗";  //「Bluetooth接続失敗」を表示
                        }
                    }
                    else
                    {
                        MessageBox.Show("デバイスが選択されていません。", "Bluetooth接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else //ConnectされていたらDisconnect
                {
                    if (this.BLE_NUS != null)
                    {
                        textBoxStatus.Text = "切断中...";              //接続状況欄に「切断中...」を表示

                        // The flag is only cleared if this call reports success; on failure the
                        // form still treats the device as connected.
                        bool disconnectState = await BLE_NUS.disconnectBluetoothLEDevice();  //切断プロセスの呼び出し

                        if (disconnectState)               //切断に成功した場合
                        {
                            textBoxStatus.Text = "未接続";      //接続状況欄に「未接続」を表示
                            textBoxConnectedDeviceName.Clear(); //接続デバイス名欄をクリア
                            this.textBoxSelectedDevice.Clear(); //選択デバイス名欄をクリア
                            listViewAdvDevices.SelectedItems.Clear();   // リストビューにて選択にあるアイテムを解除
                            connectedDeviceFlag = false;
                            // Scanning resumes so the list refills for the next connection.
                            BLE_NUS.startAdvWatcher();      //デバイス検索機能を再度有効化
                        }
                        else                         //切断に失敗した場合
                        {
                            textBoxStatus.Text = "切断失敗";    //接続状況欄に「切断失敗」を表示
                        }
                    }
                }

                // Runs after every path, including a failed connect or a missing selection, so the
                // controls always match the flag.
                if (connectedDeviceFlag == true)
                {
                    buttonConnectDevice.Text = "切断";      //ボタンのテキストを「接続」から「切断」へ変更
                    buttonClearListView.Enabled = false;    //リストビュークリアボタンを無効化
                    listViewAdvDevices.Enabled = false;     //リストビューを無効化
                    checkBoxUSB.Enabled = false;            //USBチェックボタンを無効化
                    checkBoxBluetooth.Enabled = false;      //Bluetoothチェックボタンを無効化
                }
                else
                {
                    buttonConnectDevice.Text = "接続";      //ボタンのテキストを「切断」から「接続」へ変更
                    buttonClearListView.Enabled = true;     //リストビュークリアボタンを有効化
                    listViewAdvDevices.Enabled = true;      //リストビューを有効化
                    checkBoxUSB.Enabled = true;             //USBチェックボタンを有効化
                    checkBoxBluetooth.Enabled = true;       //Bluetoothチェックボタンを有効化
                }

                // Re-enabled in every path, since it was disabled at the start.
                buttonConnectDevice.Enabled = true;     //ボタン操作の有効化

            }
        }

        //Bluetooth接続用プログラム
        private async Task<bool> tryConnectBLEAsync()
        {
            //デバイスのオープン
            bool connectState = await BLE_NUS.connectBluetoothLEDevice();

            //サービスの取得
            if (connectState)           //接続プロセスが成功している場合
            {
                //使用するサービスの取得
                bool getServiceState = await BLE_NUS.getService();
                // Each step runs only if the one before succeeded; the result is true only when
                // opening, service lookup and the tx characteristic setup all succeed.
                if (getServiceState)    //サービスの取得に成功した場合
                {
                    //使用するキャラクタリスティック(tx)の設定
                    bool setCharTxState = await BLE_NUS.setCharTx();
                    if (setCharTxState)    //キャラクタリスティック(tx)の設定に成功した場合
                    {
                        return true;    //接続成功の情報を返す
                    }
                    else
                    {               //キャラクタリスティック(tx)の設定に失敗した場合
                        return false;   //接続失敗の情報を返す
                    }
                }
                else
                {               //サービスの取得に失敗した場合
                    return false;   //接続失敗の情報を返す
                }
            }
            else
            {                   //デバイスのオープンに失敗した場合
                return false;   //接続失敗の情報を返す
            }
        }

        //起動時にデバイスのスキャン開始信号を発する
        private void Form1_Shown(object sender, EventArgs e)
        {
            // Scanning starts at startup because the Bluetooth checkbox is checked by default,
            // matching BLEModeFlag's initial value.
            BLE_NUS.startAdvWatcher();
        }

        //リストビューの選択状況の変化を検知し、選択デバイス欄への操作を適宜行う
        private void listViewAdvDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With FullRowSelect, the item's Text is the first column, the device name.
            if (listViewAdvDevices.SelectedItems.Count > 0)
            {
                this.textBoxSelectedDevice.Text = listViewAdvDevices.SelectedItems[0].Text;
            }
            else
            {
                this.textBoxSelectedDevice.Text = string.Empty;
            }
        }

        //Bluetooth BLE NUS AdvReceivedイベント発生時の処理
        private void AdvReceived(object sender, NUSEventArgs e)
        {
            // Raised by BLE_NUS on the watcher's thread, so the whole walk runs on the UI thread
            // through Invoke, in step with resetListViewAdv. Devices with an empty local name are
            // never listed.
            this.Invoke(new System.Action(() =>
            {
                // Each event carries the whole dictionary keyed by address, so rows already listed
                // are refreshed on every pass.
                foreach (KeyValuePair<string, BluetoothLEAdvertisementReceivedEventArgs> kvp in e.AdvDict)
                {
                    string name = kvp.Value.Advertisement.LocalName;
                    string rssi = kvp.Value.RawSignalStrengthInDBm.ToString();
                    string addr = kvp.Key;

                    string[] strarr = { name, rssi, addr };

                    // Entries with an empty name are neither added nor updated, which keeps
                    // ListListview and the rows one-to-one.
                    if (name != string.Empty)                                                                         //リストビューのソート用処理
                    {
                        // A new address is appended to both ListListview and the list view, so
                        // both share the same index.
                        if (ListListview == null || !ListListview.Contains(addr))                                     //リスト新規追加
                        {
                            ListListview.Add(addr);
                            listViewAdvDevices.Items.Add(new ListViewItem(strarr));   //リストビューへ表示
                        }
                        else                                                                                          //リスト情報更新
                        {
                            // For example, with addresses A and B added as rows 0 and 1, a later
                            // pass containing B rewrites row 1's name and RSSI; the address column
                            // is left as it was.
                            listViewAdvDevices.Items[ListListview.IndexOf(addr)].Text = name;                               //リストビューへ表示
                            listViewAdvDevices.Items[ListListview.IndexOf(addr)].SubItems[1].Text = rssi;                    //リストビューへ表示
                        }
                    }
                }
            }));
        }

        //Bluetooth BLE NUS TxReceivedイベント発生時の処理
        private void TxReceived(object sender, NUSEventArgs e)
        {
            // Bluetooth data is shown and buffered by the same code as USB data.
            DisplayData(e.Data, e.Time);
        }

        //Bluetooth BLE NUS connectionStatusChangedイベント発生時の処理
        private async void BLEconnectionStatusChanged(object sender, NUSEventArgs e)
        {
            // Status events are ignored unless the form considers a device connected.
            if (connectedDeviceFlag == true)
            {
                if (e.ConnectionStatus == BluetoothConnectionStatus.Connected)
                {
                    // The address is read before disconnecting and written back afterwards, so
                    // tryConnectBLEAsync reconnects to the same device.
                    string addrBuf = BLE_NUS.setBLEAdress;          //デバイスに登録されているアドレスを退避
                    await BLE_NUS.disconnectBluetoothLEDevice();    //デバイスからの切断プロセスの呼び出し
                    BLE_NUS.setBLEAdress = addrBuf;                 //退避しておいたアドレスを補填

                    bool result = await tryConnectBLEAsync();       //再接続のプロセスを呼び出す

                    if (result == true)         //再接続に成功した場合
                    {
                        // If the user disconnected while the reconnect was running, the flag is
                        // already false and the new link is closed again.
                        if (connectedDeviceFlag == false)    //接続フラグが呼び出し前に切ってもらっていた場合
                        {
                            await BLE_NUS.disconnectBluetoothLEDevice();  //デバイスからの切断プロセスの呼び出し
                        }
                        else                                //上記の場合でない場合
                        {
                            //表示欄に「Bluetooth接続」を表示
                            Invoke(new Func<string>(() => textBoxStatus.Text = "Bluetooth接続"));
                        }
                    }
                }
                else    //何らかのエラーの場合
                {
                    //表示欄に「Bluetooth通信失敗」を表示
                    Invoke(new Func<string>(() => textBoxStatus.Text = "Bluetooth通信失敗"));
                }
            }
        }

        //Bluetooth BLE NUS overFlowイベント発生時の処理
        private void BLEOverFlow(object sender, NUSEventArgs e)
        {
            // The receive buffer is reset before the dialog; Invoke waits until the modal dialog
            // is closed, so the raising thread is held until then.
            if (e.Error == true)        //受信バッファのオーバーフローイベントが発生した場合
            {
                BLE_NUS.buffer.reset();     //受信バッファをリセットする
                Invoke(new Func<DialogResult>(() => MessageBox.Show("Bluetooth受信バッファが溢れています。\nバッファをクリアします。")));        //ダイアログを表示する
            }
        }

        //USB Receivedイベント発生時の処理
        private void USBReceived(object sender, USBEventArgs e)
        {
            DisplayData(e.Data, e.Time);
        }

        //USB connectionStatusChangedイベント発生時の処理
        private void USBconnectionStatusChanged(object sender, USBEventArgs e)
        {
            // Error means failure text; any other status event shows the connected text.
            if (e.Error == true)
            {
                Invoke(new Func<string>(() => textBoxStatus.Text = "USB通信失敗"));
            }
            else
            {
                Invoke(new Func<string>(() => textBoxStatus.Text = "USB接続"));
            }
        }

        //USB overFlowイベント発生時の処理
        private void USBOverFlow(object sender, USBEventArgs e)
        {
            // Same handling as BLEOverFlow, applied to the USB receive buffer.
            if (e.Error == true)        //受信バッファのオーバーフローイベントが発生した場合
            {
                USBDevice.buffer.reset();     //受信バッファをリセットする
                Invoke(new Func<DialogResult>(() => MessageBox.Show("USB受信バッファが溢れています。\nバッファをクリアします。")));        //ダイアログを表示する
            }
        }

        //表示欄に受信値を表示
        private void DisplayData(byte[] data, string time)
        {
            string deviceName = "";
            string conMode = "";

            // The name shown in the connected-device box is used for both the log line and the CSV
            // row.
            deviceName = textBoxConnectedDeviceName.Text;

            // The link label depends only on USBModeFlag, not on which event delivered the data.
            if (USBModeFlag)
            {
                conMode = "USB";
            }
            else
            {
                conMode = "Bluetooth";
            }

            //表示欄に表示
            this.Invoke(new System.Action(() =>
            {
                // Invoke is synchronous, so checkAndReshapeData has written this slot's first
                // columns before the CSV append below runs.
                textBoxLog.AppendText(checkAndReshapeData(data) + "  " + time + "  " + deviceName + "  " + conMode + "\r\n");
            }));

            //csv向けのバッファへの格納
            string[] listBuf = time.Split(new[] { "  " }, StringSplitOptions.None);
            // The time string must contain two spaces between its parts: "D  T" splits into ["D",
            // "T"], giving the Date and Time columns, and the row becomes
            // value,mode,unit,D,T,name,link — seven columns matching the CSV header.
            csvBuffer[latestCsvBufferPoint] += "," + listBuf[0] + "," + listBuf[1] + "," + deviceName + "," + conMode;
            latestCsvBufferPoint++;

            // After slot 999999 is filled the pointer becomes 1000000 and resets to 0, so the next
            // row overwrites the oldest.
            if (latestCsvBufferPoint >= csvBuffer.Length)     //バッファオーバー時の処理
            {
                latestCsvBufferPoint = 0;
            }
        }

        //受信値の整形用処理
        private string checkAndReshapeData(byte[] data)
        {
            // Bytes above 0x7F decode as '?' under ASCII.
            string dataString = System.Text.Encoding.ASCII.GetString(data);     //バイナリからString型に文字列変化
            string dataHexString = BitConverter.ToString(data);                 //バイナリからHEX表記に文字列変化
            string value;                                                       //解体する受信値の格納変数
            string mode;
            string unit;

            // Matches input that begins with STX, contains a bracketed part, and ends with ETX,
            // CR, LF; other input takes the plain branch.
            if (System.Text.RegularExpressions.Regex.Match(dataString, @"^\x02.*\[.*\].*\x03\x0D\x0A$").Success)  //正規表現をつかってデータのフォーマットをチェック。マッチしない場合はif以下の処理はスキップ
            {
                //受信値の解体作業
                dataString = dataString.Substring(1, dataString.Length - 4);      //STXと、ETX・CRLFを除去

                // Greedy patterns: mode runs up to the last '[', unit spans from the first '[' to
                // the last ']' (brackets kept), and value is what follows the last ']'.
                mode = System.Text.RegularExpressions.Regex.Match(dataString, @"^.*(?=\[)").Value; //正規表現を使って、左カッコの前の字列を取り出し・・・
                unit = System.Text.RegularExpressions.Regex.Match(dataString, @"\[.*\]").Value;     //正規表現を使って、左カッコから右カッコまでの字列を取り出し・・・
                value = System.Text.RegularExpressions.Regex.Match(dataString, @"(?<=\]).*$").Value; //正規表現を使って、右カッコの後ろの字列を取り出し・・・

                // Example: after stripping, " M [U] 1.5" yields mode "M", unit "[U]", value "1.5".
                mode = mode.Trim();          //片方だけにあるかもしれないスペースを駆逐する
                unit = unit.Trim();          //片方だけにあるかもしれないスペースを駆逐する
                value = value.Trim();       //片方だけにあるかもしれないスペースを駆逐する

                // Assignment, not append, so a slot reused after wrapping starts fresh before
                // DisplayData appends the remaining columns.
                csvBuffer[latestCsvBufferPoint] = value + "," + mode + "," + unit;  //csv向けのバッファへの格納

                //見栄え調整範囲
                //所得した値の見栄えを調整
                value = value.PadRight(12);            //受信データの後に半角空白文字を挿入し、合計12桁にする
                // Widths 12 + 2 + 9 + 2 + 10 give a 35-character block, which the CSV loader
                // reproduces so loaded lines align with live ones.
                mode = mode.PadLeft(9);       //受信モードの前に半角空白文字を挿入し、合計9桁にする
                unit = unit.PadRight(10);      //受信単位の後に半角空白文字を挿入し、合計10桁にする

                return value + "  " + mode + "  " + unit;
            }
            else                                                                //フォーマットに一致しなかった場合
            {
                // Assumes the data ends in two line-ending characters; input shorter than two
                // characters makes Substring throw.
                dataString = dataString.Substring(0, dataString.Length - 2);    //CRLFを除去
                // Mode and Unit are left empty, which is how the CSV loader recognises these rows.
                csvBuffer[latestCsvBufferPoint] = dataString + ",,";            //csv向けのバッファへの格納
                return dataString;                                              //受信値を返す
            }
        }

        //リストビュークリアボタンを押下したときのイベント
        private void buttonClearListView_Click(object sender, EventArgs e)
        {
            // Also clears the selected-name box, since the selection is gone with the rows.
            resetListViewAdv();
            textBoxSelectedDevice.Clear();
        }

        //リストビューをリセットする作業
        private void resetListViewAdv()
        {
            if (this.BLE_NUS != null)
            {
                // The device dictionary, the address list and the rows are cleared together so new
                // adverts rebuild them with matching indexes.
                this.BLE_NUS.clearAdvDict();                //見つけたデバイスのリストをリセットする
                ListListview.Clear();                       //リストビューのソート用リストのクリア
                listViewAdvDevices.Items.Clear();           //リストビューをクリア
                listViewAdvDevices.SelectedItems.Clear();   // リストビューにて選択にあるアイテムを解除
            }
        }

        //データクリアボタンを押下したときのイベント
        private void buttonClearLog_Click(object sender, EventArgs e)
        {
            clearLogAndBuffer();
        }

        //各種受信データバッファ並びに表示欄のクリア操作
        private void clearLogAndBuffer()
        {
            // Resetting every slot to null makes saving find nothing until new data arrives.
            textBoxLog.Clear();                 //テキスト表示欄のクリア
            Array.Clear(csvBuffer, 0, csvBuffer.Length);         //バッファをクリア
            latestCsvBufferPoint = 0;       //csvバッファのポインタをリセット
        }

        //Bluetooth切替用チェックボタンを押下したときのイベント
        private void checkBoxBluetooth_CheckedChanged(object sender, EventArgs e)
        {
            // Checking one box unchecks the other, whose handler then runs its else branch and
            // disables its own controls, so only one method is active.
            if (checkBoxBluetooth.Checked == true)      //接続方式をBluetoothにした場合
            {
                checkBoxUSB.Checked = false;            //USBチェックボタンのチェックを解除
                buttonClearListView.Enabled = true;     //リストビュークリアボタンを有効化
                buttonConnectDevice.Enabled = true;     //接続ボタンを有効化
                textBoxSelectedDevice.Enabled = true;   //選択デバイス名の欄を有効化
                labelSelectedDevice.Enabled = true;     //選択デバイス名のテキストを有効化
                listViewAdvDevices.Enabled = true;      //リストビューを有効化

                // Restarts the scan that was stopped when switching away or when a device was
                // connected.
                BLE_NUS.startAdvWatcher();

                // The flags change only here and in the USB checked branch; unchecking a box alone
                // leaves them as they were.
                this.USBModeFlag = false;
                this.BLEModeFlag = true;
            }
            else                                        //接続方式が方式以外になった場合(このUIではUSBしかない)
            {
                // Scanning stops and the list is emptied so the hidden Bluetooth panel holds no
                // stale devices.
                BLE_NUS.stopAdvWatcher();               //デバイス検索機能を停止
                resetListViewAdv();                     //リストビューをリセット

                textBoxSelectedDevice.Clear();          //選択デバイス名のクリア
                buttonClearListView.Enabled = false;    //リストビュークリアボタンを無効化
                buttonConnectDevice.Enabled = false;    //接続ボタンを無効化
                textBoxSelectedDevice.Enabled = false;  //選択デバイス名の欄を無効化
                labelSelectedDevice.Enabled = false;    //選択デバイス名のテキストを無効化
                listViewAdvDevices.Enabled = false;     //リストビューを無効化
            }
        }

        //USB切替用チェックボタンを押下したときのイベント
        private void checkBoxUSB_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUSB.Checked == true)        //接続方式をUSBにした場合
            {
                checkBoxBluetooth.Checked = false;      //Bluetoothチェックボタンのチェックを解除

                labelComPort.Enabled = true;            //「接続COMポート」欄→利用可能に
                comboBoxComPort.Enabled = true;         //COMポート名選択欄→利用可能に
                labelDeviceNameUSB.Enabled = true;      //「デバイス名」欄→利用可能に
                textBoxDeviceNameUSB.Enabled = true;    //デバイス名欄→利用可能に
                buttonConnectUSB.Enabled = true;        //USB接続ボタン→利用可能に

                // Ports are appended here and removed in the else branch, so a re-check does not
                // list them twice.
                foreach (string s in USBDevice.getPorts())
                {
                    comboBoxComPort.Items.Add(s);
                }

                // Restores the port and name saved by the last USB connect attempt.
                comboBoxComPort.Text = Properties.Settings.Default.USBCOMPort;
                textBoxDeviceNameUSB.Text = Properties.Settings.Default.USBDeviceName;
                this.USBModeFlag = true;
                this.BLEModeFlag = false;
            }
            else                                    //接続方式が方式以外になった場合(このUIではBluetoothしかない)
            {
                //USBのコントロール達に対して無効化・消去作業
                comboBoxComPort.SelectedIndex = -1;
                // The selection is dropped before the items are removed.
                comboBoxComPort.Items.Clear();

                textBoxDeviceNameUSB.Clear();
                labelComPort.Enabled = false;
                comboBoxComPort.Enabled = false;
                labelDeviceNameUSB.Enabled = false;  
                textBoxDeviceNameUSB.Enabled = false;
                buttonConnectUSB.Enabled = false;
            }
        }

        //USB接続ボタンを押下したときのイベント
        private async void buttonConnectUSB_Click(object sender, EventArgs e)
        {
            // Clicks are ignored unless USB is the selected connection method.
            if (USBModeFlag == true)
            {
                //ボタン多重クリック等を避ける為のオブジェクト無効化作業
                buttonConnectUSB.Enabled = false;
                textBoxDeviceNameUSB.Enabled = false;
                comboBoxComPort.Enabled = false;
                checkBoxUSB.Enabled = false;
                checkBoxBluetooth.Enabled = false;

                if (connectedDeviceFlag == false)       //接続前のイベント
                {
                    // Both a port and a device name are required; otherwise an error is shown and
                    // the controls are restored below.
                    if (comboBoxComPort.Text != string.Empty)
                    {
                        if (textBoxDeviceNameUSB.Text != string.Empty)
                        {
                            // Settings are saved before connecting, so they are remembered even if
                            // the connection fails.
                            Properties.Settings.Default.USBCOMPort = comboBoxComPort.Text;
                            Properties.Settings.Default.USBDeviceName = textBoxDeviceNameUSB.Text;
                            Properties.Settings.Default.Save();

                            this.textBoxConnectedDeviceName.Text = textBoxDeviceNameUSB.Text;
                            this.textBoxStatus.Text = "接続中...";
                            bool connectState = await USBDevice.connectAsync(comboBoxComPort.Text);
                            if (connectState)   //接続に成功した場合
                            {
                                textBoxStatus.Text = "USB接続";
                                // A new USB session starts with an empty log and CSV buffer.
                                clearLogAndBuffer();                    //表示欄とcsvバッファをクリア
                                connectedDeviceFlag = true;
                            }
                            else                                    //接続に失敗した場合
                            {
                                textBoxStatus.Text = "USB接続失敗";  //「USB接続失敗」を表示
                            }
                        }
                        else
                        {
                            MessageBox.Show("デバイス名を入力して下さい。", "USB接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("COMポートを選択して下さい。", "USB接続エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
                else                                    //ConnectされていたらDisconnect
                {
                    textBoxStatus.Text = "切断中...";              //接続状況欄に「切断中...」を表示

                    bool disconnectState = await USBDevice.disconnectAsync();  //切断プロセスの呼び出し

                    if (disconnectState)               //切断に成功した場合
                    {
                        textBoxConnectedDeviceName.Clear(); //接続デバイス名欄をクリア
                        textBoxStatus.Text = "未接続";      //接続状況欄に「未接続」を表示
                        connectedDeviceFlag = false;
                    }
                    else                         //切断に失敗した場合
                    {
                        textBoxStatus.Text = "USB切断失敗";    //接続状況欄に「USB切断失敗」を表示
                    }
                }

                // Runs after every path, so the controls always match the flag.
                if (connectedDeviceFlag == true)
                {
                    buttonConnectUSB.Text = "切断";         //ボタンのテキストを「接続」から「切断」へ変更
                    textBoxDeviceNameUSB.Enabled = false;   //デバイス名欄を無効化
                    comboBoxComPort.Enabled = false;        //COMポート名選択欄を無効化
                    checkBoxUSB.Enabled = false;            //USBチェックボタンを無効化
                    checkBoxBluetooth.Enabled = false;      //Bluetoothチェックボタンを無効化
                }
                else
                {
                    buttonConnectUSB.Text = "接続";         //ボタンのテキストを「切断」から「接続」へ変更
                    textBoxDeviceNameUSB.Enabled = true;    //デバイス名欄を有効化
                    comboBoxComPort.Enabled = true;         //COMポート名選択欄を有効化
                    checkBoxUSB.Enabled = true;             //USBチェックボタンを有効化
                    checkBoxBluetooth.Enabled = true;       //Bluetoothチェックボタンを有効化
                }

                // Re-enabled in every path, since it was disabled at the start.
                buttonConnectUSB.Enabled = true;     //ボタン操作の有効化

            }
        }

        //ファイル→csvデータ保存を押下したときのイベント
        private void csvSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Named from local time to the second and written relative to the working
                // directory, so two saves in the same second write the same file.
                string csvFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv"; //Y M D H M Sの文字列をコードで作る
                List<string> outputStringlist = new List<string>()
                {
                    "Value,Mode,Unit,Date,Time,DeviceName,ConnectionType"                       //見出し用文字列
                };

                // Starts at the current pointer, which after wrapping is the oldest row. Example:
                // rows in slots 0–2 with the pointer at 3 visit slots 3..999999 (all null,
                // skipped), then wrap to 0, 1, 2, giving chronological order.
                int csvBufPoint = latestCsvBufferPoint;
                for (int i = 0; i < csvBuffer.Length; i++)      //保存する順番に合わせた並び替え
                {
                    if (csvBufPoint >= csvBuffer.Length)        //バッファ上限にて周回先頭に戻す
                    {
                        csvBufPoint -= csvBuffer.Length;
                    }
                    if (csvBuffer[csvBufPoint] != null)          //nullでない内容のみ保存対象に追加
                    {
                        outputStringlist.Add(csvBuffer[csvBufPoint]);
                    }
                    csvBufPoint += 1;

                }

                // A count of one means only the header was collected.
                if (outputStringlist.Count <= 1)            //並び替え後のデータが見出しのみの場合は異常終了メッセージを放つ
                {
                    MessageBox.Show("保存するデータがありません。", "csvデータ保存エラー", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else                                        //見出し以外のデータが並び替え後にあったら以下の保存プロセスへ
                {
                    System.IO.File.WriteAllLines(@csvFileName, outputStringlist, System.Text.Encoding.GetEncoding("UTF-8"));
                    MessageBox.Show("csvデータ保存に成功しました。\nファイル名 : " + csvFileName, "csvデータ保存成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
                // Any exception while building or writing the file ends here.
                MessageBox.Show("csvデータ保存に失敗しました。", "csvデータ保存エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //ファイル→csvデータ読込を押下したときのイベント
        private void csvLoadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Refused while connected, because loading clears the log and CSV buffer of the live
            // session.
            if (connectedDeviceFlag)
            {
                MessageBox.Show("デバイスと切断してから行ってください。", "csvデータ読込エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                OpenFileDialog fileToLoad = new OpenFileDialog();
                fileToLoad.Multiselect = false;
                if (fileToLoad.ShowDialog(this) != DialogResult.OK)     //キャンセル時は何もしない
                {
                    fileToLoad.Dispose();
                    return;
                }
                try
                {
                    string[] loadStringList = System.IO.File.ReadAllLines(@fileToLoad.FileName);
                    // Loaded lines go to the log only, not into csvBuffer, so a save right after
                    // loading reports no data.
                    clearLogAndBuffer();
                    // Starts at 1 to skip the header line.
                    for (int i = 1; i < loadStringList.Length; i++)      //見出し行以降を1行ずつ表示
                    {
                        // Each line needs at least seven fields; a shorter line throws into the
                        // catch below, leaving earlier lines displayed.
                        var strList = loadStringList[i].Split(',');

                        string loadString;
                        // Rows whose Mode and Unit are both empty came from the plain branch of
                        // checkAndReshapeData.
                        if ((strList[1] == "") && (strList[2] == ""))    //GMH-201向け処置
                        {
                            // 37 is the 35-character formatted block plus its two-space separator,
                            // so plain rows line up with formatted ones.
                            loadString = strList[0].PadRight(37) + strList[3] + "  " + strList[4] + "  " + strList[5] + "  " + strList[6];
                        }
                        else
                        {
                            // Uses the same widths as checkAndReshapeData to rebuild the live
                            // display layout.
                            loadString = strList[0].PadRight(12) + "  " + strList[1].PadLeft(9) + "  " + strList[2].PadRight(10) + "  " + strList[3] + "  " + strList[4] + "  " + strList[5] + "  " + strList[6];
                        }

                        textBoxLog.AppendText(loadString + "\r\n");
                    }
                }
                catch
                {
                    MessageBox.Show("読み込めない形式のデータ\nまたはファイルです。", "csvデータ読込エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                fileToLoad.Dispose();
            }
        }

        //ヘルプ→バージョン情報を押下したときのイベント
        private void VerInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The version string is shown after "Rev".
            MessageBox.Show("GMH-201 データ受信アプリ\rRev" + rev, "バージョン情報", MessageBoxButtons.OK);
        }

        //ヘルプ→簡易操作説明を押下したときのイベント
        private void ManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown modally and disposed once closed.
            Form2 form2 = new Form2();
            form2.ShowDialog();
            form2.Dispose();
        }

        //リストビューのちらつきを無くすための対策
        private void EnableDoubleBuffering(Control control)
        {
            // DoubleBuffered is not public on Control, so it is set through reflection with
            // NonPublic and Instance binding.
            control.GetType().InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty, null, control, new object[] { true });
        }

        //COMポート一覧を引っ張ってくるコンボボックスを操作したときのイベント
        private void comboBoxComPort_DropDown(object sender, EventArgs e)
        {
            // The current text is kept across the item refresh and restored afterwards, so opening
            // the list does not lose the chosen port.
            string str = comboBoxComPort.Text;  //未接続中にてCOMポート一覧がリセットされてしまうのを防止するための退避
            comboBoxComPort.Items.Clear();

            foreach (string s in USBDevice.getPorts())
            {
                comboBoxComPort.Items.Add(s);
            }

            comboBoxComPort.Text = str;
        }
    }
}
