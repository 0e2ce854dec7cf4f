using System;
using System.Collections.Generic;

using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Bluetooth.Advertisement;

namespace GATTTerm
{

    /// <summary>
    /// 서비스 관리 클래스
    /// </summary>
    public class BLEService
    {
        /// <summary>
        /// 서비스 명칭
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 서비스 uuid
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// 특성 관리 목록
        /// </summary>
        public List<BLECharacteristic> CharaList = new List<BLECharacteristic>();

        /// <summary>
        /// [20200922] 서비스 제공 Object
        /// </summary>
        public GattServiceProvider Provider;
        public BLEService() { }

        /// <summary>
        /// Name, uuid and characteristics are copied as new objects, while Provider is the same
        /// reference as in the source.
        /// </summary>
        public void Copy(BLEService info)
        {
            this.Name = info.Name;
            this.Uuid = info.Uuid;
            this.CharaList.Clear();
            for (int i = 0; i < info.CharaList.Count; i++)
            {
                BLECharacteristic chara = new BLECharacteristic();
                chara.Copy(info.CharaList[i]);
                this.CharaList.Add(chara);
            }
            // Provider is shared, not rebuilt, so both copies act on the same GattServiceProvider
            // instance.
            this.Provider = info.Provider;
        }

        /// <summary>
        /// 서비스 특성 uuid로 정보 반환
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public BLECharacteristic GetCharacteristic(Guid uuid)
        {
            // First match wins; null when the uuid is absent or the list is empty.
            for (int i = 0; i < CharaList.Count ; i++)
            {
                if (CharaList[i].Uuid.Equals( uuid) == true)
                {
                    return CharaList[i];
                }
            }
            return null;
        }
    }
}
