/*
 * Wraps a COM-created InputLib object, which holds a form's SQL, field definitions and recordset,
 * and implements locating, adding, updating and deleting records on top of it. Values live in two
 * tables. FieldInitSetVal, RecordSelect and FieldValuePutDefault set old and new values together.
 * GetInputValue copies control values into the new table, CheckInputValue validates them, and
 * RecordAppend or RecordUpdate write them to the recordset. The old values drive
 * GetSelectCondition, which builds the filter used to find the record again. Field lists and types
 * are read lazily from InputLib and cached; CloseDB clears the field object lists but not the name
 * lists or the type table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
    [ComVisible(false)]
	public class QHelper
    {
        #region IFieldDisplay
        /// <summary>
        /// 字段显示控件的接口，负责取值和保存
        /// </summary>
        [ComVisible(false)]
        public interface IFieldDisplay
        {
            void DataSave();
            /// <summary>
            /// Called on every registered display after validation in RecordAppend and
            /// RecordUpdate, before the recordset is written and also when data is kept in memory
            /// only.
            /// </summary>
            void DataWriteToMem();
            /// <summary>
            /// Read by GetInputValue to set the field's new value.
            /// </summary>
            object getValue();
        }
	    #endregion
	    #region 字段加载的编辑前和点击事件的绑定
	    public Hashtable FieldDisplays
	    {
	        get
	        {
	            return this.fieldDisplays;
	        }
	    }
	    /// <summary>
	    /// Keyed by field name. GetInputValue looks displays up by the names in EditFieldNames with
	    /// a case-sensitive match, while RecordAppend and RecordUpdate call DataWriteToMem on every
	    /// entry.
	    /// </summary>
	    protected Hashtable fieldDisplays = new Hashtable();


        /// <summary>
        /// 初始化qInput对象,这个类主要完成数据的存取，新增、修改和删除。
        /// </summary>
        protected Net.InputLib.InputLib __inputlib = QHelper.CreateInputCoreClass();

        /// <summary>
        /// 不操作数据库，只把数据采集在内存中。
        /// </summary>
        public bool OperateDateInMem
        {
            get
            {
                return __operatedateinmem;
            }
            set
            {
                __operatedateinmem = value;
            }
        }
        /// <summary>
        /// When true, RecordAppend and RecordUpdate return once the displays have written to
        /// memory, and RecordDelete returns after building its SQL but before running it.
        /// </summary>
        protected bool __operatedateinmem = false;

        #endregion
		#region 表达式拼把和检测
        /// <summary>
        /// 根据框的类型把数据转换成字符串
        /// </summary>
        /// <param name="fieldname">字段名</param>
        /// <param name="val">值</param>
        /// <returns></returns>
        public string FormatValue(string fieldname, object val)
        {
            // A null value gets a type-specific empty form: empty for strings, 0 for double, float
            // and decimal, and the current time for dates. Dates are always written as yyyy-MM-dd
            // HH:mm:ss, booleans as 1 or 0, and other values as trimmed strings. For example, an
            // int field with a null value matches none of the typed checks and returns an empty
            // string.
            System.Type fieldType = FieldsType(fieldname);

            if (fieldType == typeof(string) && val == null)
                return string.Empty;

            if (fieldType == typeof(double) && val == null)
                return "0";

            if (fieldType == typeof(float) && val == null)
                return "0";

            if (fieldType == typeof(decimal) && val == null)
                return "0";

            if (fieldType == typeof(double) && val == null)
                return "0";

            if (fieldType == typeof(DateTime) && val == null)
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            if (val is DateTime)
            {
                DateTime dt = (DateTime)val;
                return dt.ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (val is Boolean || val is bool)
            {
                bool b = Convert.ToBoolean(val);
                if (b)
                    return "1";
                else
                    return "0";
            }
            if (val == null)
                return string.Empty;
            return val.ToString().Trim();
        }


        /// <summary>
		/// 根据SQL和查找条件创建SQL，只要把条件加到WHERE后面去。
		/// </summary>
		/// <param name="oldsql">旧的SQL，如:select * from A</param>
		/// <param name="condition">查找条件如:A1 =10</param>
		/// <returns></returns>
		internal static string BuildSQL(string oldsql, string condition)
		{
            // A null or empty condition leaves the SQL unchanged. Keywords are searched in a
            // lower-cased copy but inserted into the original text, so its letter case is kept; a
            // match at position 0 counts as absent.
            if (condition == null)
                return oldsql;
            if (condition.Length == 0)
                return oldsql;
            string result = oldsql;
			result = result.ToLower();
			int i = result.IndexOf("where");
			int j = result.IndexOf("order by");
			int k = result.IndexOf("group by");
			// With a WHERE, the condition is joined by "and". Otherwise it goes before GROUP BY
			// when there is one, else before ORDER BY, else at the end. For example, "select *
			// from A order by B" with "1=2" becomes "select * from A  where 1=2 order by B".
			if(i > 0)
				result = oldsql.Insert(i+5, " "+ condition +" and ");
			else if(j > 0 && k < 0)
				result = oldsql.Insert(j, " where "+ condition +" ");
			else if ( k > 0 )
				result = oldsql.Insert(k, " where "+ condition +" ");
			else
				result = oldsql = oldsql + " where "+ condition;
			return result;
		}

		/// <summary>
        /// 释放com对象
		/// </summary>
		/// <param name="o"></param>
		public static void ReleaseObject(object o)
		{
            // Null and non-COM objects are ignored. A COM object has its runtime callable wrapper
            // count decremented once.
            if (o == null)
                return;
            if (!Marshal.IsComObject(o))
                return;
            Marshal.ReleaseComObject(o);
            o = null;
		}

        #endregion

		#region 检测KeyField

        /// <summary>
        /// 检测是否是关键字
        /// </summary>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        public bool IsKeyField(string fieldname)
        {
            // Compares exactly and case-sensitively against the cached key names.
            foreach (string T in this.KeyFieldNames)
            {
                if (T == fieldname)
                    return true;
            }
            return false;
        }
		#endregion

        #region 字段类型转换
        /// <summary>
        /// Maps a lower-cased field name to its .NET type; filled once by FieldsType.
        /// </summary>
        protected Hashtable fieldsType = new Hashtable();
        protected Hashtable fieldShowAlign = new Hashtable();

        /// <summary>
        /// 返回字段的.net类型
        /// </summary>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        public Type FieldsType(string fieldname)
        {
            // An empty name returns string without touching the cache.
            if (string.IsNullOrEmpty(fieldname))
                return typeof(string);
            fieldname = fieldname.ToLower();
            // Types are loaded from the open recordset, or from an empty query (the main SQL
            // filtered by 1=2) when no recordset is open. The cache is filled only while it is
            // empty, so a load that found no fields is retried on each call. Unknown names give
            // string.
            if (this.fieldsType.Count == 0)
            {
                IData.IQRecordset rs = this.InputLib.Recordset as IData.IQRecordset;
                if (rs == null)
                {
                    IData.IQConnection cnn = __inputlib.GetDataBase(null) as IData.IQConnection;
                    if (cnn != null)
                    {
                        string sql = BuildSQL(__inputlib.ReplaceByParam(__inputlib.SQL), "1=2");
                        rs = cnn.Execute(sql);
                    }
                }
                if (rs != null)
                {
                    IData.IQFields Fields = rs.Fields;
                    int ic = Fields.Count;
                    for (int i = 0; i < ic; i++)
                    {
                        IData.IQField f = Fields[i];
                        this.fieldsType[f.Name.ToLower()] = IData.QHelper.GetFieldType(f);
                    }
                    // A temporary recordset opened just for the schema is closed, while InputLib's
                    // own recordset is left open.
                    if (rs != this.InputLib.Recordset)
                        rs.Close();
                }
            }
            object o = this.fieldsType[fieldname];
            if (o == null)
                return typeof(string);
            return o as Type;
        }
        #endregion

        #region 数据库连接和属性
        /// <summary>
        /// 连接数据库
        /// </summary>
        /// <returns></returns>
        public bool ConnectDB()
        {
            // The cached field lists are cleared first, so they are rebuilt from the definitions
            // seen through the new connection.
            CloseDB();
            return this.InputLib.ConnectionDB();
        }
        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void CloseDB()
        {
            this.keyRealFields.Clear();
            this.editFields.Clear();
            this.labelFields.Clear();
            this.showFields.Clear();
            this.InputLib.CloseDB();
        }

        public IData.IQField FindQReportFieldByName(string fieldname)
        {
            // The InputLib object must also implement RealFields; otherwise rs is null and the
            // call throws.
            RealFields rs = this.__inputlib as RealFields;
            RealField rf = rs.FindReadField(fieldname);
            return rf.QField as IData.IQField;
        }

        /// <summary>
        /// 是否是Orable数据库
        /// </summary>
        public bool IsOrableDB
        {
            get
            {
                IData.IQConnection cnn = null;
                // A missing connection reads as not Oracle, which makes date filters use quoted
                // strings.
                cnn = this.__inputlib.GetDataBase("") as IData.IQConnection;
                if (cnn == null)
                {
                    return false;
                }
                return cnn.IsOracle;
            }
        }

        public RealField FindRealField(string fieldname)
        {
            // Same precondition as FindQReportFieldByName: InputLib must implement RealFields.
            RealFields rs = this.InputLib as RealFields;
            return rs.FindReadField(fieldname);
        }
        public EditField FindEditField(string fieldname)
        {
            Net.InputLib.EditFields rs = this.InputLib as Net.InputLib.EditFields;
            return rs.FindEditField(fieldname);
        }

        #endregion

        #region 字段名属性

        protected List<string> keyFieldNames = new List<string>(); 
        protected List<string> showFieldNames = new List<string>();
        protected List<string> editFieldNames = new List<string>();

        protected List<EditField> editFields = new List<EditField>();
        public List<EditField> EditFields
        {
            get
            {
                // Built only while the list is empty, so an InputLib with no edit fields is
                // queried again on each read; CloseDB clears the list.
                if (editFields.Count == 0)
                {
                    Net.InputLib.EditFields rs = this.InputLib as Net.InputLib.EditFields;
                    int c = rs.EditFieldCount;
                    for (int i = 0; i < c; i++)
                    {
                        EditField f = rs[i];
                        editFields.Add(f);
                    }
                }
                return editFields;
            }
        }

        protected List<LabelField> labelFields = new List<LabelField>();
        public List<LabelField> LabelFields
        {
            get
            {
                if (labelFields.Count == 0)
                {
                    Net.InputLib.LabelFields rs = this.InputLib as Net.InputLib.LabelFields;
                    int c = rs.LabelFieldCount;
                    for (int i = 0; i < c; i++)
                    {
                        LabelField f = rs[i];
                        labelFields.Add(f);
                    }
                }
                return labelFields;
            }
        }
        protected List<ShowField> showFields = new List<ShowField>(); 

        protected List<RealField> keyRealFields = new List<RealField>();

        /// <summary>
        /// 获得KeyRealFields列表。
        /// </summary>
        public List<RealField> KeyRealFields
        {
            get
            {
                // Each key name is resolved through FindReadField in KeyFieldNames order, and the
                // result is cached until CloseDB.
                if (this.keyRealFields.Count == 0)
                {
                    Net.InputLib.RealFields rs = this.InputLib as Net.InputLib.RealFields;
                    foreach (string fn in this.KeyFieldNames)
                    {
                        this.keyRealFields.Add(rs.FindReadField(fn));
                    }
                }
                return this.keyRealFields;
            }
        }

        /// <summary>
        /// 获得获得ShowFields列表。
        /// </summary>
        public List<ShowField> ShowFields
        {
            get
            {
                if (this.showFields.Count == 0)
                {
                    Net.InputLib.ShowFields rs = this.InputLib as Net.InputLib.ShowFields;
                    int c = rs.ShowFieldCount;
                    for (int i = 0; i < c; i++)
                    {
                        this.showFields.Add(rs[i]);
                    }
                }
                return this.showFields;
            }
        }

        /// <summary>
        /// 获得KeyFields列表。
        /// </summary>
        public List<string> KeyFieldNames
        {
            get
            {
                // KeyNames is a comma-separated list, and empty entries are dropped, so
                // "ID,,Code," yields ID and Code. Names are not trimmed, so a space after a comma
                // stays in the name. A null list returns the empty cache, which is tried again
                // next time.
                if (this.keyFieldNames.Count == 0)
                {
                    Net.InputLib.RealFields rs = this.InputLib as Net.InputLib.RealFields;
                    string s = rs.KeyNames;
                    if (s == null)
                        return keyFieldNames;
                    string[] st = s.Split(',');
                    int c = st.Length;
                    for (int i = 0; i < c; i++)
                    {
                        if (st[i].Length == 0)
                        {
                        }
                        else
                            this.keyFieldNames.Add(st[i]);
                    }
                }
                return this.keyFieldNames;
            }
        }

        /// <summary>
        /// 获得ShowFieldNames列表。
        /// </summary>
        public List<string> ShowFieldNames
        {
            get
            {
                if (this.showFieldNames.Count == 0)
                {
                    Net.InputLib.ShowFields rs = this.InputLib as Net.InputLib.ShowFields;
                    // Parsed the same way as KeyNames. The parsed list is not cleared by CloseDB.
                    string s = rs.ShowFieldNames;
                    string[] st = s.Split(',');
                    int c = st.Length;
                    for (int i = 0; i < c; i++)
                    {
                        if (st[i].Length == 0)
                        {
                        }
                        else
                            this.showFieldNames.Add(st[i]);
                    }
                }
                return this.showFieldNames;
            }
        }

        /// <summary>
        /// 获得EditFieldNames列表。
        /// </summary>
        public List<string> EditFieldNames
        {
            get
            {
                if (this.editFieldNames.Count == 0)
                {
                    Net.InputLib.EditFields rs = this.InputLib as Net.InputLib.EditFields;
                    // Parsed the same way as KeyNames; this list sets the order in which
                    // GetInputValue, CheckInputValue and RecordAppend visit fields.
                    string s = rs.EditFieldNames;
                    string[] st = s.Split(',');
                    int c = st.Length;
                    for (int i = 0; i < c; i++)
                    {
                        if (st[i].Length == 0)
                        {
                        }
                        else
                            this.editFieldNames.Add(st[i]);
                    }
                }
                return this.editFieldNames;
            }
        }
        
        #endregion

        #region  新老数据的管理

        /// <summary>
        /// 存放老数据的Hash表
        /// </summary>
        protected Hashtable fieldOldVals = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// 存放新数据的Hash表
        /// </summary>
        protected Hashtable fieldNewVals = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// 取对应字段的老值
        /// </summary>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        public object FieldValueGetOld(string fieldname)
        {
            if (string.IsNullOrEmpty(fieldname))
                return null;
            // Lookups ignore letter case because both tables use an ordinal case-insensitive
            // comparer; a missing field returns null.
            return fieldOldVals[fieldname];
        }
        /// <summary>
        /// 取对应字段的新值
        /// </summary>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        public object FieldValueGetNew(string fieldname)
        {
            if (string.IsNullOrEmpty(fieldname))
                return null;
            return fieldNewVals[fieldname];
        }
        /// <summary>
        /// 设置为初使状态
        /// </summary>
        internal void FieldValueSetEmpty()
        {
            fieldOldVals.Clear();
            fieldNewVals.Clear();
        }
        /// <summary>
        /// 设置初使值，把新老值都设置为同一个值
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="val"></param>
        public void FieldInitSetVal(string fieldname, object val)
        {
            // Setting both tables to the same value marks the field as unchanged, which
            // RecordUpdate uses to skip it.
            FieldValueSetNew(fieldname, val);
            FieldValueSetOld(fieldname, val);
        }
        /// <summary>
        /// 设置字段的老值
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="val"></param>
        public void FieldValueSetOld(string fieldname, object val)
        {
            fieldOldVals[fieldname] = val;
        }
        /// <summary>
        /// 设置字段的新值
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="val"></param>
        public void FieldValueSetNew(string fieldname, object val)
        {
            fieldNewVals[fieldname] = val;
        }
        #endregion

        #region 检寻并修改记录值
        /// <summary>
        /// 设置查询条件
        /// </summary>
        /// <returns></returns>
        public string GetSelectCondition()
        {

            // Builds the filter from the old values of key fields, skipping keys whose old value
            // is null or empty. Terms are joined with "and". For example, old values ID=7 (int)
            // and Name=O'Brien (string) give "ID = 7 and Name = 'O''Brien' ".
            string s = "";
            string sp = "";
            foreach (string fn in this.KeyFieldNames)
            {
                string KeyName = fn;
                object val = this.FieldValueGetOld(KeyName);
                if (val == null)
                {
                    continue;
                }
                string value = val.ToString();
                if (value == null)
                {
                    continue;
                }
                if (value.Length == 0)
                {
                    continue;
                }
                System.Type ft = this.FieldsType(KeyName);
                if (ft == typeof(string))
                {
                    s = s + sp + KeyName + " = '" + value.Replace("'", "''") + "' ";
                }
                else if (ft == typeof(System.DateTime))
                {
                    value = FormatValue(KeyName, val);
                    // Oracle gets a to_date call with a matching format; other databases compare
                    // against the formatted date as a quoted string.
                    if (this.IsOrableDB)
                    {
                        s = s + sp + KeyName + " = to_date('" + value.Replace("'", "''") + "','yyyy-mm-dd hh24:mi:ss') ";
                    }
                    else
                    {
                        s = s + sp + KeyName + " = '" + value.Replace("'", "''") + "' ";
                    }
                }
                else if (ft == typeof(bool))
                {
                    // In the key pass, only 1 or true (in any case) gives 1; every other value
                    // gives 0.
                    if (value == "1" || value.ToLower() == "true")
                        s = s + sp + KeyName + " = 1 ";
                    else
                        s = s + sp + KeyName + " = 0 ";
                }
                else
                {
                    s = s + sp + KeyName + " = " + FormatConditionValue(val, ft) + " ";
                }
                sp = "and ";
            }
            // The fallback runs only when no key term was written, and it then filters on every
            // non-array edit field that has an old value.
            if (sp.Length == 0)
            {
                foreach (string fn in this.EditFieldNames)
                {
                    string KeyName = fn;
                    System.Type ft = this.FieldsType(KeyName);
                    // Array (binary) fields cannot be compared in a filter and are skipped.
                    if (ft.IsArray)
                        continue;
                    object val = this.FieldValueGetOld(KeyName);
                    if (val == null)
                    {
                        continue;
                    }
                    string value = val.ToString();
                    if (value == null)
                    {
                        continue;
                    }
                    if (value.Length == 0)
                    {
                        continue;
                    }
                    if (ft == typeof(string))
                    {
                        s = s + sp + KeyName + " = '" + value.Replace("'", "''") + "' ";
                    }
                    else if (ft == typeof(System.DateTime))
                    {
                        value = FormatValue(KeyName, val);
                        if (this.IsOrableDB)
                        {
                            s = s + sp + KeyName + " = to_date('" + value.Replace("'", "''") + "','yyyy-mm-dd hh24:mi:ss') ";
                        }
                        else
                        {
                            s = s + sp + KeyName + " = '" + value.Replace("'", "''") + "' ";
                        }
                    }
                    else if (ft == typeof(bool))
                    {
                        // The fallback accepts 1, 0, true and false; other values add no term.
                        if (value == "1")
                            s = s + sp + KeyName + " = 1 ";
                        else if (value == "0")
                            s = s + sp + KeyName + " = 0 ";
                        else if (value.ToLower() == "true")
                            s = s + sp + KeyName + " = 1 ";
                        else if (value.ToLower() == "false")
                            s = s + sp + KeyName + " = 0 ";
                    }
                    else
                    {
                        s = s + sp + KeyName + " = " + FormatConditionValue(val, ft) + " ";
                    }
                    sp = "and ";
                }
            }
            return s;
        }
        /// <summary>
        /// Numeric types, SByte through Decimal in TypeCode order, are converted with the current
        /// culture and written with invariant formatting. Under a comma-decimal culture, "1,5" is
        /// emitted as 1.5. Everything else is quoted with apostrophes doubled, and a value that
        /// cannot be converted throws.
        /// </summary>
        private static string FormatConditionValue(object val, System.Type ft)
        {
            TypeCode tc = System.Type.GetTypeCode(ft);
            if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal)
            {
                object n = Convert.ChangeType(val, tc, CultureInfo.CurrentCulture);
                return ((IFormattable)n).ToString(null, CultureInfo.InvariantCulture);
            }
            return "'" + val.ToString().Replace("'", "''") + "'";
        }

        public bool RecordSelect(bool bWriteToMem)
        {
            string filter = GetSelectCondition();
            return RecordSelect(filter, bWriteToMem);
        }

        protected string __sql = string.Empty;

        public bool RecordSelect(string filter, bool bWriteToMem)
        {
            // The filter is added to the main SQL after parameter replacement, and the result is
            // kept in __sql. The SQL property is swapped only while the recordset opens and then
            // restored, so later calls still start from the unfiltered query.
            string s = BuildSQL(__inputlib.ReplaceByParam(this.InputLib.SQL), filter);
            this.__sql = s;
            IData.IQConnection cnn = this.InputLib.GetDataBase(null) as IData.IQConnection;
            if (cnn == null)
            {
                return false;
            }
            string o = this.InputLib.SQL;
            this.InputLib.SQL = s;
            bool r = this.InputLib.OpenRecordset();
            this.InputLib.SQL = o;
            IData.IQRecordset rs = this.InputLib.Recordset as IData.IQRecordset;
            if (rs == null)
            {
                return false;
            }
            // Without bWriteToMem the caller only needs the open recordset. With it, an empty
            // result returns false, and the first row's values become both the old and the new
            // values.
            if (!bWriteToMem)
                return true;

            if (rs.EOF)
            {
                return false;
            }
            IData.IQFields Fields = rs.Fields;
            int ic = Fields.Count;
            for (int i = 0; i < ic; i++)
            {
                IData.IQField f = Fields[i];
                string fn = f.Name;
                FieldInitSetVal(fn, rs.GetCollect(i));
            }
            return true;
        }


        /// <summary>
        /// 设置字段默认值，如果不存在默认值,还要检索数据库时默认值被用做检索条件
        /// </summary>
        public void FieldValuePutDefault()
        {
            RealFields rs = this.InputLib as RealFields;
            int rfc = rs.RealFieldCount;
            for (int i = 0; i < rfc; i++)
            {
                // Defaults are applied in two passes, kind 0 and then kind 1, so a field with both
                // ends up with the kind 1 value. Null defaults are skipped.
                object o = rs.GetDefaultValue(i, 0);
                if (o == null)
                {
                    continue;
                }

                RealField rf = rs[i];
                string n = rf.FieldName;
                FieldInitSetVal(n, o);
            }

            for (int i = 0; i < rfc; i++)
            {

                object o = rs.GetDefaultValue(i, 1);
                if (o == null)
                {
                    continue;
                }

                RealField rf = rs[i];
                string n = rf.FieldName;
                FieldInitSetVal(n, o);
            }
        }





        protected bool SetCollect(IData.IQRecordset rs, string fieldname, object o)
        {
            try
            {
                // Errors are rethrown with the field name in the message, but only the original
                // message text is kept.
                rs.SetCollect(fieldname, o);
            }
            catch (Exception E)
            {
                throw new Exception("向字段[" + fieldname + "]中写值时出错:" + E.Message);
            }
            return true;
        }

        public void RecordUpdate()
        {
            // Order of steps: locate the record by its old values, gather the control values,
            // validate, let the displays write to memory, then compare old and new values for each
            // editable field and write only the changed ones.
            if (!RecordSelect(false))
            {
                throw new Exception("不能正确定位记录！");
            }
            if (this.GetInputValue())
            {
                {
                    string s = this.CheckInputValue();
                    if (s != null && s.Length > 0)
                    {
                        throw new Exception(s);
                    }
                }
                foreach (IFieldDisplay d in this.FieldDisplays.Values)
                {
                    d.DataWriteToMem();
                }
                if (__operatedateinmem)
                    return;
                IData.IQRecordset rs = this.InputLib.Recordset as IData.IQRecordset;
                if (rs == null)
                    return;
                bool bNeedSave = false;
                foreach (EditField f in this.EditFields)
                {
                    if (f.IsReadOnly)
                    {
                        continue;
                    }
                    string n = f.FieldName;
                    System.Type ft = this.FieldsType(n);
                    object o1 = this.FieldValueGetNew(n);
                    object o = this.FieldValueGetOld(n);
                    string s2 = o1 == null ? string.Empty : o1.ToString();
                    string s1 = o == null ? string.Empty : o.ToString();
                    // Values are compared as strings, with null read as empty, so a change from
                    // null to an empty value is not saved.
                    if (s1 == s2)
                    {
                        continue;
                    }
                    bNeedSave = true;
                    if (ft.IsArray)
                    {
                        System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                        xd.LoadXml("<?xml version='1.0' ?>" + s2);
                        string sName = xd.DocumentElement.GetAttribute("href");
                        string sValue = xd.DocumentElement.InnerText;
                    }
                    else if (ft == typeof(System.DateTime))
                    {

                        // An empty date writes null; otherwise the text is passed to the recordset
                        // as it is.
                        if (s2.Length > 0)
                        {
                            SetCollect(rs, n, s2);
                        }
                        else
                        {
                            SetCollect(rs, n, null);
                        }
                    }
                    else if (ft == typeof(bool))
                    {
                        // Boolean text 1 or true maps to true, 0 or false maps to false, and
                        // anything else writes null.
                        s2 = s2.ToLower();
                        if (s2 == "1")
                            this.SetCollect(rs, n, true);
                        else if (s2 == "0")
                            this.SetCollect(rs, n, false);
                        else if (s2 == "true")
                            this.SetCollect(rs, n, true);
                        else if (s2 == "false")
                            this.SetCollect(rs, n, false);
                        else
                            this.SetCollect(rs, n, null);
                    }
                    else
                    {
                        if (s2 == null || s2.Length == 0)
                            SetCollect(rs, n, null);
                        else
                            SetCollect(rs, n, s2);
                    }
                }
                // DoEvent 4 and 5 bracket the write. When nothing changed, the recordset stays
                // open and no event fires.
                if (bNeedSave)
                {
                    this.InputLib.DoEvent(4);
                    rs.Update();
                    rs.Close();
                    // Clearing the recordset after closing it makes the next operation open a
                    // fresh one.
                    this.InputLib.Recordset = null;
                    this.InputLib.DoEvent(5);
                }
            }
            else
                throw new Exception("***请填写必填项！");
        }

        public void RecordCancelUpdate()
        {
            IData.IQRecordset rs = this.InputLib.Recordset as IData.IQRecordset;
            if (rs == null)
                return;
            rs.CancelUpdate();
        }

        public void RecordAppend()
        {
            if (GetInputValue())
            {
                // The 1=2 filter opens an empty recordset just to get a row to add to; validation
                // runs after that, so a failed check still leaves it open.
                if (!this.RecordSelect("1=2", false))
                {
                    throw new Exception("打开数据集出错！");
                }
                {
                    string s = this.CheckInputValue();
                    if (s != null && s.Length > 0)
                    {
                        throw new Exception(s);
                    }
                }
                foreach (IFieldDisplay d in this.FieldDisplays.Values)
                {
                    d.DataWriteToMem();
                }
                if (__operatedateinmem)
                    return;
                IData.IQRecordset rs = this.InputLib.Recordset as IData.IQRecordset;
                if (rs == null)
                    return;
                // Values are written in three layers: kind 0 defaults, then non-empty edit values,
                // then kind 1 defaults. A later write to the same field overrides an earlier one,
                // so kind 1 defaults win over typed input, and typed input wins over kind 0
                // defaults.
                rs.AddNew();
                {
                    RealFields bs = this.InputLib as RealFields;
                    int rfc = bs.RealFieldCount;
                    for (int i = 0; i < rfc; i++)
                    {
                        object o = bs.GetDefaultValue(i, 0);
                        if (o == null)
                        {
                            continue;
                        }
                        string s = o.ToString();
                        if (s.Length == 0)
                        {
                            continue;
                        }
                        RealField rf = bs[i];
                        SetCollect(rs, rf.FieldName, o);
                    }
                }
                foreach (string fn in this.EditFieldNames)
                {
                    System.Type ft = this.FieldsType(fn);
                    object o2 = this.FieldValueGetNew(fn);
                    string s = o2 == null ? string.Empty : o2.ToString();
                    if (s == null || s.Length == 0)
                    {
                        continue;
                    }
                    if (ft.IsArray)
                    {
                        System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                        xd.LoadXml("<?xml version='1.0' ?>" + s);
                        string sName = xd.DocumentElement.GetAttribute("href");
                        string sValue = xd.DocumentElement.InnerText;
                    }
                    else
                    {
                        SetCollect(rs, fn, s);
                    }
                }
                {
                    RealFields bs = this.InputLib as RealFields;
                    int rfc = bs.RealFieldCount;
                    for (int i = 0; i < rfc; i++)
                    {
                        object o = bs.GetDefaultValue(i, 1);
                        if (o == null)
                        {
                            continue;
                        }
                        string s = o.ToString();
                        if (s.Length == 0)
                        {
                            continue;
                        }
                        RealField rf = bs[i];
                        // A failure while writing a kind 1 default cancels the pending new row
                        // before the error is rethrown with the same message.
                        try
                        {
                            SetCollect(rs, rf.FieldName, o);
                        }
                        catch (Exception ab)
                        {
                            RecordCancelUpdate();
                            throw new Exception(ab.Message);
                        }
                    }
                }
                // DoEvent 0 and 1 bracket the insert. If Update or Close fails, the new row is
                // cancelled and the message is rethrown; event 1 then does not fire.
                this.InputLib.DoEvent(0);
                try
                {
                    rs.Update();
                    rs.Close();
                    this.InputLib.Recordset = null;
                }
                catch (Exception E)
                {
                    RecordCancelUpdate();
                    throw new Exception(E.Message);
                }
                this.InputLib.DoEvent(1);
            }
            else
                throw new Exception("***请填写必填项！");
        }




        /// <summary>
        /// Character code 5 serves as the split marker for GetTableName.
        /// </summary>
        static string __split = Convert.ToChar(5).ToString();
        /// <summary>
        /// 返回主表名
        /// </summary>
        /// <returns></returns>
        public string GetTableName()
        {
            // The table name is the first word after the first whole-word FROM in the lower-cased
            // SQL, so "select a from Orders o where x=1" gives "orders". SQL without FROM gives an
            // empty string.
            string s = __inputlib.ReplaceByParam(this.InputLib.SQL);
            s = s.ToLower();
            s = System.Text.RegularExpressions.Regex.Replace(s, @"\bfrom\b", __split);
            string[] ss = s.Split(__split.ToCharArray());
            if (ss.Length < 2)
                return string.Empty;
            s = ss[1].Trim();
            s = System.Text.RegularExpressions.Regex.Replace(s, @"\s", __split);
            ss = s.Split(__split.ToCharArray());
            if (ss.Length < 1)
                return string.Empty;
            return ss[0];
        }


        public void RecordDelete()
        {
            // The record must be locatable first. The delete itself is a separate statement that
            // uses the main table name and the same filter built from the old values.
            if (!this.RecordSelect(false))
            {
                throw new Exception("不能正确定位记录！");
            }
            IData.IQRecordset rs = this.InputLib.Recordset as IData.IQRecordset;
            if (rs == null)
            {
                return;
            }
            try
            {
                string SQLDEL = string.Format("delete from {0} where {1}", this.GetTableName(), this.GetSelectCondition());
                if (__operatedateinmem)
                    return;
                this.InputLib.GetDataBase(string.Empty);
                IData.IQConnection cnn = __inputlib.GetDataBase(null) as IData.IQConnection;
                if (cnn == null)
                    return;
                // DoEvent 2 and 3 bracket the delete, and any failure is rethrown with a prefixed
                // message.
                this.InputLib.DoEvent(2);
                cnn.ExecuteNonQuery(SQLDEL);
                this.InputLib.DoEvent(3);
            }
            catch (Exception E)
            {
                throw new Exception("删除记录时出错！" + E.Message);
            }
        }
        #endregion

        #region 输入值的采集和检测
        /// <summary>
        /// 检测输入值，返回错误信息
        /// </summary>
        /// <returns></returns>
        public string CheckInputValue()
        {
            // Messages for all failing fields are concatenated, and an empty result means the
            // input passed. Fields with no report field, and read-only edit fields, are skipped.
            string s = "";
            foreach (string fn in this.EditFieldNames)
            {
                EditField ef = FindEditField(fn);
                IData.IQField qf = FindQReportFieldByName(fn);
                if (qf == null)
                {
                    continue;
                }
                if (ef != null && ef.IsReadOnly)
                {
                    continue;
                }
                System.Type ft = this.FieldsType(fn);
                object o = this.FieldValueGetNew(fn);
                string value = o == null ? string.Empty : o.ToString();
                if (value != null && value.Length > 0)
                {
                    if (ft == typeof(string))
                    {
                        // A length of 0 means no limit, and the value is trimmed before it is
                        // measured.
                        if (qf.Length > 0 && value.Trim().Length > qf.Length)
                            s = s + fn + "---文本超长，长度不应超过" + qf.Length + "！";
                    }
                    else if (ft == typeof(System.DateTime))
                    {
                        try
                        {
                            // Parsed with DateTime.Parse under the current culture; only a
                            // FormatException adds a message.
                            System.DateTime.Parse(value);
                        }
                        catch (FormatException)
                        {
                            s = s + fn + "---日期格式错误，应为yyyy-MM-dd！";
                        }
                    }
                    else if (ft == typeof(bool))
                    {
                        // 布尔值不做检测
                    }
                    else if (!ft.IsArray && ft != typeof(System.DateTime))
                    {
                        try
                        {
                            // Uses Convert.ChangeType with the current culture. A value that fails
                            // to parse or overflows adds a message; for example, 300 in a field
                            // typed byte overflows.
                            Convert.ChangeType(value, ft);
                        }
                        catch (Exception e) when (e is FormatException || e is OverflowException)
                        {
                            s = s + fn + "---数值格式错误！";
                        }
                    }
                    else
                    {
                        // Array fields are checked by their trimmed text length only.
                        if (value.Trim().Length > qf.Length)
                            s = s + fn + "---文本超长，长度不应超过" + qf.Length + "！";
                    }
                }
                else
                {
                    // An empty value is an error only for a key field whose real field has
                    // DefaultValueLoadTm equal to 1 and no default value.
                    RealField rf = FindRealField(fn);
                    if (rf.DefaultValueLoadTm == 1)
                    {
                        object dv = rf.DefaultValue;
                        if (dv == null || dv.ToString().Length == 0)
                        {
                            if (IsKeyField(fn))
                                s = s + fn + "---关键字没填入有效值！";
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// 从显示控件中取得输入值
        /// </summary>
        /// <returns></returns>
        public bool GetInputValue()
        {
            // Only edit fields with a registered display are read, and the method returns true in
            // every case.
            bool r = true;
            foreach (string fn in this.EditFieldNames)
            {
                IFieldDisplay d = this.FieldDisplays[fn] as IFieldDisplay;
                if (d == null)
                    continue;
                FieldValueSetNew(fn, d.getValue());
            }
            return r;
        }
        #endregion

        #region 构造和初始化
        public Net.InputLib.InputLib InputLib
        {
            get
            {
                return __inputlib;
            }
            set
            {
                __inputlib = value;
            }
        }

        public QHelper()
        {
        }

        public QHelper(string sXML, IData.IQConnection conn)
        {
            // Loading happens right away, so a bad definition leaves the helper with whatever
            // InputLib accepted.
            ReadFromXML(sXML, conn);
        }

        /// <summary>
        /// 从XML中读取定义并连接数据库
        /// </summary>
        /// <param name="sXML"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public bool ReadFromXML(string sXML, IData.IQConnection conn)
        {
            // Empty XML fails before anything is loaded. Without a connection, the helper connects
            // using the definitions just read; otherwise the given connection is attached under
            // the empty name.
            if (sXML == null)
                return false;
            if (sXML.Length == 0)
                return false;
            if (!__inputlib.ReadFromXML(sXML))
                return false;
            if (conn == null)
            {
                ConnectDB();
                conn = this.InputLib.GetDataBase(string.Empty) as IData.IQConnection;
            }
            else
            {
                this.InputLib.SetDataBase(string.Empty, conn);
            }
            return true;
        }

        /// <summary>
        /// 创建QReport.Input对象
        /// </summary>
        /// <returns></returns>
        public static Net.InputLib.InputLib CreateInputCoreClass()
        {
            // Called from the __inputlib field initializer, so every instance creates one COM
            // object, even through the parameterless constructor. Any creation error is swallowed
            // and reported with the registration message, as is an object that does not implement
            // InputLib.
            object o = null;
            try { o = Microsoft.VisualBasic.Interaction.CreateObject("QReport.Input"); } catch (Exception) { }
            Net.InputLib.InputLib lib = o as Net.InputLib.InputLib;
            if (lib == null)
            {
                throw new Exception("创建QReport.Input对象失败，可能是QInputCore.dll没注册引起的。");
            }
            return lib;
        }
        #endregion
    }
}
