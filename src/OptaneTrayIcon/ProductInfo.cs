/*
 * Holds the fixed product identifier that startup passes to middleware initialization.
 */
namespace OptaneTrayIcon
{
    public static class ProductInfo
    {

        public static string ProductId
        {
            get
            {
                return "{fca73a1d-2062-4ba7-9951-8bd39116b154}";
            }
        }
    }
}
