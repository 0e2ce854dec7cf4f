using System;

namespace GATTTerm
{
    /// <summary>
    /// Name of a standard service and its full UUID.
    /// </summary>
    public class BLEServiceInfo
    {
        public string Name { get; set; }

        public Guid Uuid;
    }
}
