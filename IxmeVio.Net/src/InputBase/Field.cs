/*
 * Defines the cells placed on the DFields grid: an abstract Field adding Param and Type strings to
 * a Box, and three concrete kinds read from Field nodes. Each ReadFromXML reads the corners
 * through ReadPosFromXML, then its attributes, and returns true. LableField and CuestmField hold
 * one text and ListField a list of names separated by ';' in the Text attribute; Clone builds a
 * new instance with the same position and text or list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace IxmeVio.Net.InputBase
{
    /// <summary>
    /// 每个自定义表格元素
    /// </summary>
    public abstract class Field : Box
    {
        /// <summary>
        /// 参数字符串
        /// </summary>
        public String Param = String.Empty;

        /// <summary>
        /// Holds the Type attribute, the same value DFields uses to choose the subclass.
        /// </summary>
        public string Type = string.Empty;

        protected Field()
            : base()
        {
        }

        /// <summary>
        /// 复制到一个新实例
        /// <remarks>
        /// 强制要求本操作具备复制能力，例如Text可能是一个List
        /// </remarks>
        /// </summary>
        /// <returns></returns>
        public abstract Field Clone();

        /// <summary>
        /// 从XML节点上读取出本实例
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public abstract bool ReadFromXML(XmlNode node);
    }

    /// <summary>
    /// 标签
    /// </summary>
    public class LableField : Field
    {
        private String __text = String.Empty;
        public LableField()
            : base()
        {
        }

        /// <summary>
        /// This text is what DFields.MakeHtml writes into the cell.
        /// </summary>
        public override String ToString()
        {
            return __text;
        }

        public void SetText(String s)
        {
            __text = s;
        }

        public override Field Clone()
        {
            LableField newItem = new LableField();
            // ClonePosFrom reorders the corners and passes them through the Int16 getters.
            newItem.ClonePosFrom(this);
            newItem.SetText(__text);
            return newItem;
        }

        public override bool ReadFromXML(XmlNode node)
        {
            ReadPosFromXML(node);
            // A missing attribute reads as an empty string.
            __text = XmlHelper.ReadAttribFromXML(node, "Text");
            Param = XmlHelper.ReadAttribFromXML(node, "Param");
            Type = XmlHelper.ReadAttribFromXML(node, "Type");
            return true;
        }
    }

    /// <summary>
    /// 数据库字段
    /// </summary>
    public class CuestmField : Field
    {
        /// <summary>
        /// From the DisType attribute; -1 when absent or not an integer.
        /// </summary>
        public int DisType;

        private String __text = String.Empty;
        public CuestmField()
            : base()
        {
        }

        public override String ToString()
        {
            return __text;
        }

        public void SetText(String s)
        {
            __text = s;
        }

        public override Field Clone()
        {
            CuestmField newItem = new CuestmField();
            newItem.ClonePosFrom(this);
            newItem.SetText(__text);
            return newItem;
        }

        public override bool ReadFromXML(XmlNode node)
        {
            ReadPosFromXML(node);
            __text = XmlHelper.ReadAttribFromXML(node, "Text");
            Param = XmlHelper.ReadAttribFromXML(node, "Param");
            DisType = XmlHelper.ReadAttribFromXMLAsInt(node, "DisType");
            Type = XmlHelper.ReadAttribFromXML(node, "Type");
            return true;
        }
    }

    public class ListField : Field
    {
        public List<String> Fields = new List<String>();

        public ListField()
            : base()
        {
        }

        public override String ToString()
        {
            string s = string.Empty;

            // Joins with ';' and then drops the trailing one by appending '#' and removing ';#':
            // [a, b] gives "a;b", and an empty list gives "#".
            foreach (string item in Fields)
            {
                s += item;
                s += ";";
            }
            s += "#";
            s = s.Replace(";#", string.Empty);
            return s;
        }


        public override Field Clone()
        {
            ListField newItem = new ListField();
            newItem.ClonePosFrom(this);
            foreach (String item in Fields)
            {
                newItem.Fields.Add(item);
            }
            return newItem;
        }

        public override bool ReadFromXML(XmlNode node)
        {
            ReadPosFromXML(node);

            string s = XmlHelper.ReadAttribFromXML(node, "Text");
            // Appends without clearing the list; empty pieces are dropped, so "a;;b;" yields a and
            // b, and a missing Text adds nothing.
            string[] ss = s.Split(';');
            foreach(string item in ss)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    Fields.Add(item);
                }
            }
            Param = XmlHelper.ReadAttribFromXML(node, "Param");
            Type = XmlHelper.ReadAttribFromXML(node, "Type");
            return true;
        }
    }
}
