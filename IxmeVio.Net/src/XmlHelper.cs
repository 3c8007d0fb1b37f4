/*
 * Static helpers to read and write XML attributes and find direct child nodes, matching names
 * case-insensitively.
 */
using System;
using System.Xml;

namespace IxmeVio.Net
{
    /// <summary>
    /// xml帮助工具
    /// </summary>
    public class XmlHelper
    {
        // 尝试从属性中读取整数，如果节点找不到，或者失败，就返回-1
        public static int ReadAttribFromXMLAsInt(XmlNode node, string key)
        {
            // Any failure, including the empty string from a missing attribute or text such as
            // "12.5", is caught and gives -1.
            try
            {
                return Convert.ToInt32(ReadAttribFromXML(node, key));
            }
            catch
            { }
            return -1;
        }

        // 从属性中读取，如果节点找不到，或者失败，就返回空字符串
        public static string ReadAttribFromXML(XmlNode node, string key)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                // Both names go through ToLower, and the first matching attribute is returned.
                if (attr.Name.ToLower() == key.ToLower())
                {
                    return attr.Value;
                }
            }
            return string.Empty;
        }

        public static void WriteAttribToXml(XmlDocument doc, XmlNode node, string key, string value)
        {
            // The attribute is created by doc, so node has to belong to that document.
            XmlAttribute attr = doc.CreateAttribute(key);
            attr.Value = value;
            node.Attributes.Append(attr);
        }

        /// <summary>
        /// 在节点集合中查找指定的节点名
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static System.Xml.XmlNode XMLFindNode(System.Xml.XmlNode node, string name)
        {
            // Looks only at direct children, not deeper descendants, and returns null when none
            // matches.
            foreach (System.Xml.XmlNode item in node.ChildNodes)
            {
                if (item.Name.ToLower() == name.ToLower())
                {
                    return item;
                }
            }
            return null;
        }
    }
}
