namespace GATTTerm.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx, in the culture of the UI thread.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("GATTTerm.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string IDS_CLIENT => ResourceManager.GetString("IDS_CLIENT", resourceCulture);
        internal static string IDS_SERVER => ResourceManager.GetString("IDS_SERVER", resourceCulture);
        internal static string IDS_DEVICENAME => ResourceManager.GetString("IDS_DEVICENAME", resourceCulture);
        internal static string IDS_SERVICENAME => ResourceManager.GetString("IDS_SERVICENAME", resourceCulture);
        internal static string IDS_CHARANAME => ResourceManager.GetString("IDS_CHARANAME", resourceCulture);
        internal static string IDS_TOTAL_SIZE => ResourceManager.GetString("IDS_TOTAL_SIZE", resourceCulture);
        internal static string IDS_VALUE => ResourceManager.GetString("IDS_VALUE", resourceCulture);
        internal static string IDS_ADVNAME => ResourceManager.GetString("IDS_ADVNAME", resourceCulture);

        internal static System.Drawing.Bitmap gattterm1 => (System.Drawing.Bitmap)ResourceManager.GetObject("gattterm1", resourceCulture);
    }
}
