// Stand-in for the report engine's parts and fields (part of the QReport.Export stand-in, see
// Export.cs): one <Part> of the template with its <Field> and <Picture> elements.
using System;
using System.Collections.Generic;
using System.Xml;
using IxmeVio.Net.Report;

namespace QReportExport
{
    public class Part : IPart
    {
        private enumQPartPosition __position;
        private bool __enable = true;
        internal List<Field> __fields = new List<Field>();
        /// <summary>
        /// Picture files, with the template's folder in front.
        /// </summary>
        internal List<string> __pictures = new List<string>();

        internal Part(XmlElement e, string folder)
        {
            __position = (enumQPartPosition)Enum.Parse(typeof(enumQPartPosition), "enumQPos" + e.GetAttribute("Position"), true);
            foreach (XmlElement f in e.SelectNodes("Field"))
                __fields.Add(new Field(f));
            foreach (XmlElement p in e.SelectNodes("Picture"))
                __pictures.Add(System.IO.Path.Combine(folder, p.GetAttribute("File")));
        }

        public enumQPartPosition Position { get { return __position; } }
        public bool EnableExport { get { return __enable; } set { __enable = value; } }
        public int FieldCount { get { return __fields.Count; } }
        public IField GetField(int nItemNo) { return __fields[nItemNo]; }
    }

    public class Field : IField
    {
        private string __text;
        /// <summary>
        /// The data column shown in each body row; empty for a text field.
        /// </summary>
        internal string __column;
        private int __left;
        private int __right;
        private enumQFieldAglin __align = enumQFieldAglin.enumQAglinLeft;

        internal Field(XmlElement e)
        {
            __text = e.GetAttribute("Text");
            __column = e.GetAttribute("Column");
            __left = int.Parse(e.GetAttribute("Left"));
            __right = int.Parse(e.GetAttribute("Right"));
            if (e.HasAttribute("Align"))
                __align = (enumQFieldAglin)Enum.Parse(typeof(enumQFieldAglin), "enumQAglin" + e.GetAttribute("Align"), true);
        }

        public string Text { get { return __text; } }
        public int PositionLeft { get { return __left; } }
        public int PositionRight { get { return __right; } }
        public enumQFieldAglin Align { get { return __align; } }
    }
}
