// Stand-in for the data-entry engine, a native COM server (ProgID "QReport.Input") that these
// machines cannot have. It reads the plain XML input template written down in README.md: the
// connection (a driver ProgID and its ConnStr), the SQL, the fields with their edit, key, default
// and dictionary settings, the labels and buttons on the layout lines, the list columns, the
// captions, the button switches and the event SQL. Members that nothing calls throw.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using IxmeVio.Net.Dataset;
using IxmeVio.Net.IData;
using IxmeVio.Net.InputLib;

namespace QReportInput
{
    [ComVisible(true)]
    [ProgId("QReport.Input")]
    public class Input : InputLib, RealFields, EditFields, LabelFields, ShowFields
    {
        private string __folder = string.Empty;
        private string __sql = string.Empty;
        private string __driver = string.Empty;
        private string __connstr = string.Empty;
        private IQConnection __conn = null;
        /// <summary>
        /// True when ConnectionDB made the connection, which CloseDB then closes.
        /// </summary>
        private bool __ownconn = false;
        private Recordset __rs = null;
        /// <summary>
        /// The last recordset handed out: DoEvent reads the record's values from it.
        /// </summary>
        private Recordset __lastrs = null;
        private Dictionary<string, string> __params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private List<int> __rows = new List<int>();
        private List<int> __cols = new List<int>();
        private string[] __captions = new string[3];
        private bool[] __buttons = new bool[4];
        internal List<Field> __fields = new List<Field>();
        private List<Field> __editfields = new List<Field>();
        private List<Label> __labels = new List<Label>();
        private List<Show> __shows = new List<Show>();
        private List<KeyValuePair<int, string>> __events = new List<KeyValuePair<int, string>>();

        #region InputLib
        public string SQL { get { return __sql; } set { __sql = value; } }

        /// <summary>
        /// vXML is the template's text when it starts with '&lt;', else its file.
        /// </summary>
        public bool ReadFromXML(object vXML)
        {
            string s = Convert.ToString(vXML).Trim();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                if (s.StartsWith("<"))
                {
                    doc.LoadXml(s);
                    __folder = Environment.CurrentDirectory;
                }
                else
                {
                    doc.Load(s);
                    __folder = Path.GetDirectoryName(Path.GetFullPath(s));
                }
            }
            catch (Exception)
            {
                return false;
            }
            XmlElement root = doc.DocumentElement;
            __rows = Lines(root.GetAttribute("Rows"));
            __cols = Lines(root.GetAttribute("Cols"));
            XmlElement e = root["Connection"];
            __driver = e == null ? string.Empty : e.GetAttribute("Driver");
            __connstr = e == null ? string.Empty : e.InnerText.Trim();
            e = root["SQL"];
            __sql = e == null ? string.Empty : e.InnerText.Trim();
            e = root["Captions"];
            string[] names = { "Append", "Edit", "List" };
            for (int i = 0; i < 3; i++)
                __captions[i] = e == null ? string.Empty : e.GetAttribute(names[i]);
            e = root["Buttons"];
            names = new string[] { "Add", "Delete", "Modify", "View" };
            for (int i = 0; i < 4; i++)
                __buttons[i] = e == null || Flag(e, names[i], true);
            __fields.Clear();
            __editfields.Clear();
            foreach (XmlElement f in root.SelectNodes("Field"))
            {
                Field field = new Field(this, f);
                __fields.Add(field);
                if (field.ShowType.Length > 0) __editfields.Add(field);
            }
            __labels.Clear();
            foreach (XmlElement l in root.SelectNodes("Label"))
                __labels.Add(new Label(this, l));
            __shows.Clear();
            foreach (XmlElement l in root.SelectNodes("Show"))
                __shows.Add(new Show(this, l));
            __events.Clear();
            foreach (XmlElement l in root.SelectNodes("Event"))
                __events.Add(new KeyValuePair<int, string>(Number(l, "Tm", 0), l.InnerText.Trim()));
            return true;
        }

        public object GetDataBase(string sName)
        {
            return __conn;
        }

        /// <summary>
        /// Makes the given connection the engine's; the caller keeps it (CloseDB leaves it open).
        /// </summary>
        public void SetDataBase(string sName, object newVal)
        {
            if (newVal == __conn) return;
            CloseDB();
            __conn = newVal as IQConnection;
        }

        public bool OpenRecordset()
        {
            // With no connection held (CloseDB ran), it connects again by the template's driver.
            if (__conn == null) ConnectionDB();
            Recordset = __conn == null ? null : __conn.Execute(ReplaceByParam(__sql));
            return __rs != null;
        }

        /// <summary>
        /// The connection's recordset, wrapped so that the values written to it stay readable
        /// for DoEvent.
        /// </summary>
        public object Recordset
        {
            get { return __rs; }
            set
            {
                __rs = value as Recordset;
                if (__rs == null && value is IQRecordset) __rs = new Recordset((IQRecordset)value);
                if (__rs != null) __lastrs = __rs;
            }
        }

        public void InitAllDic()
        {
            foreach (Field f in __fields) f.__dic = null;
        }

        /// <summary>
        /// Creates the template's driver by its ProgID, gives it the ConnStr (a file named
        /// relative to the template's folder) and opens it.
        /// </summary>
        public bool ConnectionDB()
        {
            CloseDB();
            if (__driver.Length == 0) return false;
            IQConnection conn = Microsoft.VisualBasic.Interaction.CreateObject(__driver, string.Empty) as IQConnection;
            if (conn == null) return false;
            string s = __connstr;
            try
            {
                if (s.Length > 0 && File.Exists(Path.Combine(__folder, s))) s = Path.Combine(__folder, s);
            }
            catch (ArgumentException)
            {
            }
            conn.ConnStr = s;
            conn.Open();
            __conn = conn;
            __ownconn = true;
            return true;
        }

        public string GetConnStr(string sName)
        {
            return __connstr;
        }

        public void SetConnStr(string sName, string newVal)
        {
            __connstr = newVal;
        }

        public bool EnableAddBtn { get { return __buttons[0]; } }
        public bool EnableDelBtn { get { return __buttons[1]; } }
        public bool EnableModifyBtn { get { return __buttons[2]; } }
        public bool EnableViewBtn { get { return __buttons[3]; } }

        public void CloseDB()
        {
            __rs = null;
            if (__conn != null && __ownconn) __conn.Close();
            __conn = null;
            __ownconn = false;
        }

        public void SetParam(string sName, string sValue)
        {
            __params[sName] = sValue;
        }

        /// <summary>
        /// Runs the template's event SQL for this time (0/1 before/after append, 2/3 delete,
        /// 4/5 update). Its @name parameters take the engine's parameters, else the record's
        /// values. On a database connection (driver DataDB) they go in as command parameters;
        /// other drivers get the SQL as it stands.
        /// </summary>
        public void DoEvent(int nTm)
        {
            foreach (KeyValuePair<int, string> ev in __events)
            {
                if (ev.Key != nTm || __conn == null) continue;
                IxmeVioDB db = __conn as IxmeVioDB;
                if (db == null || db.Operate == null)
                {
                    __conn.ExecuteNonQuery(ev.Value);
                    continue;
                }
                IDataOperate op = db.Operate;
                using (DbConnection c = op is DataOperateSql ? new SqlConnection(op.ConnString)
                    : op is DataOperateOracle ? (DbConnection)new OracleConnection(op.ConnString) : new OleDbConnection(op.ConnString))
                {
                    c.Open();
                    DbCommand cmd = c.CreateCommand();
                    cmd.CommandText = op is DataOperateOracle ? ev.Value.Replace('@', ':') : ev.Value;
                    foreach (Match m in Regex.Matches(ev.Value, @"@(\w+)"))
                    {
                        if (cmd.Parameters.Contains(m.Value)) continue;
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = op is DataOperateOracle ? m.Groups[1].Value : m.Value;
                        p.Value = EventValue(m.Groups[1].Value) ?? DBNull.Value;
                        cmd.Parameters.Add(p);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private object EventValue(string name)
        {
            string s;
            if (__params.TryGetValue(name, out s)) return s;
            return __lastrs == null ? null : __lastrs.Value(name);
        }

        public int Width { get { return __cols.Count == 0 ? 0 : __cols[__cols.Count - 1]; } }
        public int Height { get { return __rows.Count == 0 ? 0 : __rows[__rows.Count - 1]; } }
        public string Caption4Append { get { return __captions[0]; } }
        public string Caption4Edit { get { return __captions[1]; } }
        public string Caption4List { get { return __captions[2]; } }

        public int GetVLine(int LineNo)
        {
            return LineNo >= 0 && LineNo < __rows.Count ? __rows[LineNo] : -1;
        }

        public int GetHLine(int LineNo)
        {
            return LineNo >= 0 && LineNo < __cols.Count ? __cols[LineNo] : -1;
        }

        /// <summary>
        /// Puts each parameter's value in place of its "{name}".
        /// </summary>
        public string ReplaceByParam(string Value)
        {
            if (Value == null) return null;
            foreach (KeyValuePair<string, string> p in __params)
                Value = Value.Replace("{" + p.Key + "}", p.Value);
            return Value;
        }
        #endregion

        #region RealFields
        public int RealFieldCount { get { return __fields.Count; } }
        RealField RealFields.this[int nItemNo] { get { return __fields[nItemNo]; } }

        public RealField FindReadField(string sFieldName)
        {
            return __fields.Find(f => string.Equals(f.FieldName, sFieldName, StringComparison.OrdinalIgnoreCase));
        }

        public string KeyNames { get { return Names(__fields.FindAll(f => f.IsKeyColum)); } }
        public string RealFieldNames { get { return Names(__fields); } }

        public object GetDefaultValue(int nItemNo, int nTm)
        {
            Field f = __fields[nItemNo];
            return f.DefaultValueLoadTm == nTm ? f.DefaultValue : null;
        }
        #endregion

        #region EditFields
        public int EditFieldCount { get { return __editfields.Count; } }
        EditField EditFields.this[int nItemNo] { get { return __editfields[nItemNo]; } }

        /// <summary>
        /// The layout as table rows for the web form: per row its labels' text and a
        /// "[--FIELD--]name[--FIELD--]" slot for each edit field, in column order.
        /// </summary>
        public string CreateEditHtmlTemplate()
        {
            StringBuilder sb = new StringBuilder();
            for (int row = 0; row < __rows.Count; row++)
            {
                SortedList<int, string> cells = new SortedList<int, string>();
                foreach (Label l in __labels)
                    if (l.Top == row && l.ButtonTye == 0)
                        cells[l.Left] = Cell(l.Width, l.Height, System.Net.WebUtility.HtmlEncode(l.Text));
                foreach (Field f in __editfields)
                    if (f.Top == row)
                        cells[f.Left] = Cell(f.Width, f.Height, "[--FIELD--]" + f.FieldName + "[--FIELD--]");
                if (cells.Count == 0) continue;
                sb.Append("<TR>").Append(string.Concat(cells.Values)).Append("</TR>\r\n");
            }
            return sb.ToString();
        }

        public EditField FindEditField(string sName)
        {
            return __editfields.Find(f => string.Equals(f.FieldName, sName, StringComparison.OrdinalIgnoreCase));
        }

        public string EditFieldNames { get { return Names(__editfields); } }
        #endregion

        #region LabelFields
        public int LabelFieldCount { get { return __labels.Count; } }
        LabelField LabelFields.this[int nItemNo] { get { return __labels[nItemNo]; } }
        #endregion

        #region ShowFields
        public int ShowFieldCount { get { return __shows.Count; } }
        ShowField ShowFields.this[int nItemNo] { get { return __shows[nItemNo]; } }

        public string ShowFieldNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (Show s in __shows)
                    if (s.ContextType == 0) names.Add(s.Context);
                return string.Join(",", names.ToArray());
            }
        }
        #endregion

        #region helpers
        internal IQConnection Connection { get { return __conn; } }
        internal IQRecordset CurrentRecordset { get { return __rs; } }

        /// <summary>
        /// Left/top edge and size in pixels of the cells from cell "first" over "span" cells.
        /// </summary>
        internal int Pix(bool row, int first, int span, bool size)
        {
            List<int> lines = row ? __rows : __cols;
            int last = Math.Min(first + Math.Max(span, 1), lines.Count) - 1;
            int start = first <= 0 || lines.Count == 0 ? 0 : lines[Math.Min(first, lines.Count) - 1];
            if (!size) return start;
            return last < 0 ? 0 : lines[last] - start;
        }

        internal static bool Flag(XmlElement e, string name, bool def)
        {
            string s = e.GetAttribute(name).ToLower();
            return s.Length == 0 ? def : s == "1" || s == "true";
        }

        internal static int Number(XmlElement e, string name, int def)
        {
            string s = e.GetAttribute(name);
            return s.Length == 0 ? def : int.Parse(s);
        }

        private static List<int> Lines(string s)
        {
            List<int> lines = new List<int>();
            foreach (string n in s.Split(','))
                if (n.Trim().Length > 0) lines.Add(int.Parse(n));
            return lines;
        }

        private static string Names(List<Field> fields)
        {
            return string.Join(",", fields.ConvertAll(f => f.FieldName).ToArray());
        }

        private static string Cell(int width, int height, string text)
        {
            return string.Format("<TD COLSPAN=\"{0}\" ROWSPAN=\"{1}\">{2}</TD>", Math.Max(width, 1), Math.Max(height, 1), text);
        }
        #endregion
    }
}
