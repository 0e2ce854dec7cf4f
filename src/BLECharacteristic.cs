using System;
using System.Collections.Generic;

using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Bluetooth.Advertisement;


namespace GATTTerm
{
    /// <summary>
    /// 특성관리 클래스
    /// </summary>
    public class BLECharacteristic
    {
        /// <summary>
        /// 특성 명칭
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 특성 uuid
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// Read 가능 여부
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// Write 가능 여부
        /// </summary>
        public bool IsWrite { get; set; }

        /// <summary>
        /// Indicate or Notify 가능 여부
        /// Bluetooth Specification상 period_ms 값이 0이 아니면 Indicate, 0 이면 Notify
        /// … In this case, the time parameter is to be set to 0.
        /// https://www.bluetooth.com/ko-kr/specifications/gatt/characteristics/
        /// </summary>
        public bool IsNotify { get; set; }

        /// <summary>
        /// 특성 설명
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// [20201012] 특성에 연결된 clients수
        /// </summary>
        public int Clients { get; set; }
        /// <summary>
        /// [20201012] 통신 누적 바이트수
        /// </summary>
        public int TotalBytes { get; set; }

        /// <summary>
        /// 특성값
        /// </summary>
        public List<byte> Value = new List<byte>();

        /// <summary>
        /// [20200922] Characteristic presentation foramt 목록 (Descriptor 0x2804)
        /// </summary>
        public List<GattPresentationFormat> Formats = new List<GattPresentationFormat>();

        /// <summary>
        /// [20200921] GATT 연결 정보 (mobile/server)
        /// </summary>
        public GattCharacteristic Client;
        /// <summary>
        /// Client and Server hold live GATT handles and are left out of Copy, so a copied
        /// characteristic keeps its constructor's nulls.
        /// </summary>
        public GattLocalCharacteristic Server;

        /// <summary>
        /// [20200922] 특성 액션 로그 
        /// </summary>
        public BLELog Log = new BLELog();

        /// <summary>
        /// [20200922] Service에서 할당된 속성값
        /// </summary>
        public ushort Attribute { get; set; }

        /// <summary>
        /// [20200922] GattService 제어를 위해 추가 : GattServiceProvider 생성시 사용
        /// </summary>
        public GattCharacteristicProperties Properties { get; set; }
        public GattProtectionLevel Protection { get; set; }

        /// <summary>
        /// Every scalar is set to a known empty state; Properties and Protection start at 0,
        /// meaning no flags.
        /// </summary>
        public BLECharacteristic()
        {
            Name = "";
            Client = null;
            Server = null;
            IsRead = false;
            IsWrite = false;
            IsNotify = false;
            Desc = "";
            Clients = 0 ;
            TotalBytes = 0;
            Attribute = 0;
            Properties = 0;
            Protection = 0;
        }
        /// <summary>
        /// Clients, TotalBytes, Log, Client and Server are not copied, so the copy starts with no
        /// traffic history and no GATT binding.
        /// </summary>
        public void Copy(BLECharacteristic info)
        {
            Name = info.Name;
            Uuid = info.Uuid;
            IsRead = info.IsRead;
            IsWrite = info.IsWrite;
            IsNotify = info.IsNotify;
            Desc = info.Desc;
            Attribute = info.Attribute;
            Properties = info.Properties;
            Protection = info.Protection;

            // Bytes are copied one by one so the two Value lists never share storage.
            this.Value.Clear();
            for (int i = 0; i < info.Value.Count; i++)
            {
                this.Value.Add(info.Value[i]);
            }

            this.Formats.Clear();
            for (int i = 0; i < info.Formats.Count; i++)
            {
                // Each format is rebuilt from its parts, giving the copy its own
                // GattPresentationFormat objects with equal contents.
                GattPresentationFormat format = GattPresentationFormat.FromParts(
                    info.Formats[i].FormatType,
                    info.Formats[i].Exponent,
                    info.Formats[i].Unit,
                    info.Formats[i].Namespace,
                    info.Formats[i].Description
                    );
                this.Formats.Add(format);
            }
        }

        /// <summary>
        /// Value값 설정하기
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="data"></param>
        public void SetValue(int offset, byte[] data)
        {
            // Bytes before offset are kept and the rest is replaced by data, so the chunks of a
            // long write, each at its own offset, build up one value.
            if (offset < this.Value.Count) {
                this.Value.RemoveRange(offset, this.Value.Count - offset);
            }
            for (int i = 0; i < data.Length; i++)
            {
                this.Value.Add(data[i]);
            }
        }

        /// <summary>
        /// Value값 읽기
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="data"></param>
        public byte[] GetValue(int offset, int length)
        {
            // 반환값 준비
            List<byte> data = new List<byte>();
            // 잔여 읽기 byte 계산
            int remain = this.Value.Count - offset;
            // offset이 과도하게 크면 빈 배열 반환
            if (remain < 0) {
                // An offset past the end gives an empty array; an offset equal to Count gives
                // remain 0 and also an empty array.
                return data.ToArray();
            }
            // 잔여 byte가 읽기요청 sizeof보다 크면 읽기 수정
            if (remain > length) {
                // With 10 stored bytes, offset 4 and length 3, remain goes from 6 to 3 and bytes
                // 4..6 are returned.
                remain = length;
            }
            // 읽기 수행
            for (int i = 0; i < remain ; i++)
            {
                data.Add(this.Value[offset + i]);
            }
            // 반환
            return data.ToArray();
        }
    }
}
