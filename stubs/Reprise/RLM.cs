// Stand-in for the licence library Reprise.RLM. rlm_init reads the licence file it is given and
// lists the products its LICENSE lines name ("LICENSE <isv> <product> <version> <expiry> ...").
// There is no licence server here, so every checkout is refused: its status is NoServer, and no
// key, file, date or setting makes it grant a licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Reprise
{
    public static class RLM
    {
        public const int NoFile = -101;
        public const int NoServer = -43;

        private sealed class Init
        {
            public int Status;
            public readonly List<string[]> Products = new List<string[]>();
        }

        private sealed class ProductList
        {
            public List<string[]> Products;
            public int Current;
        }

        private sealed class License
        {
            public int Status;
        }

        private static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        private static int nextHandle;

        private static IntPtr Add(object value)
        {
            lock (handles)
            {
                var handle = new IntPtr(++nextHandle);
                handles[handle] = value;
                return handle;
            }
        }

        private static T Get<T>(IntPtr handle) where T : class
        {
            lock (handles)
            {
                return handles.TryGetValue(handle, out object value) ? value as T : null;
            }
        }

        public static IntPtr rlm_init(string licenseLocation, string appPath, string license)
        {
            var init = new Init();
            if (!File.Exists(licenseLocation))
            {
                init.Status = NoFile;
                return Add(init);
            }
            foreach (string line in File.ReadAllLines(licenseLocation))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length >= 5 && words[0].Equals("LICENSE", StringComparison.OrdinalIgnoreCase))
                {
                    init.Products.Add(new[] { words[2], words[3], words[4] });
                }
            }
            return Add(init);
        }

        public static int rlm_stat(IntPtr handle) => Get<Init>(handle)?.Status ?? NoFile;

        /// <summary>
        /// The product and version arguments are ignored here, so all LICENSE lines read by
        /// rlm_init are listed, while RLM lists only matching products.
        /// </summary>
        public static IntPtr rlm_products(IntPtr handle, string product, string version)
        {
            Init init = Get<Init>(handle);
            if (init == null || init.Products.Count == 0) return IntPtr.Zero;
            return Add(new ProductList { Products = init.Products });
        }

        public static void rlm_product_first(IntPtr products) => Get<ProductList>(products).Current = 0;

        public static int rlm_product_next(IntPtr products)
        {
            ProductList list = Get<ProductList>(products);
            if (list.Current + 1 >= list.Products.Count) return -1;
            list.Current++;
            return 0;
        }

        public static IntPtr rlm_product_name(IntPtr products) => Text(Field(products, 0));
        public static IntPtr rlm_product_ver(IntPtr products) => Text(Field(products, 1));
        public static IntPtr rlm_product_exp(IntPtr products) => Text(Field(products, 2));

        private static string Field(IntPtr products, int index)
        {
            ProductList list = Get<ProductList>(products);
            return list.Products[list.Current][index];
        }

        public static void rlm_products_free(IntPtr products)
        {
            lock (handles) handles.Remove(products);
        }

        // No licence server answers here: the checkout is always refused.
        public static IntPtr rlm_checkout(IntPtr handle, string product, string version, int count)
        {
            return Add(new License { Status = NoServer });
        }

        public static int rlm_license_stat(IntPtr license) => Get<License>(license)?.Status ?? NoServer;

        public static int rlm_license_share(IntPtr license) => 0;

        public static int rlm_get_attr_health(IntPtr license) => rlm_license_stat(license);

        public static IntPtr rlm_license_exp(IntPtr license) => Text("");

        public static int rlm_license_exp_days(IntPtr license) => 0;

        public static void rlm_checkin(IntPtr license)
        {
            lock (handles) handles.Remove(license);
        }

        /// <summary>
        /// The buffer is never written here and a newly allocated string is returned, while RLM
        /// puts the message into the caller's buffer.
        /// </summary>
        public static IntPtr rlm_errstring(IntPtr license, IntPtr handle, byte[] buffer)
        {
            return Text(rlm_license_stat(license) == NoServer ? "No licence server could be reached" : "Licence error");
        }

        public static string marshalToString(IntPtr text) => Marshal.PtrToStringAnsi(text);

        private static IntPtr Text(string value) => Marshal.StringToHGlobalAnsi(value);
    }
}
