using System;
using System.Collections.Generic;

using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Security.Cryptography;

using Windows.Foundation;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace GATTTerm
{
    /// <summary>
    /// Advertisement 정보를 관리하는 클래스
    /// </summary>
    public class Advertise
    {
        /// <summary>
        /// Advertisement 명칭
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Advertisement 주소
        /// </summary>
        public ulong Address { get; set; }

        /// <summary>
        /// Advertising 서비스 정보
        /// </summary>
        public List<Guid> Services = new List<Guid>();

        /// <summary>
        /// Advertising 수신 신호강도
        /// </summary>
        public int RSSI { get; set; }


    }

}
