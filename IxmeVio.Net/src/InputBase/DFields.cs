/*
 * Describes a report input form as a grid: HLines holds column widths and VLines row heights in
 * pixels, and Fields holds the cells placed on it by column and row index. The ReadFromXML
 * overloads replace the sizes and field list from a Report/Input document, BuildAllGridPos turns
 * the sizes into pixel edges per column and row, and MakeHtml walks the grid to emit an HTML table
 * with spans. Label text is written as it is, while CuestmField cells are filled by the handler
 * attached to BuildField, which gets both grid and pixel coordinates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Collections;
using System.Drawing;
using IxmeVio.Net.Report;

namespace IxmeVio.Net.InputBase
{
    /// <summary>
    /// 完整的自定义表格
    /// </summary>
    public class DFields
    {
        /// <summary>
        /// Each field's X0..X1 are column indices and Y0..Y1 row indices, both inclusive.
        /// </summary>
        public List<Field> Fields = new List<Field>();

        public List<int> HLines = new List<int>();

        public List<int> VLines = new List<int>();

        // 格栅坐标到真实坐标的映射
        Hashtable mapVTop = new Hashtable();
        /// <summary>
        /// Keys are row or column indices as boxed ints, values the pixel edge; all four maps are
        /// refilled by BuildAllGridPos.
        /// </summary>
        Hashtable mapVBottom = new Hashtable();

        Hashtable mapHLeft = new Hashtable();

        Hashtable mapHRight = new Hashtable();

        Hashtable TdWidth = new Hashtable();

        IExport __export = Report.QHelper.CreateExportClass();

        public DFields()
        {
            // Default grid is 4 columns of 100 and 10 rows of 20, kept when the XML has no HLines
            // or VLines node.
            HLines.Add(100);
            HLines.Add(100);
            HLines.Add(100);
            HLines.Add(100);

            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
            VLines.Add(20);
        }

        private void AdjuectRect(ref Rectangle rect)
        {
            // Moves the origin to make a negative size positive: X = 10, Width = -4 becomes X = 6,
            // Width = 4.
            int width = rect.Width;
            if (width < 0)
            {
                rect.X += width;
                rect.Width = -width;
            }

            int height = rect.Height;
            if (height < 0)
            {
                rect.Y += height;
                rect.Height = -height;
            }
        }

        public void ReadFromXML(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no XmlResolver, external entities or DTDs are not fetched during loading.
                doc.XmlResolver = null;
                doc.Load(fs);
                ReadFromXML(doc);
            }
            finally
            {
                // The stream is closed even if parsing fails; pixel maps are not rebuilt here, but
                // MakeHtml rebuilds them at its start.
                fs.Close();
            }
        }

        public void ReadFromText(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            ReadFromXML(doc);
            BuildAllGridPos();
        }

        public void ReadFromXML(XmlDocument doc)
        {
            // Report and Input must exist; a missing one comes back null and the next lookup on it
            // throws.
            XmlNode rpt = XmlHelper.XMLFindNode(doc, "Report");
            XmlNode input = XmlHelper.XMLFindNode(rpt, "Input");
            XmlNode VLines = XmlHelper.XMLFindNode(input, "VLines");
            // Without a VLines node the current row heights stay; with one the list is replaced,
            // empty entries such as after a trailing comma are skipped, and a non-numeric entry
            // throws from Convert.ToInt32.
            if (VLines != null)
            {
                this.VLines.Clear();
                string[] Ss = VLines.InnerText.Split(',');
                foreach (string s in Ss)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        this.VLines.Add(Convert.ToInt32(s));
                    }
                }
            }

            XmlNode HLines = XmlHelper.XMLFindNode(input, "HLines");
            if (HLines != null)
            {
                this.HLines.Clear();
                string[] Ss = HLines.InnerText.Split(',');
                foreach (string s in Ss)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        this.HLines.Add(Convert.ToInt32(s));
                    }
                }
            }

            XmlNode fieldsNode = XmlHelper.XMLFindNode(input, "Fields");
            ReadFromXML(fieldsNode);

        }

        public void ReadFromXML(System.Xml.XmlNode nodeRoot)
        {
            // Cleared first, so a missing Fields node leaves an empty list.
            Fields.Clear();
            if (nodeRoot == null) return;
            foreach (System.Xml.XmlNode node in nodeRoot.ChildNodes)
            {
                if (node.Name != "Field") { continue; }
                string ctype = XmlHelper.ReadAttribFromXML(node, "Type");
                Field ff = null;
                // Type is matched case-sensitively; a child with any other Type is skipped.
                if (ctype == "LableField")
                {
                    ff = new LableField();
                }
                else if (ctype == "CuestmField")
                {
                    ff = new CuestmField();
                }
                else if (ctype == "ListField")
                {
                    ff = new ListField();
                }
                if (ff != null && ff.ReadFromXML(node))
                {
                    Fields.Add(ff);
                }
            }
        }

        public int GetMaxPosY()
        {
            // Returns -1 with no fields, otherwise the highest bottom row index, read through the
            // Int16 Y1 getter.
            int maxY = -1;
            foreach (var field in Fields)
            {
                maxY = Math.Max(maxY, field.Y1);
            }
            return maxY;
        }

        public void BuildAllGridPos()
        {
            mapVTop.Clear();
            mapVBottom.Clear();
            mapHLeft.Clear();
            mapHRight.Clear();

            int tdWidth = 0;

            foreach (int item in HLines)
            {
                tdWidth += item;
            }

            int top = 0;
            int vCount = VLines.Count;
            // Row edges accumulate: with rows of 20, row 3 spans 60 to 80.
            for (int v = 0; v < vCount; v++)
            {
                int h = VLines[v];
                tdWidth = 0;
                mapVTop[v] = top;

                int hCount = HLines.Count;
                for (int hh = 0; hh < hCount; hh++)
                {
                    // Column edges are the same on every row, so only the first pass stores them;
                    // with columns of 100, column 2 spans 200 to 300. With no rows, no column
                    // edges are stored.
                    if (!mapHLeft.Contains(hh))
                    {
                        mapHLeft[hh] = tdWidth;
                    }

                    int w = HLines[hh];
                    tdWidth += w;
                    
                    if (!mapHRight.Contains(hh))
                    {
                        mapHRight[hh] = tdWidth;
                    }
                }

                top += h;
                mapVBottom[v] = top;
            }

        }

        /// <summary>
        /// Passed to BuildField with grid corners, their pixel edges and the field's text; html
        /// starts as that text and its value after the handler returns goes into the cell.
        /// </summary>
        public class BuildFieldEventArgs : EventArgs
        {
            public int x0;
            public int x1;
            public int y0;
            public int y1;
            public int xpix0;
            public int xpix1;
            public int ypix0;
            public int ypix1;

            public string field = string.Empty;
            public string html = string.Empty;
        }

        /// <summary>
        /// 创建导出的html格式
        /// </summary>
        public string MakeHtml()
        {
            BuildAllGridPos();
            string html = string.Empty;
            html += "<table>\n";

            // Marks cells covered by a spanning field, keyed as (col << 32) + row in a long so
            // both indices fit one key.
            Hashtable prepare = new Hashtable();

            long maxRow = this.VLines.Count;
            for (long row = 0; row < maxRow; row++)
            {

                html += "  <tr>\n";

                long maxCol = this.HLines.Count;
                for (long col = 0; col < maxCol; col++)
                {
                    long ltag = (col << 32) + row;
                    // A covered cell gets no td at all, as colspan and rowspan require.
                    if (prepare[ltag] != null)
                    {
                        continue;
                    }
                    // Only a field anchored at this exact top-left cell starts a td; any other
                    // free cell gets an empty td.
                    Field f = FindByLeftTop(col, row);
                    if (f == null)
                    {
                        html += "    <td></td>\n";
                        continue;
                    }

                    long x, y;
                    for (x = f.X0; x <= f.X1; x++)
                    {
                        for (y = f.Y0; y <= f.Y1; y++)
                        {
                            long lptag = (x << 32) + y;
                            prepare[lptag] = 999;
                        }
                    }
                    // Spans are X1 - X0 + 1 and Y1 - Y0 + 1; a field on columns 1..3 of one row
                    // gives <td colspan=3>, because a span of 1 is stripped from the tag.
                    string th = string.Format("    <td colspan={2} rowspan={3}>",
                        0, 0, f.X1 - f.X0 + 1, f.Y1 - f.Y0 + 1);
                    th = th.Replace(" colspan=1", String.Empty);
                    th = th.Replace(" rowspan=1", String.Empty);
                    th = th.Replace("style='width:0px'", String.Empty); //防止出现width:0

                    html += th;
                    // A ListField matches neither branch, so its td stays empty.
                    if (f is LableField)
                    {
                        html += f.ToString();
                    }
                    else if (f is CuestmField)
                    {
                        // With no handler attached, a data cell stays empty.
                        if (BuildField != null)
                        {
                            BuildFieldEventArgs e = new BuildFieldEventArgs();
                            e.x0 = f.X0;
                            e.y0 = f.Y0;
                            e.x1 = f.X1;
                            e.y1 = f.Y1;
                            // A missing key yields 0 via Convert.ToInt32(null); with default
                            // sizes, columns 1..2 and rows 3..4 give x 100 to 300 and y 60 to 100.
                            e.xpix0 = Convert.ToInt32(mapHLeft[e.x0]);
                            e.xpix1 = Convert.ToInt32(mapHRight[e.x1]);
                            e.ypix0 = Convert.ToInt32(mapVTop[e.y0]);
                            e.ypix1 = Convert.ToInt32(mapVBottom[e.y1]);
                            e.field = f.ToString();
                            e.html = e.field;
                            BuildField(this, e);

                            html += e.html;
                        }
                    }
                    html += "</td>\n";
                }

                html += "</tr>\n";
            }

            html += "</table>\n";
            return html;
        }

        

        private Field FindByLeftTop(long left, long top)
        {
            // Linear scan where the first match wins, so a later field with the same anchor is
            // never emitted.
            foreach (Field f in Fields)
            {
                if (f.X0 == left && f.Y0 == top)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// 定义委托
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void MyEventHandler<T>(object sender, T e);

        /// <summary>
        /// 绘制事件，创建一个用于显示数据的字段，
        /// 如果写这个字段是一个LIST，就可以把list写进去
        /// 这样在打印的时候，就可以代入循环。
        /// 比如明细循环打印，每个tr有多个td
        /// </summary>
        public event MyEventHandler<BuildFieldEventArgs> BuildField;
    }
}
