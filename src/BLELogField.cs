using System;

namespace GATTTerm
{
    /// <summary>
    /// [20200922] log field 저장하는 클래스
    /// </summary>
    public class BLELogField
    {
        /// <summary>
        /// Time supplied by the caller of PutLog, not taken when the entry is stored.
        /// </summary>
        public DateTime LogTime;

        public byte[] LogData;
        public BLELogField() {}
    }
}
