/*
 * Data types for search results that XmlSerializer can read and write. ResultRecord maps its four
 * string fields to the elements Category, Group, Title and Url. ResultContainer writes each record
 * as a SearchResult element directly under the container, because XmlElement on a list means no
 * wrapping list element.
 */
using System;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Subscription;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Private.InfoCenter;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    [Serializable]
    public struct ResultRecord
    {
        [XmlElement(typeof(string), ElementName = "Category")]
        public string msCategory;
        [XmlElement(typeof(string), ElementName = "Group")]
        public string msGroup;
        [XmlElement(typeof(string), ElementName = "Title")]
        public string msTitle;
        [XmlElement(typeof(string), ElementName = "Url")]
        public string msUrl;

        public ResultRecord(string sCategory, string sGroup, string sTitle, string sUrl)
        {
            msCategory = sCategory;
            msGroup = sGroup;
            msTitle = sTitle;
            msUrl = sUrl;
        }
    };

    [Serializable]
    public class ResultContainer
    {
        [XmlElement(typeof(ResultRecord), ElementName = "SearchResult")]
        public List<ResultRecord> Results = new List<ResultRecord>();
    }
}
