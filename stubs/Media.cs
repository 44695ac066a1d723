// Stand-in for Umbraco 4's media: library.GetMedia, Media and MediaType, all read from one file,
// ~/App_Data/media.xml, in Umbraco's media XML: the root element (id -1) holds mediaType elements
// (id, alias, text, allowed: the allowed child type ids) and the media, nested as in the library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using umbraco.IO;

namespace umbraco
{
    public static class UmbracoSettings
    {
        /// <summary>
        /// Whether media properties are stored as data elements (the schema before 4.5)
        /// </summary>
        public static bool UseLegacyXmlSchema { get; set; }
    }

    public static class library
    {
        /// <summary>
        /// The media node, with its child media only when deep
        /// </summary>
        public static XPathNodeIterator GetMedia(int MediaId, bool Deep)
        {
            XElement media = new XElement(MediaData.Find(MediaId));
            if (!Deep)
            {
                MediaData.Children(media).Remove();
            }
            return new XDocument(media).CreateNavigator().Select("/");
        }
    }

    internal static class MediaData
    {
        private static XElement Root
        {
            get { return XDocument.Load(IOHelper.MapPath("~/App_Data/media.xml")).Root; }
        }

        internal static XElement Find(int id)
        {
            return Root.DescendantsAndSelf().Where(x => x.Name != "mediaType" && (string)x.Attribute("id") == id.ToString()).First();
        }

        internal static IEnumerable<XElement> Children(XElement media)
        {
            return media.Elements().Where(x => x.Attribute("nodeTypeAlias") != null);
        }

        internal static XElement FindType(string attribute, string value)
        {
            return Root.Elements("mediaType").Where(x => (string)x.Attribute(attribute) == value).First();
        }
    }
}

namespace umbraco.cms.businesslogic.media
{
    public class Media
    {
        public Media(int id)
        {
            this.ContentType = new MediaType((int)MediaData.Find(id).Attribute("nodeType"));
        }

        public MediaType ContentType { get; private set; }
    }

    public class MediaType
    {
        private readonly XElement m_Type;

        public MediaType(int id) : this(MediaData.FindType("id", id.ToString()))
        {
        }

        private MediaType(XElement type)
        {
            m_Type = type;
        }

        public static MediaType GetByAlias(string alias)
        {
            return new MediaType(MediaData.FindType("alias", alias));
        }

        public string Text
        {
            get { return (string)m_Type.Attribute("text"); }
        }

        public int[] AllowedChildContentTypeIDs
        {
            get { return ((string)m_Type.Attribute("allowed") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(); }
        }
    }
}
