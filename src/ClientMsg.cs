/*
 * Carries one request: a CMD value together with optional byte data, a characteristic and an
 * Advertise object.
 */
namespace GATTTerm
{
    class ClientMsg
    {
        public enum CMD
        {
            ADVSTART,           // アドバタイズ開始
            ADVSTOP,           // アドバタイズ終了
            CONNECT,            // 接続
            DISCONNECT,         // 切断
            WRITE,              // 書込み
            READ,               // 読込み
            TERMINATE,          // プロセス終了
            /// <summary>
            /// NONE is the last member of CMD.
            /// </summary>
            NONE                // なし
        }

        public CMD Request { get; set; }        // リクエスト
        public byte[] Data;
        public BLECharacteristic Chara;
        public Advertise Adv;
    }
}
