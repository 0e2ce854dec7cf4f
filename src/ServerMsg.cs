namespace GATTTerm
{
    /// <summary>
    /// Server 통신을 위한 data field 정의
    /// </summary>
    class ServerMsg
    {
        /// <summary>
        /// NONE is last, so adding a command before it changes the numeric values of those after
        /// it.
        /// </summary>
        public enum CMD
        {
            INIT,
            CONNECT,
            DISCONNECT,
            NOTIFY,
            TERMINATE,
            NONE
        }
        /// <summary>
        /// 요청 코드
        /// </summary>
        public CMD Request { get; set; }

        /// <summary>
        /// 설정 할 데이터
        /// </summary>
        public byte[] Data;
        /// <summary>
        /// 대상 특성
        /// </summary>
        public BLECharacteristic Chara;
        /// <summary>
        /// 대상 기기
        /// </summary>
        public BLEDevice Device;
    }

}
