/*
 * Event data for Bluetooth LE events, bundling received advertisements, a byte payload, connection
 * status and an error flag for handlers.
 */
using System;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth;
using System.Collections.Generic;

namespace ElriVel
{
    public class NUSEventArgs : EventArgs
    {
        /// <summary>
        /// Nothing here sets any field, so handlers should expect null references until the raiser
        /// fills them.
        /// </summary>
        public Dictionary<string, BluetoothLEAdvertisementReceivedEventArgs> AdvDict;

        //データ本体
        public byte[] Data;

        //データ受信時間の摘要（受信機では未使用）
        public string Time;

        //BLE接続ステータス
        public BluetoothConnectionStatus ConnectionStatus;

        //エラーを返した際に True に設定
        public bool Error;
    }
}
