using System;

namespace GATTTerm
{
    /// <summary>
    /// Name of a characteristic and its full UUID.
    /// </summary>
    public class BLECharacteristicInfo
    {
        public string Name { get; set; }

        public Guid Uuid;
    }
}
