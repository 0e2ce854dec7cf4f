/*
 * Keeps a device's names and service list, deep-copies them, and finds services or characteristics
 * by UUID. Copy rebuilds ServiceList from new BLEService objects filled by BLEService.Copy, so
 * characteristics are new objects while each service's Provider reference is shared. Lookups scan
 * in list order and return the first match or null.
 */
using System.Collections.Generic;

using System;

using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Bluetooth.Advertisement;

namespace GATTTerm
{
    /// <summary>
    /// 기기정보 관리 클래스
    /// </summary>
    public class BLEDevice
    {
        
        /// <summary>
        /// 기기 등록명
        /// </summary>
        public string DeviceName {  get; set; }

        /// <summary>
        /// 기기 Advertisement 등록명
        /// </summary>
        public string AdvertiseName { get; set; }
        
        /// <summary>
        /// [20200921]서비스 관리 목록
        /// </summary>
        public List<BLEService> ServiceList = new List<BLEService>();

        public BLEDevice() {}
        /// <summary>
        /// ServiceList is cleared first, so copying onto a device that already has services
        /// replaces them instead of appending.
        /// </summary>
        public void Copy(BLEDevice info)
        {
            this.DeviceName = info.DeviceName;
            this.AdvertiseName = info.AdvertiseName;
            this.ServiceList.Clear();
            for (int i = 0; i < info.ServiceList.Count; i++)
            {
                BLEService service = new BLEService();
                service.Copy(info.ServiceList[i]);
                this.ServiceList.Add(service);
            }
        }


        /// <summary>
        /// uuid로 서비스 정보 반환
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public BLEService GetService(Guid uuid)
        {
            // With duplicate service UUIDs the earliest in the list wins.
            for (int i = 0; i < ServiceList.Count; i++)
            {
                if (ServiceList[i].Uuid.Equals( uuid) == true)
                {
                    return ServiceList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 서비스별 uuid로 특성 검색
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public BLECharacteristic GetCharacteristic(Guid uuid)
        {
            // A characteristic UUID found in two services resolves to the one in the earlier
            // service.
            for (int i = 0; i < ServiceList.Count ; i++)
            {
                BLECharacteristic chara = ServiceList[i].GetCharacteristic(uuid);
                if (chara != null)
                {
                    return chara;
                }
            }
            // Null means no service holds that characteristic.
            return null;
        }
    }
}
