// Stand-in for the data-entry engine's fields, labels, list columns, dictionaries and recordset
// (part of the QReport.Input stand-in, see Input.cs): one <Field>, <Label> or <Show> element of
// the template each.
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using IxmeVio.Net.IData;
using IxmeVio.Net.InputLib;

namespace QReportInput
{
    /// <summary>
    /// One element of the template, placed on the layout's cells (Left, Top: the first column
    /// and row; Width, Height: how many it spans).
    /// </summary>
    public class Element
    {
        protected Input __owner;
        protected XmlElement __e;

        internal Element(Input owner, XmlElement e)
        {
            __owner = owner;
            __e = e;
        }

        public int Width { get { return Input.Number(__e, "Width", 1); } }
        public int Height { get { return Input.Number(__e, "Height", 1); } }
        public int WidthInPix { get { return __owner.Pix(false, Left, Width, true); } }
        public int HeightInPix { get { return __owner.Pix(true, Top, Height, true); } }
        public int Left { get { return Input.Number(__e, "Left", 0); } }
        public int Top { get { return Input.Number(__e, "Top", 0); } }
        public int LeftInPix { get { return __owner.Pix(false, Left, Width, false); } }
        public int TopInPix { get { return __owner.Pix(true, Top, Height, false); } }
        public string Param { get { return __e.GetAttribute("Param"); } }
    }

    /// <summary>
    /// A field of the record; with a ShowType it is also an edit field on the layout.
    /// </summary>
    public class Field : Element, RealField, EditField
    {
        internal Dictionary __dic = null;

        internal Field(Input owner, XmlElement e) : base(owner, e)
        {
        }

        public string FieldName { get { return __e.GetAttribute("Name"); } }
        public string ShowType { get { return __e.GetAttribute("ShowType"); } }
        public bool IsReadOnly { get { return Input.Flag(__e, "ReadOnly", false); } }
        public bool IsField { get { return true; } }

        /// <summary>
        /// The &lt;Item Key Value&gt; children, or the first two columns of DicSQL's rows; null
        /// when the field has neither.
        /// </summary>
        public Dic Dic
        {
            get
            {
                if (__dic != null) return __dic;
                string sql = __e.GetAttribute("DicSQL");
                XmlNodeList items = __e.SelectNodes("Item");
                if (sql.Length == 0 && items.Count == 0) return null;
                __dic = new Dictionary();
                foreach (XmlElement i in items)
                    __dic.__items.Add(new DictionaryItem(i.GetAttribute("Key"), i.GetAttribute("Value")));
                IQRecordset rs = sql.Length == 0 || __owner.Connection == null ? null : __owner.Connection.Execute(__owner.ReplaceByParam(sql));
                for (; rs != null && !rs.EOF; rs.MoveNext())
                    __dic.__items.Add(new DictionaryItem(Convert.ToString(rs.GetCollect(0)), Convert.ToString(rs.GetCollect(rs.Fields.Count > 1 ? 1 : 0))));
                return __dic;
            }
        }

        /// <summary>
        /// The field of the open recordset; null when none is open.
        /// </summary>
        public object QField
        {
            get
            {
                IQRecordset rs = __owner.CurrentRecordset;
                return rs == null ? null : rs.Fields[FieldName];
            }
        }

        public bool DicIsEnableEmpty { get { return Input.Flag(__e, "EnableEmpty", false); } }
        public bool DicIsFillKey { get { return Input.Flag(__e, "FillKey", true); } }

        /// <summary>
        /// Default, with the parameters put in, or the value of DefaultSQL; null when neither.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if (__e.HasAttribute("Default")) return __owner.ReplaceByParam(__e.GetAttribute("Default"));
                if (!__e.HasAttribute("DefaultSQL") || __owner.Connection == null) return null;
                return __owner.Connection.ExecuteToOneValue(__owner.ReplaceByParam(__e.GetAttribute("DefaultSQL")));
            }
        }

        public bool IsKeyColum { get { return Input.Flag(__e, "Key", false); } }
        public int DefaultValueType { get { return __e.HasAttribute("DefaultSQL") ? 1 : 0; } }
        public int DefaultValueLoadTm { get { return Input.Number(__e, "DefaultTm", 1); } }
    }

    /// <summary>
    /// A label, an OK (Button 1) or Cancel (2) button, or a tab of child lists (3) on the layout.
    /// </summary>
    public class Label : Element, LabelField
    {
        internal Label(Input owner, XmlElement e) : base(owner, e)
        {
        }

        public string Text { get { return __e.HasAttribute("Text") ? __e.GetAttribute("Text") : __e.InnerText.Trim(); } }
        public int Align { get { return Input.Number(__e, "Align", 0); } }
        public int ButtonTye { get { return Input.Number(__e, "Button", 0); } }
    }

    /// <summary>
    /// A list column: a field of the record (Field) or the value of a query (SQL).
    /// </summary>
    public class Show : Element, ShowField
    {
        internal Show(Input owner, XmlElement e) : base(owner, e)
        {
        }

        public string CaptionText { get { return __e.GetAttribute("Caption"); } }
        public string Context { get { return ContextType == 0 ? __e.GetAttribute("Field") : __e.GetAttribute("SQL"); } }
        public int Align { get { return Input.Number(__e, "Align", 0); } }
        public string Format { get { return __e.GetAttribute("Format"); } }
        public int ContextType { get { return __e.HasAttribute("SQL") ? 1 : 0; } }
        public RealField RealField { get { return ContextType == 0 ? __owner.FindReadField(Context) : null; } }
    }

    public class Dictionary : Dic
    {
        internal List<DictionaryItem> __items = new List<DictionaryItem>();

        public int Count { get { return __items.Count; } }
        public DicItem this[int nItemNo] { get { return __items[nItemNo]; } }

        public string GetValue(string sKey)
        {
            DictionaryItem i = __items.Find(d => d.Key == sKey);
            return i == null ? null : i.Value;
        }

        public string GetKey(string sValue)
        {
            DictionaryItem i = __items.Find(d => d.Value == sValue);
            return i == null ? null : i.Key;
        }
    }

    public class DictionaryItem : DicItem
    {
        private string __key;
        private string __value;

        internal DictionaryItem(string key, string value)
        {
            __key = key;
            __value = value;
        }

        public string Key { get { return __key; } }
        public string Value { get { return __value; } }
    }

    /// <summary>
    /// The connection's recordset as the engine hands it out: every call goes to it, and the
    /// values written since the last AddNew, with the record's others once closed, are kept for
    /// the event SQL.
    /// </summary>
    public class Recordset : IQRecordset
    {
        private IQRecordset __rs;
        private Dictionary<string, object> __written = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal Recordset(IQRecordset rs)
        {
            __rs = rs;
        }

        /// <summary>
        /// A value written to the field, else the field's value in the current record; null when
        /// there is neither.
        /// </summary>
        internal object Value(string name)
        {
            object o;
            if (__written.TryGetValue(name, out o)) return o;
            try
            {
                return __rs.EOF || __rs.BOF ? null : __rs.GetCollect(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool BOF { get { return __rs.BOF; } }
        public bool EOF { get { return __rs.EOF; } }
        public IQFields Fields { get { return __rs.Fields; } }
        public int RecordCount { get { return __rs.RecordCount; } }
        public object GetCollect(object vIndex) { return __rs.GetCollect(vIndex); }

        public void SetCollect(object vIndex, object newVal)
        {
            __rs.SetCollect(vIndex, newVal);
            if (vIndex is string) __written[(string)vIndex] = newVal;
        }

        public void MoveNext() { __rs.MoveNext(); }
        public void MovePrevious() { __rs.MovePrevious(); }
        public void MoveFirst() { __rs.MoveFirst(); }
        public void MoveLast() { __rs.MoveLast(); }
        public long AbsolutePosition { get { return __rs.AbsolutePosition; } set { __rs.AbsolutePosition = value; } }
        public void Update() { __rs.Update(); }
        public void Delete() { __rs.Delete(); }

        public void AddNew()
        {
            __written.Clear();
            __rs.AddNew();
        }

        public void Close()
        {
            for (int i = 0; i < __rs.Fields.Count; i++)
                if (!__written.ContainsKey(__rs.Fields[i].Name)) __written[__rs.Fields[i].Name] = Value(__rs.Fields[i].Name);
            __rs.Close();
        }
        public void CheckKeyColums() { __rs.CheckKeyColums(); }
        public void CancelUpdate() { __rs.CancelUpdate(); }
        public DataTable ToDataTable() { return __rs.ToDataTable(); }
    }
}
