namespace GATTTerm
{
    /// <summary>
    /// Bluetooth assigned number: a 16-bit id and its display name.
    /// </summary>
    public class BLE_UUID
    {
        public int id;
        public string title;

        public BLE_UUID(int id, string title)
        {
            this.id = id;
            this.title = title;
        }
    }
}
