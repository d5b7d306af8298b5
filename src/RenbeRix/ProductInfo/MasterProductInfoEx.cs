// Stand-in for the product information service's MasterProductInfoEx, the result type the web
// reference's GetZallaLioSyncProductsEx event arguments name (src/RenbeRix/ProductInfo/Reference.cs).
using System;

namespace RenbeRix.ProductInfo
{
    [Serializable]
    public class MasterProductInfoEx
    {
        public string ProductName;
        /// <summary>The product's "name=value" variables (download.url, moreinfo.url).</summary>
        public string[] Variables = new string[0];
    }
}
