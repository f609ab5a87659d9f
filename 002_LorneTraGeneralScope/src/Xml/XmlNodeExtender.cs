using System.Xml;

namespace LorneTra.GeneralScope
{
    public static class XmlNodeExtender
    {
        /// <summary>
        /// The attribute's value, or null where the node has no such attribute.
        /// </summary>
        public static string GetAttributeOrDefaultValue(this XmlNode node, string attributeName)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[attributeName];
            return attribute == null ? null : attribute.Value;
        }
    }
}
