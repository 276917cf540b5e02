/*
 * Parses the product identification XML from InfoCenter once, in the static constructor, into a
 * UPIData record, and takes a two-letter language from the product's LCID. Both are then served
 * from static fields, and ExchangeSettings reads them to fill its URL templates.
 */
using System.Globalization;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ExchangeServices
{
    // Class containing UPI data parsed from UPI xml
    class UPIData
    {
        public string Productline { get; set; }
        public string Release { get; set; }
        public string Master { get; set; }
        public string Build { get; set; }
    }

    // Service class for getting UPI data
    static class UPIService
    {
        static UPIData mUPIdata;
        static string mLanguage;

        static UPIService()
        {
            // Get the UPI xml string
            string upiXml = Application.InfoCenter.UPIXMLData;

            // UPI data class
            UPIData data = new UPIData();
            try
            {
                // Parse the UPI xml
                XmlDocument xmldoc = new XmlDocument();
                // Malformed XML raises XmlException, which the empty catch swallows; every UPIData
                // field then stays null, while the language is still set.
                xmldoc.LoadXml(upiXml);
                // Each entry is read as the next sibling of the previous one under the root.
                XmlElement product = (XmlElement)(xmldoc.SelectSingleNode("upivalue").FirstChild);
                while (product != null)
                {
                    string type = product.GetAttribute("name");

                    // Children whose name attribute matches none of these are skipped, and a
                    // repeated name overwrites the id read earlier.
                    if (type == "productline")
                        data.Productline = product.GetAttribute("id");
                    else if (type == "release")
                        data.Release = product.GetAttribute("id");
                    else if (type == "master")
                        data.Master = product.GetAttribute("id");
                    else if (type == "build")
                        data.Build = product.GetAttribute("id");
                    product = (XmlElement)(product.NextSibling);
                }
            }
            catch (XmlException)
            {
            }
                
            mUPIdata = data;
            // LCID 1033, for example, gives "en"; the true argument lets the culture use the
            // user's overrides.
            string applicationLanguage = new CultureInfo(SystemObjects.DynamicLinker.ProductLcid, true).TwoLetterISOLanguageName;
            mLanguage = applicationLanguage;
        }

        internal static UPIData UPIData
        {
            get
            {
                return mUPIdata;
            }
        }

        internal static string Language
        {
            get
            {
                return mLanguage;
            }
        }
    }
}
