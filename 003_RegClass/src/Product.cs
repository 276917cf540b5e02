using System;
using System.Globalization;

namespace RegClass
{
    /// <summary>
    /// A product named in the licence file. Two products are the same when name and version are;
    /// the expiration date orders them, a permanent licence last.
    /// </summary>
    public class Product
    {
        public Product(string productName, string version, string expirationDate)
        {
            ProductName = productName;
            Version = version;
            if (!DateTime.TryParseExact(expirationDate, "d-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                date = DateTime.MaxValue;
            }
            ExpirationDate = date;
        }

        public string ProductName { get; }
        public string Version { get; }
        public DateTime ExpirationDate { get; }

        public override bool Equals(object obj)
        {
            return obj is Product other && other.ProductName == ProductName && other.Version == Version;
        }

        public override int GetHashCode()
        {
            return (ProductName + "/" + Version).GetHashCode();
        }
    }
}
