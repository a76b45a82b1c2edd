using System;

namespace ElriVel
{
    /// <summary>
    /// Event payload of USB; fields not set by a sender keep their defaults, null or false.
    /// </summary>
    public class USBEventArgs : EventArgs
    {
        //データ本体
        public byte[] Data;

        //データ受信時間の摘要
        public string Time;

        //エラーを返した際に True に設定
        public bool Error;
    }
}
