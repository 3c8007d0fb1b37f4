/*
 * Drives a web data-entry page built from a report template. ReadXML must run first: it loads the
 * template into the export object, the field layout (DFields), the field rules (QRFields) and the
 * multi-level maps. After that, BuildNewUI, BuildEditUI and BuildListUI produce HTML, while
 * DatNewaSave and DataEditSave write posted form values back through a recordset. Each input's
 * HTML comes from the BuildField event handled by BuildFieldAsHtml, which reads the shared __conn
 * and __rs fields; a null __rs means a new-record form filled with defaults, and a set __rs means
 * an edit form filled from the record. The static members copy QRField settings to and from XML
 * and expose script resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;
using IxmeVio.Net.Dataset;
using IxmeVio.Net.CSCore;

namespace IxmeVio.Net.InputBase
{
    public class QHelper
    {
        /// <summary>
        /// __conn and __rs are working state shared with BuildFieldAsHtml. The UI builders and
        /// savers set them before rendering or writing, and __rs is set back to null afterwards.
        /// </summary>
        IQConnection __conn;
        IQRecordset __rs;
        DFields __dfields = new DFields();
        QRFields __rfields = new QRFields();
        /// <summary>
        /// Created with the helper so that GetMainSQL, the UI builders and the savers can use the
        /// template's main SQL and connection string once ReadXML has filled it.
        /// </summary>
        IExport __report = Report.QHelper.CreateExportClass();
        /// <summary>
        /// Filled by ReadMultMapsXML. BuildFieldAsHtml renders a field through MultMap.BuildCombo
        /// when any step of a map names that field.
        /// </summary>
        List<MultMap> __multmaps = new List<MultMap>();
        public QHelper()
        {
            // Every field that the layout renders is turned into HTML by BuildFieldAsHtml through
            // this event, so the HTML depends on the __rs and __conn values current at MakeHtml
            // time.
            __dfields.BuildField += new DFields.MyEventHandler<DFields.BuildFieldEventArgs>(BuildFieldAsHtml);
        }

        /// <summary>
        /// Returns true only when each step's field has a CuestmField with that Param in the
        /// layout; one step without a match returns false at once. A map with no steps returns
        /// true.
        /// </summary>
        public bool MultMapInPage(MultMap multmap)
        {
            foreach (MultMap.Step step in multmap)
            {
                bool hased = false;
                foreach (Field field in __dfields.Fields)
                {
                    if (!(field is CuestmField)) continue;
                    if (field.Param != step.Field) continue;
                    hased = true;
                }
                if (!hased) return false;
            }
            return true;
        }
        public List<MultMap> MultMaps
        {
            get
            {
                return __multmaps;
            }
        }
        public string GetMainSQL()
        {
            if (__report == null) return string.Empty;
            return __report.MainSQL;
        }
        /// <summary>
        /// The same file is read twice: once by the export object for its report part, and once as
        /// an XmlDocument for the layout, the field rules and the maps.
        /// </summary>
        public void ReadXML(string path)
        {
            __report.ReadTemplateXML(path);

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            __dfields.ReadFromXML(doc);
            __rfields.ReadFromXML(doc);
            ReadMultMapsXML(doc);
        }
        public void ReadMultMapsXML(XmlDocument doc)
        {
            // Missing Report or Input nodes return early and leave the current maps untouched.
            // Once Input is found, the list is cleared before reading, even if no MultMaps node
            // exists.
            XmlNode node1 = XmlHelper.XMLFindNode(doc, "Report");
            if (node1 == null) return;
            node1 = XmlHelper.XMLFindNode(node1, "Input");
            if (node1 == null) return;
            XmlNode node2 = XmlHelper.XMLFindNode(node1, "MultMaps");
            __multmaps.Clear();
            MultMap.ReadMultMapsFromXML(node2, __multmaps);
        }
        public string BuildNewUI(IQConnection conn)
        {
            // When no connection is given, one is opened from the template's connection string and
            // closed again after rendering. A connection supplied by the caller is left open.
            IQConnection own = null;
            if (conn == null)
            {
                conn = own = new IxmeVioDB();
                conn.ConnStr = __report.GetConnectionString(string.Empty, false);
                conn.Open();
            }
            __conn = conn;
            // A null recordset tells BuildFieldAsHtml to fill the inputs with default values
            // instead of record data.
            __rs = null;
            string str = __dfields.MakeHtml();
            if (own != null) own.Close();
            // The hidden __isdatanewform input lets the page that receives the post tell a
            // new-record form apart from an edit form, which carries __isdataeidtform instead.
            str += "<input name='__isdatanewform' type='text' value='yes' style='display:none' />";
            return str;
        }
        public string BuildEditUI(IQConnection conn, NameValueCollection param)
        {
            // The template's main query is narrowed to the record identified by param before the
            // form is built from it.
            return BuildEditUI(conn, __report.MainSQL, param);
        }
        /// <summary>
        /// A post counts as an edit when it includes at least one column marked as a key; posted
        /// non-key values alone return false.
        /// </summary>
        public bool IsEditForm(IQConnection conn, NameValueCollection param)
        {
            __conn = conn;
            foreach (QRField rf in __rfields)
            {
                if (!rf.IsKeyColum) continue;
                if (ContainsKey(param, rf.Name)) return true;
            }
            return false;
        }
        public string BuildListUI(IQConnection conn, int pageno, string listURL)
        {
            __conn = conn;
            // The list is exported 20 rows per page. pageno selects the page, and listURL is the
            // target of the page links.
            __report.SetConnection(string.Empty, conn);
            return Export(__report, null, pageno, listURL);
        }
        public bool DatNewaSave(IQConnection conn, NameValueCollection param)
        {
            if (param == null) return false;
            if (param.Count == 0) return false;

            __conn = conn;
            __rs = null;
            // The posted values only narrow the query; the recordset is opened to get the table's
            // columns, and AddNew then appends a row to it.
            string sql = BuildEditSQL(__report.MainSQL, param, false);
            __rs = __conn.Execute(sql);
            __rs.AddNew();

            string str;
            foreach (QRField rf in __rfields)
            {
                str = string.Empty;
                // A SQL default is always taken from the database, and any posted value is
                // ignored. A literal default can be overridden by a posted value. Without a
                // default, only the posted value is used, and a field with neither is written as
                // an empty string.
                if (!string.IsNullOrEmpty(rf.DefaultValue))
                {
                    if (rf.DefaultValueType == enumQDefaultValueType.enumQSQLValue)//数据库取值
                    {
                        str = Convert.ToString(__conn.ExecuteToOneValue(rf.DefaultValue));
                    }
                    else//直接指定
                    {
                        str = rf.DefaultValue;
                        if (ContainsKey(param, rf.Name))
                        {
                            str = Convert.ToString(param[rf.Name]);
                        }
                    }
                }
                else//前端取值
                {
                    if (ContainsKey(param, rf.Name))
                    {
                        str = Convert.ToString(param[rf.Name]);
                    }
                }
                // Every field in the rules is written, including fields that were not posted.
                __rs.SetCollect(rf.Name, str);
            }
            __rs.Update();
            __rs = null;
            return true;
        }
        public bool DataEditSave(IQConnection conn, NameValueCollection param)
        {
            if (param == null) return false;
            if (param.Count == 0) return false;

            __conn = conn;
            __rs = null;
            // Passing useOldValue makes the filter read the __old-prefixed hidden inputs, so the
            // row is found by its key values as they were before the user edited them.
            string sql = BuildEditSQL(__report.MainSQL, param, true);
            __rs = __conn.Execute(sql);
            foreach (QRField rf in __rfields)
            {
                // Only posted fields are written; fields that were not posted keep their stored
                // values.
                if (!ContainsKey(param, rf.Name)) continue;
                string str = Convert.ToString(param[rf.Name]);
                __rs.SetCollect(rf.Name, str);
            }
            __rs.Update();
            __rs = null;
            return true;
        }
        /// <summary>
        /// Reduces text to a short code. Ten accumulators start at the character codes of a fixed
        /// seed string. For each accumulator j, every character index k adds chars[k], chars[k/2],
        /// j and k, keeping the sum modulo 199. Each result is then reduced modulo 16 to one hex
        /// digit, and a dash goes after the fourth, giving the form XXXX-XXXXXX. For empty text the
        /// loops add nothing, so the code depends only on the seed.
        /// </summary>
        public static string TextToCode(string text)
        {
            string str = "AHCIJEFOUG";
            char[] chars = text.ToCharArray();
            int[] ints = new int[11];
            for (int i = 0; i < 10; i++) ints[i] = str[i];

            int iCount = chars.Length;
            for (int j = 0; j < 10; j++)
            {
                for (int k = 0; k < iCount; k++)
                {
                    ints[j] += chars[k];
                    ints[j] += chars[k / 2];
                    ints[j] += j;
                    ints[j] += k;
                    ints[j] %= 199;
                }
            }
            string strtemp = string.Empty;
            for (int i = 0; i < 10; i++)
            {
                ints[i] %= 16;
                string str2 = string.Format("{0:X}", ints[i]);
                strtemp += str2;
            }
            strtemp = strtemp.Insert(4, "-");
            return strtemp;
        }

        //* private *//
        private string BuildEditUI(IQConnection conn, string sql, NameValueCollection param)
        {
            // Without posted values there is no record to identify, so no form is produced.
            if (param == null) return string.Empty;
            if (param.Count == 0) return string.Empty;

            __conn = conn;
            __rs = null;
            sql = BuildEditSQL(sql, param, false);

            __rs = __conn.Execute(sql);
            __rs.CheckKeyColums();
            string str = __dfields.MakeHtml();
            str += "<input name='__isdataeidtform' type='text' value='yes' style='display:none' />";

            // The rules are copied and sorted by name only to build a lookup of which columns the
            // template marks as keys; __rfields itself keeps its order.
            QRFields rfs = new QRFields();
            rfs.AddRange(__rfields);
            rfs.SortByName();
            NameValueCollection ncold = new NameValueCollection();
            int count = 0;
            foreach (QRField rf in rfs)
            {
                ncold[rf.Name] = rf.IsKeyColum ? "true" : "false";
                if (rf.IsKeyColum) count++;
            }
            IxmeVio.Net.IData.IQFields flds = __rs.Fields;
            bool same = true;
            int iCount = flds.Count;
            // The recordset's columns are checked against the template, and the check stops at the
            // first mismatch. A column missing from the template, or one whose key flag differs,
            // marks the template as out of date. For example, a Remark column added to the table
            // but absent from the rules sets same to false.
            for (int i = 0; i < iCount; i++)
            {
                if (same != true) break;
                IQField fld = flds[i];
                if (!ContainsKey(ncold, fld.Name)) { same = false; }
                if (fld.IsKeyColum != Convert.ToBoolean(ncold[fld.Name])) { same = false; }
            }
            // A structure mismatch takes precedence over the missing-key warning. The form HTML is
            // returned after either warning.
            if (!same)
            {
                str = "<b style='color:red;'>您的数据库结构已修改，模版需要重新设计！</b><br>" + str;
            }
            else if (count == 0)
            {
                str = "<b style='color:red;'>您的数据库表没有主键，数据无法编辑！</b><br>" + str;
            }
            __rs = null;
            return str;
        }
        private string BuildEditSQL(string sql, NameValueCollection param, bool useOldValue)
        {
            string wherel = string.Empty;
            string whereall = string.Empty;
            foreach (QRField rf in __rfields)
            {
                string name = rf.Name;
                // Edit saves read the original values from the hidden __old inputs written by
                // BuildFieldAsHtml, not from the edited inputs.
                if (useOldValue) name = "__old" + name;
                if (!ContainsKey(param, name)) continue;

                string str = Convert.ToString(param[name]);
                //在字段域附加名称不能自动区分数据类型，只能外面传进来
                if (rf.ValueType == enumQDateType.adQDate ||
                   rf.ValueType == enumQDateType.adQBSTR ||
                   rf.ValueType == enumQDateType.adQChar ||
                   !IsPlainLiteral(str))
                {
                    str = str.Replace("'", "''");
                    str = str.Insert(0, "'");
                    str += "'";
                }
                wherel += string.Format("{0}={1} and ", rf.Name, str);
                if (rf.IsKeyColum)
                {
                    whereall += string.Format("{0}={1} and ", rf.Name, str);
                }
            }
            // When any key column was posted, the filter uses key columns only; otherwise every
            // posted field takes part.
            if (!string.IsNullOrEmpty(whereall)) return BuildEditSQL(sql, whereall);
            else return BuildEditSQL(sql, wherel);
        }

        /// <summary>
        /// wherel arrives as "A=1 and B='x' ". After trimming, a # marker removes the trailing
        /// "and", leaving "A=1 and B='x'". The filter goes right after an existing WHERE (joined
        /// with "and"), before ORDER BY, or at the end. For example, "select * from T order by A"
        /// becomes "select * from T  where A=1 order by A". A keyword found at position 0 counts as
        /// absent.
        /// </summary>
        private string BuildEditSQL(string sql, string wherel)
        {
            wherel = wherel.Trim();
            if (string.IsNullOrEmpty(wherel)) return string.Empty;

            wherel += "#";
            wherel = wherel.Replace("and#", string.Empty);
            wherel = wherel.Trim();

            int iWhere = sql.ToLower().IndexOf("where");
            int iOrder = sql.ToLower().IndexOf("order by");
            if (iWhere > 0)
            {
                sql = sql.Insert(iWhere + 5, " " + wherel + " and ");
            }
            else if (iOrder > 0)
            {
                sql = sql.Insert(iOrder, " where " + wherel + " ");
            }
            else
            {
                sql += " where ";
                sql += wherel;
            }
            return sql;
        }

        /// <summary>
        /// Returns the first map, in list order, that has a step on this field, or null when none
        /// has.
        /// </summary>
        private MultMap FindByFieldName(string fieldname)
        {
            foreach (MultMap mm in __multmaps)
            {
                foreach (MultMap.Step step in mm)
                {
                    if (step.Field == fieldname)
                        return mm;
                }
            }
            return null;
        }
        //
        private void BuildFieldAsHtml(object sender, DFields.BuildFieldEventArgs e)
        {
            // Fields without a rule keep whatever HTML the event already carries.
            QRField rf = __rfields.FindByName(e.field);
            if (rf == null) return;
            string defval = string.Empty;
            // Defaults apply only to new-record forms, where __rs is null. A SQL default needs
            // __conn; without it the value stays empty.
            if (!string.IsNullOrEmpty(rf.DefaultValue) && __rs == null)
            {
                if (rf.DefaultValueType == enumQDefaultValueType.enumQSQLValue)//数据库取值
                {
                    if (__conn != null)
                    {
                        defval = Convert.ToString(__conn.ExecuteToOneValue(rf.DefaultValue));
                    }
                }
                else//直接指定
                {
                    defval = rf.DefaultValue;
                }
            }
            string hidval = string.Empty;
            // On an edit form, the stored value replaces any default. Key columns also emit a
            // hidden __old input with the original value, which BuildEditSQL uses to locate the
            // row on save.
            if (__rs != null)
            {
                defval = Convert.ToString(__rs.GetCollect(rf.Name));
                if (rf.IsKeyColum)
                {
                    hidval = string.Format(@"<input name='__old{0}' type='text' value='{1}' style='display:none' />", rf.Name, System.Net.WebUtility.HtmlEncode(defval));
                }
            }
            // Rendering order is a multi-level combo first, then a dictionary select, then a text
            // input or a textarea.
            MultMap mm = FindByFieldName(e.field);
            if (mm != null)
            {
                e.html = mm.BuildCombo(__conn, e.field, defval) + hidval;
                return;
            }

            // DicFillKey decides whether the current value is compared with the map key or with
            // the display text when marking the selected option. An unknown dictionary name
            // produces an empty select.
            if (!string.IsNullOrEmpty(rf.Dic))
            {
                IExport1 report = __report.Export1;
                IMaps maps = report.Maps;
                IMap map = maps.Find(rf.Dic);
                string html = string.Empty;
                // The width is the pixel span of the field's cell range, xpix1 minus xpix0.
                html += string.Format(@"<select name='{0}' width={1}>", e.field, e.xpix1 - e.xpix0);
                if (map != null)
                {
                    int count = map.Count;
                    for (int i = 0; i < count; i++)
                    {
                        string k = map.GetKey(i);
                        string v = map.GetValue(i);
                        if (rf.DicFillKey && k == defval)
                        {
                            html += string.Format(@"<option selected='selected' value='{0}'>{1}</option>", System.Net.WebUtility.HtmlEncode(k), System.Net.WebUtility.HtmlEncode(v));
                        }
                        else if (!rf.DicFillKey && v == defval)
                        {
                            html += string.Format(@"<option selected='selected' value='{0}'>{1}</option>", System.Net.WebUtility.HtmlEncode(k), System.Net.WebUtility.HtmlEncode(v));
                        }
                        else
                        {
                            html += string.Format(@"<option value='{0}'>{1}</option>", System.Net.WebUtility.HtmlEncode(k), System.Net.WebUtility.HtmlEncode(v));
                        }
                    }
                }
                html += "</select>";
                e.html = html + hidval;
                return;
            }

            // A field whose start and end cells coincide gets a one-line input; a field spanning
            // several cells gets a textarea.
            if (e.x0 == e.x1 && e.y0 == e.y1)
            {
                string html = string.Format(@"<input name='{0}' type='text' width={1} value='{2}' />", e.field, e.xpix1 - e.xpix0, System.Net.WebUtility.HtmlEncode(defval));
                e.html = html + hidval;
                return;
            }
            else
            {
                string html = string.Format(@"<textarea name='{0}' type='text' width={1}>{2}</textarea>", e.field, e.xpix1 - e.xpix0, System.Net.WebUtility.HtmlEncode(defval));
                e.html = html + hidval;
                return;
            }
        }
        /// <summary>
        /// param is applied only when it is not null, and BuildListUI passes null. A negative
        /// pageno exports every row without page links.
        /// </summary>
        private string Export(IExport export, Dictionary<string, string> param, int pageno, string pagename)
        {
            int pagecount = 20;
            _ExportToMemory cso = new _ExportToMemory();
            List<string> errorMessages = new List<string>();
            if (param != null)
            {
                foreach (string key in param.Keys)
                    export.SetParameter(key, param[key]);
            }
            // With 20 rows per page, page 2 requests rows 40 to 60.
            if (pageno >= 0)
                export.SetCurPageRange(pageno * pagecount, pageno * pagecount + pagecount);
            // The export is retried once, and a second failure throws.
            if (!export.ExportToHtmlFile(null))
            {
                if (!export.ExportToHtmlFile(null)) throw new Exception("生成列表出错！");
            }

            int iCount = export.GetTotalLine(enumQPartPosition.enumQPosBody);
            // The page count rounds up: 45 body lines give 2 full pages plus a remainder of 5, so
            // 3 pages.
            int pages = iCount / pagecount;
            if ((iCount % pagecount) > 0)
                pages++;
            string strHtml = MakeHtml(export);
            string strpage = string.Empty; //生成下一页的连接
            // Pages are numbered from 0. The current page is plain text, and the other pages link
            // to pagename?pageno=i.
            for (int i = 0; i < pages; i++)
            {
                if (i == pageno)
                {
                    strpage += string.Format(@"[{0}]", i);
                }
                else
                {
                    strpage += string.Format(@"[<a href='{0}?pageno={1}'>{2}</a>]", pagename, i, i);
                }
            }
            strpage += string.Format(@"<div name='pageno' style='display:none'>{0}</div>", pageno);
            // The link bar is shown only for paged output with more than one page.
            if (pageno >= 0 && pages > 1)
                return strpage + strHtml;
            else
                return strHtml;
        }
        /// <summary>
        /// Pulls buffer entries by index until the EOF marker, keeping only the text entries and
        /// joining them with newlines.
        /// </summary>
        private string MakeHtml(IExport export)
        {
            string stream = string.Empty;
            int ind = 0;
            object currObj;
            enumQOutType4Html eOut = export.GetHtmlBuffer(ind, out currObj);
            while (eOut != enumQOutType4Html.enumQHtmlEOF)
            {
                if (eOut == enumQOutType4Html.enumQHtmlText)
                {
                    stream += currObj.ToString();
                    stream += "\n";
                }
                ind++;
                eOut = export.GetHtmlBuffer(ind, out currObj);
            }
            return stream;
        }

        //* Func *//
        private static bool IsPlainLiteral(string value)
        {
            if (value == null) return false;
            decimal d;
            // Numbers are parsed with the invariant culture, so 3.5 and 1e3 count as literals but
            // 3,5 does not. true and false in any letter case also count.
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return true;
            bool b;
            return bool.TryParse(value, out b);
        }
        private bool ContainsKey(NameValueCollection param, string name)
        {
            if (param == null) return false;
            if (string.IsNullOrEmpty(name)) return false;
            // A key counts as present only when it has at least one value.
            string[] strvalues = param.GetValues(name);
            if (strvalues == null) return false;
            return param.GetValues(name).Length > 0;
        }

        //fields map

        public static IQRFields CreateRFieldsClass()
        {
            // The object is created through COM by its ProgID. A missing registration and an
            // object that does not implement IQRFields raise the same error.
            string errmsg = @"创建QInputCoreLib.QRFields对象失败，可能是QInputCoreLib.dll没注册引起的。";
            System.Type t = System.Type.GetTypeFromProgID("QInputCore.QRFields");
            if (t == null) { throw new Exception(errmsg); }
            IQRFields rf = Activator.CreateInstance(t) as IQRFields;
            if (rf == null) { throw new Exception(errmsg); }
            return rf;
        }

        //fields map
        public static System.Xml.XmlNode WriteQRFieldsToXML(IQRFields fields, XmlDocument doc)
        {
            // Writes one child element per field, in index order.
            XmlNode node = doc.CreateElement("RFields");
            for (int i = fields.GetCount(), j = 0; j < i; j++)
            {
                IQRField rf = fields.GetItem(j);
                XmlNode node1 = WriteQRFieldsToXML(rf, doc);
                node.AppendChild(node1);
            }
            return node;
        }
        public static System.Xml.XmlNode WriteQRFieldsToXML(IQRField field, XmlDocument doc)
        {
            XmlNode node = doc.CreateElement("QRField");
            // Optional attributes are written only when they carry information: DefaultValueType
            // only when it is not enumQValueQuote, the dictionary flags only together with a
            // dictionary, FieldFullTm only when it is not enumQFieldFullNo, and IsKeyColum only
            // when true. Name and ValueType are always written.
            if (!string.IsNullOrEmpty(field.DefaultValue))
            {
                XmlHelper.WriteAttribToXml(doc, node, "DefaultValue", field.DefaultValue);
                if (field.DefaultValueType != enumQDefaultValueType.enumQValueQuote)
                    XmlHelper.WriteAttribToXml(doc, node, "DefaultValueType", field.DefaultValueType.ToString());
            }
            if (!string.IsNullOrEmpty(field.Dic))
            {
                XmlHelper.WriteAttribToXml(doc, node, "Dic", field.Dic);
                XmlHelper.WriteAttribToXml(doc, node, "DicEnableEmpty", field.DicEnableEmpty.ToString());
                XmlHelper.WriteAttribToXml(doc, node, "DicFillKey", field.DicFillKey.ToString());
            }
            if (field.FieldFullTm != enumQFieldFullTm.enumQFieldFullNo)
            {
                XmlHelper.WriteAttribToXml(doc, node, "FieldFullTm", field.FieldFullTm.ToString());
            }
            if (field.IsKeyColum)
            {
                XmlHelper.WriteAttribToXml(doc, node, "IsKeyColum", field.IsKeyColum.ToString());
            }
            XmlHelper.WriteAttribToXml(doc, node, "Name", field.Name);
            XmlHelper.WriteAttribToXml(doc, node, "ValueType", field.ValueType.ToString());
            return node;
        }
        /// <summary>
        /// Only fields already in the collection are updated, and XML entries with unknown names
        /// are ignored. A field matched by several entries ends with the settings of the last one.
        /// </summary>
        public static bool WriteXmlToQRFields(XmlNode node, IQRFields fields)
        {
            if (node == null) return false;
            if (node.Name != "RFields") return false;
            if (fields == null) return false;
            for (int i = fields.GetCount(), j = 0; j < i; j++)
            {
                IQRField rf = fields.GetItem(j);
                string str = string.Empty;
                foreach (XmlNode cnode in node.ChildNodes)
                {
                    str = XmlHelper.ReadAttribFromXML(cnode, "Name");
                    if (str == rf.Name)
                    {
                        WriteXmlToQRField(cnode, rf);
                    }
                }
            }
            return true;
        }
        public static bool WriteXmlToQRField(XmlNode node, IQRField field)
        {
            // Both element names are accepted. DefaultValue and Dic are always assigned from the
            // attribute read, while the type and flag attributes change the field only when they
            // read as non-empty. IsKeyColum and ValueType, which the writer emits, are not read
            // here.
            if (node.Name != "QRField" && node.Name != "RField") return false;
            string str = XmlHelper.ReadAttribFromXML(node, "Name");
            if (str != field.Name) return false;
            field.DefaultValue = XmlHelper.ReadAttribFromXML(node, "DefaultValue");
            str = XmlHelper.ReadAttribFromXML(node, "DefaultValueType");
            if (!string.IsNullOrEmpty(str))
                field.DefaultValueType = (enumQDefaultValueType)Enum.Parse(typeof(enumQDefaultValueType), str);
            field.Dic = XmlHelper.ReadAttribFromXML(node, "Dic");
            str = XmlHelper.ReadAttribFromXML(node, "DicEnableEmpty");
            if (!string.IsNullOrEmpty(str))
                field.DicEnableEmpty = Convert.ToBoolean(str);
            str = XmlHelper.ReadAttribFromXML(node, "DicFillKey");
            if (!string.IsNullOrEmpty(str))
                field.DicFillKey = Convert.ToBoolean(str);
            str = XmlHelper.ReadAttribFromXML(node, "FieldFullTm");
            if (!string.IsNullOrEmpty(str))
                field.FieldFullTm = (enumQFieldFullTm)Enum.Parse(typeof(enumQFieldFullTm), str);
            return true;
        }

        public static string scripts2
        {
            get
            {
                // Each script property returns a text resource from the Core assembly.
                return IxmeVio.Net.Core.Properties.Resources.change2;
            }
        }
        public static string scripts3
        {
            get
            {
                return IxmeVio.Net.Core.Properties.Resources.change3;
            }
        }
        public static string scripts4
        {
            get
            {
                return IxmeVio.Net.Core.Properties.Resources.change4;
            }
        }
        public static string scripts5
        {
            get
            {
                return IxmeVio.Net.Core.Properties.Resources.change5;
            }
        }
        public static string scripts6
        {
            get
            {
                return IxmeVio.Net.Core.Properties.Resources.change6;
            }
        }
    }
}
