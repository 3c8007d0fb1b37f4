// Stand-in for the report engine, a native COM server (ProgID "QReport.Export") that these
// machines cannot have. It reads the plain XML template written down in README.md, runs its
// MainSQL on an IQConnection and hands out the report as HTML, as text lines, as its data, or
// drawn on a device context. Only the members that the project calls do work; the rest throw.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using IxmeVio.Net.Dataset;
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;

namespace QReportExport
{
    [ComVisible(true)]
    [ProgId("QReport.Export")]
    public class Export : IExport, IExport1, IExportPrint
    {
        private const int __lineheight = 20;
        private string __connstr = string.Empty;
        private string __mainsql = string.Empty;
        private IQConnection __conn = null;
        private Dictionary<string, string> __params = new Dictionary<string, string>();
        private List<Part> __parts = new List<Part>();
        /// <summary>
        /// The rows of MainSQL, every column as text; null until an export has run it.
        /// </summary>
        private DataTable __rows = null;
        private int __start = 0;
        private int __end = int.MaxValue;
        private List<enumQOutType4Html> __htmltypes = new List<enumQOutType4Html>();
        private List<object> __htmlitems = new List<object>();
        private List<string> __text = new List<string>();
        private Dictionary<enumQParam4Paper, int> __paper = new Dictionary<enumQParam4Paper, int>();

        #region IExport
        public bool ReadTemplateXML(object vXML)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(Convert.ToString(vXML));
            }
            catch (Exception)
            {
                return false;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(Convert.ToString(vXML)));
            XmlElement root = doc.DocumentElement;
            XmlNode n = root.SelectSingleNode("Connection");
            __connstr = n == null ? string.Empty : n.InnerText.Trim();
            n = root.SelectSingleNode("MainSQL");
            __mainsql = n == null ? string.Empty : n.InnerText.Trim();
            __parts.Clear();
            foreach (XmlElement p in root.SelectNodes("Part"))
                __parts.Add(new Part(p, folder));
            return true;
        }

        public void SetConnection(string sName, object newVal)
        {
            __conn = newVal as IQConnection;
        }

        public void SetParameter(string sName, string newVal)
        {
            __params[sName] = newVal;
        }

        public void SetCurPageRange(int nStartNo, int nEndNo)
        {
            __start = nStartNo;
            __end = nEndNo;
        }

        /// <summary>
        /// Fills the HTML buffer: one text item a line, then the part's pictures. A file, when
        /// given, gets the whole page with the pictures inline.
        /// </summary>
        public bool ExportToHtmlFile(string sFile)
        {
            if (!LoadRows()) return false;
            __htmltypes.Clear();
            __htmlitems.Clear();
            StringBuilder page = new StringBuilder("<html><head><meta charset='utf-8'></head><body>\n");
            foreach (Part part in __parts)
            {
                if (!part.EnableExport) continue;
                foreach (DataRow row in PartRows(part))
                {
                    string html = LineHtml(part, row);
                    AddHtml(enumQOutType4Html.enumQHtmlText, html);
                    page.Append(html).Append('\n');
                }
                foreach (string pic in part.__pictures)
                {
                    string ext = Path.GetExtension(pic).ToLower();
                    enumQOutType4Html kind = ext == ".bmp" ? enumQOutType4Html.enumQHtmlBmp
                        : ext == ".gif" ? enumQOutType4Html.enumQHtmlGif : enumQOutType4Html.enumQHtmlJpeg;
                    byte[] bin = File.ReadAllBytes(pic);
                    AddHtml(kind, bin);
                    page.AppendFormat("<img src='data:image/{0};base64,{1}'>\n", kind.ToString().Substring(9).ToLower(), Convert.ToBase64String(bin));
                }
            }
            page.Append("</body></html>\n");
            if (sFile != null) File.WriteAllText(sFile, page.ToString());
            return true;
        }

        public enumQOutType4Html GetHtmlBuffer(int nItemNo, out object pVal)
        {
            pVal = null;
            if (nItemNo < 0 || nItemNo >= __htmlitems.Count) return enumQOutType4Html.enumQHtmlEnd;
            pVal = __htmlitems[nItemNo];
            return __htmltypes[nItemNo];
        }

        /// <summary>
        /// Body: all rows of MainSQL, whatever the page range; any other position: one line a part.
        /// </summary>
        public int GetTotalLine(enumQPartPosition pos)
        {
            if (pos == enumQPartPosition.enumQPosBody) return __rows == null ? 0 : __rows.Rows.Count;
            return __parts.FindAll(p => p.Position == pos).Count;
        }

        public bool ExportToPrintBuffer()
        {
            return LoadRows();
        }

        /// <summary>
        /// The rows of MainSQL as the XML of a DataSet.
        /// </summary>
        public object ExportToDB()
        {
            if (!LoadRows()) return null;
            DataSet set = new DataSet("QReport");
            set.Tables.Add(__rows.Copy());
            return set.GetXml();
        }

        public IExport1 Export1 { get { return this; } }
        public IExportPrint ExportPrint { get { return this; } }

        public string GetConnectionString(string sName, bool bIsCrypt) { throw new NotImplementedException(); }
        public void SetConnectionString(string sName, bool bIsCrypt, string newVal) { throw new NotImplementedException(); }
        public object GetConnection(string sName) { throw new NotImplementedException(); }
        public string GetParameter(string sName) { throw new NotImplementedException(); }
        public string MainSQL { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public void SetExcelPos(int x, int y) { throw new NotImplementedException(); }
        public bool WriteTemplateXML(string sFileName) { throw new NotImplementedException(); }
        public bool ExportToExcel(object vParam) { throw new NotImplementedException(); }
        public string GetErrorInfo(int nItemNo) { throw new NotImplementedException(); }
        public string GetValue(string sParam) { throw new NotImplementedException(); }
        public object OutType { get { throw new NotImplementedException(); } }
        public IQPie FindFirstChart() { throw new NotImplementedException(); }
        public IExportHtml ExportHtml { get { throw new NotImplementedException(); } }
        #endregion

        #region IExport1
        public int PartCount { get { return __parts.Count; } }
        public IPart GetPart(int nPartNo) { return __parts[nPartNo]; }
        public int GetFieldLeftInPiex(IField pField) { return pField.PositionLeft; }
        public int GetFieldRightInPiex(IField pField) { return ((Field)pField).PositionRight; }

        public int WndForInceptMsg { set { throw new NotImplementedException(); } }
        public bool ShowWhenFinishExcel { set { throw new NotImplementedException(); } }
        public bool GroupInExcel { set { throw new NotImplementedException(); } }
        public void RemoveAllHtmlTemplate() { throw new NotImplementedException(); }
        public int ParameterCount { get { throw new NotImplementedException(); } }
        public string GetParameterName(int nItemNo) { throw new NotImplementedException(); }
        public IPart AddPart(enumQPartPosition pos) { throw new NotImplementedException(); }
        public void RemovePart(int nPartNo) { throw new NotImplementedException(); }
        public string HtmlTemplate { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int GetLinePosition(int nLineNo) { throw new NotImplementedException(); }
        public void SetLinePosition(int nLineNo, int newVal) { throw new NotImplementedException(); }
        public void LineInsert(int nLineNo, int nPos) { throw new NotImplementedException(); }
        public void LineRemove(int nLineNo) { throw new NotImplementedException(); }
        public IMaps Maps { get { throw new NotImplementedException(); } }
        public bool Quick4Excel { set { throw new NotImplementedException(); } }
        public bool PrintBkImage { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool ExportOrderEsc { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        #endregion

        #region IExportPrint
        /// <summary>
        /// One line a part that may be exported, one a body row of the page range, the field texts
        /// joined by sSplit; written to sFile when one is given.
        /// </summary>
        public void ExportToFile(string sSplit, string sFile)
        {
            __text.Clear();
            foreach (Part part in __parts)
            {
                if (!part.EnableExport) continue;
                foreach (DataRow row in PartRows(part))
                {
                    List<string> texts = new List<string>();
                    foreach (Field f in part.__fields) texts.Add(FieldText(f, row));
                    __text.Add(string.Join(sSplit, texts.ToArray()));
                }
            }
            if (sFile != null) File.WriteAllLines(sFile, __text.ToArray());
        }

        public string GetExportText(int nLineNo)
        {
            if (nLineNo < 0 || nLineNo >= __text.Count) return null;
            return __text[nLineNo];
        }

        /// <summary>
        /// The width of the widest part and the height of the printed lines; other values are
        /// those set, else 0.
        /// </summary>
        public object GetParam4PaperInPixel(enumQParam4Paper nType)
        {
            if (nType == enumQParam4Paper.enumQPortWidth)
            {
                int width = 0;
                foreach (Part part in __parts)
                    foreach (Field f in part.__fields) width = Math.Max(width, f.PositionRight);
                return width;
            }
            if (nType == enumQParam4Paper.enumQPaperCoreHeight)
            {
                int lines = 0;
                foreach (Part part in __parts)
                    if (part.EnableExport) lines += PartRows(part).Count;
                return lines * __lineheight;
            }
            int val;
            return __paper.TryGetValue(nType, out val) ? val : 0;
        }

        public void SetParam4PaperInPixel(enumQParam4Paper nType, int newVal)
        {
            __paper[nType] = newVal;
        }

        /// <summary>
        /// Draws the lines that ExportToFile would give, one under another, on the device context.
        /// </summary>
        public void Draw(int hDC, int nPageNo)
        {
            using (Graphics g = Graphics.FromHdc(DeviceContext(hDC)))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                int y = 0;
                foreach (Part part in __parts)
                {
                    if (!part.EnableExport) continue;
                    foreach (DataRow row in PartRows(part))
                    {
                        foreach (Field f in part.__fields)
                        {
                            StringFormat sf = new StringFormat();
                            sf.Alignment = f.Align == enumQFieldAglin.enumQAglinRight ? StringAlignment.Far
                                : f.Align == enumQFieldAglin.enumQAglinLeft ? StringAlignment.Near : StringAlignment.Center;
                            g.DrawString(FieldText(f, row), font, Brushes.Black,
                                new RectangleF(f.PositionLeft, y, f.PositionRight - f.PositionLeft, __lineheight), sf);
                        }
                        y += __lineheight;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The caller hands the device context on as an int. Windows' handles fit in it; under Mono
        /// it is the address of a graphics object, cut to its low 32 bits, so the high ones are taken
        /// from another graphics object of the same heap.
        /// </summary>
        private static IntPtr DeviceContext(int hDC)
        {
            if (IntPtr.Size == 4 || Environment.OSVersion.Platform == PlatformID.Win32NT) return new IntPtr(hDC);
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                long probe = g.GetHdc().ToInt64();
                g.ReleaseHdc();
                return new IntPtr((probe & ~0xffffffffL) | (hDC & 0xffffffffL));
            }
        }

        /// <summary>
        /// Runs MainSQL, its {name} parameters replaced, on the connection given, else on an
        /// IxmeVioDB opened with the template's connection string. No MainSQL: no rows.
        /// </summary>
        private bool LoadRows()
        {
            __rows = new DataTable("Table");
            if (string.IsNullOrEmpty(__mainsql)) return true;
            IQConnection conn = __conn;
            if (conn == null)
            {
                if (string.IsNullOrEmpty(__connstr)) return false;
                IxmeVioDB db = new IxmeVioDB();
                db.ConnStr = __connstr;
                db.Open();
                conn = db;
            }
            string sql = __mainsql;
            foreach (KeyValuePair<string, string> p in __params)
                sql = sql.Replace("{" + p.Key + "}", p.Value);
            IQRecordset rs = conn.Execute(sql);
            if (rs == null) return false;
            IQFields fields = rs.Fields;
            int count = fields.Count;
            for (int i = 0; i < count; i++) __rows.Columns.Add(fields[i].Name);
            while (!rs.EOF)
            {
                object[] vals = new object[count];
                for (int i = 0; i < count; i++) vals[i] = Convert.ToString(rs.GetCollect(i));
                __rows.Rows.Add(vals);
                rs.MoveNext();
            }
            return true;
        }

        /// <summary>
        /// A body part's rows of the page range; one null row for any other part.
        /// </summary>
        private List<DataRow> PartRows(Part part)
        {
            List<DataRow> rows = new List<DataRow>();
            if (part.Position != enumQPartPosition.enumQPosBody)
                rows.Add(null);
            else if (__rows != null)
                for (int i = Math.Max(__start, 0); i < __rows.Rows.Count && i < __end; i++) rows.Add(__rows.Rows[i]);
            return rows;
        }

        private string FieldText(Field f, DataRow row)
        {
            if (string.IsNullOrEmpty(f.__column)) return f.Text;
            if (row == null || !row.Table.Columns.Contains(f.__column)) return string.Empty;
            return Convert.ToString(row[f.__column]);
        }

        private string LineHtml(Part part, DataRow row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<div style='position:relative;height:{0}px'>", __lineheight);
            foreach (Field f in part.__fields)
            {
                string align = f.Align == enumQFieldAglin.enumQAglinRight ? "right"
                    : f.Align == enumQFieldAglin.enumQAglinLeft ? "left" : "center";
                sb.AppendFormat("<span style='position:absolute;left:{0}px;width:{1}px;text-align:{2}'>{3}</span>",
                    f.PositionLeft, f.PositionRight - f.PositionLeft, align, FieldText(f, row).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
            }
            return sb.Append("</div>").ToString();
        }

        private void AddHtml(enumQOutType4Html kind, object item)
        {
            __htmltypes.Add(kind);
            __htmlitems.Add(item);
        }
    }
}
