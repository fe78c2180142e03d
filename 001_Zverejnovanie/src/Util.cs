/*
 * Builds the XML document <root source="..."><error>text</error></root> and returns its markup
 * after HTML decoding.
 */
using System.Web;
using System.Xml;


namespace Zverejnovanie
{
    public static class Util
    {
        public static string GetXmlError(string root, string source, string error)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement rootElement = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement(root));
            rootElement.SetAttribute("source", source);
            XmlNode node = rootElement.AppendChild(xmlDoc.CreateElement("error"));
            node.InnerText = error;
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            // Decoding turns escaped characters back into literals, so an error text "a<b", stored
            // as "a&lt;b" in InnerXml, comes back as "a<b".
            HttpUtility.HtmlDecode(xmlDoc.InnerXml, stringWriter);
            return stringWriter.ToString();
        }
    }
}
