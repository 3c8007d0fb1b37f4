/*
 * Presents an ADO.NET DataTable as a cursor-style recordset: a row index moves over the table, and
 * cells are read or written by column position or by case-insensitive name. The constructors
 * derive a table name from the SQL text, give that name to the DataTable and build the column
 * maps. When a DataSet also carries a "SchemaTable", key flags and base table and column names
 * come from it. AddNew stages one blank row in a separate cloned table that SetCollect then fills.
 * Update hands either that table or the main one, with the SQL, to the IxmeVioDB object.
 * WriteToMemoryStream exports the field list and the rows as XML.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using IxmeVio.Net.IData;

namespace IxmeVio.Net.Dataset
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QTable : IQRecordset
    {
        /// <summary>
        /// The rows the cursor moves over; set to null by Close.
        /// </summary>
        protected DataTable __datatable = null;
        /// <summary>
        /// Holds the single row staged by AddNew. While it is set, SetCollect writes there instead
        /// of the current row. Update and CancelUpdate clear it.
        /// </summary>
        protected DataTable __newdatatable = null;

        /// <summary>
        /// Cursor, 0-based. The Move methods change it without bounds checks, so callers see that
        /// it has run off either end through EOF and BOF.
        /// </summary>
        protected int nCurrentLineNo = 0;

        /// <summary>
        /// Null when a constructor without an IxmeVioDB is used; Update then sends nothing.
        /// </summary>
        private IxmeVioDB __qdb = null;

        protected string __sql = string.Empty;
        protected string __tablename = string.Empty;

        /// <summary>
        /// Column names in table order; a name's position here is its column index.
        /// WriteToMemoryStream also uses this list to give columns back their names.
        /// </summary>
        private System.Collections.Generic.List<string> fieldnames = 
            new System.Collections.Generic.List<string>();
        /// <summary>
        /// Maps each lower-cased column name to its index. A later name that differs only in case
        /// overwrites the earlier index.
        /// </summary>
        private System.Collections.Hashtable mapfields = new System.Collections.Hashtable();
        // 关键字
        private System.Collections.Hashtable mapkeyfields = new System.Collections.Hashtable();

        /// <summary>
        /// Keyed by lower-cased column name like mapkeyfields, and filled only from a SchemaTable.
        /// With none, base names fall back to the column name and the derived table name.
        /// </summary>
        private System.Collections.Hashtable mapbasictablename = new System.Collections.Hashtable();
        private System.Collections.Hashtable mapbasecolumnname = new System.Collections.Hashtable();

        public QTable(IxmeVioDB qdb, string sSQL, DataTable t)
        {
            __qdb = qdb;
            __sql = sSQL;

            // GetTableName reads __sql, so __sql must be assigned first.
            __tablename = GetTableName();
            if (!string.IsNullOrEmpty(__tablename))
                t.TableName = __tablename;

            FromDataTable(t);
        }

        public QTable(IxmeVioDB qdb, string sSQL, DataSet set)
        {
            __qdb = qdb;
            __sql = sSQL;

            __tablename = GetTableName();
            // Assumes the DataSet holds at least one table.
            DataTable t = set.Tables[0];
            if (!string.IsNullOrEmpty(__tablename))
                t.TableName = __tablename;

            FromDataSet(set);
        }

        public QTable(string sSQL, DataTable t)
        {
            __sql = sSQL;

            __tablename = GetTableName();
            if (!string.IsNullOrEmpty(__tablename))
                t.TableName = __tablename;

            FromDataTable(t);
        }

        public QTable(string sSQL, DataSet set)
        {
            __sql = sSQL;

            __tablename = GetTableName();
            DataTable t = set.Tables[0];
            if (!string.IsNullOrEmpty(__tablename))
                t.TableName = __tablename;

            FromDataSet(set);
        }

        /// <summary>
        /// With no SQL the table name stays empty and the DataTable keeps its own name.
        /// </summary>
        public QTable(DataTable t)
        {
            FromDataTable(t);
        }

        private void FromDataTable(DataTable t)
        {
            int index = 0; string fieldname;
            // Appends to fieldnames without clearing it, so it runs once per instance. For
            // example, columns ID and Name give fieldnames [ID, Name] and mapfields {id: 0, name:
            // 1}.
            foreach (DataColumn col in t.Columns)
            {
                fieldname = col.ColumnName;

                fieldnames.Add(fieldname);

                mapfields[fieldname.ToLower()] = index;

                index++;
            }

            __datatable = t;
            nCurrentLineNo = 0;
        }

        private void FromDataSet(DataSet set)
        {
            if (set.Tables.Count > 0)
            {
                FromDataTable(set.Tables[0]);
            }

            // The schema rows are read through their ColumnName, IsKey, BaseTableName and
            // BaseColumnName columns. Rows with an empty ColumnName are skipped.
            DataTable t = set.Tables["SchemaTable"];
            if (t == null) return;
            string fieldname;
            foreach (DataRow row in t.Rows)
            {
                fieldname = System.Convert.ToString(row["ColumnName"]);
                if (string.IsNullOrEmpty(fieldname)) continue;
                fieldname = fieldname.ToLower();
                if (System.Convert.ToBoolean(row["IsKey"]))
                {
                    mapkeyfields[fieldname] = true;
                }
                mapbasictablename[fieldname] = System.Convert.ToString(row["BaseTableName"]);
                mapbasecolumnname[fieldname] = System.Convert.ToString(row["BaseColumnName"]);
            }
        }

        /// <summary>
        /// TableName
        /// </summary>
        internal string TableName
        {
            get
            {
                return __tablename;
            }
        }

        internal string GetTableName()
        {
            // This way, not suit all database.
            // This is use to set DataTable name only.
            // The DataTable name may be used only if edit data, and then update the changes.

            string str = __sql;

            str = str.ToLower();

            // The result comes out in lower case. For example, "SELECT * FROM Students WHERE id=1"
            // has "from" swapped for the separator. The part after it trims to "students where
            // id=1", and the token before the first space is "students".
            str = str.Replace("from", __split);

            string[] substrs = str.Split(__split.ToCharArray());
            // SQL with no "from" splits into one part, so the name is empty.
            if (substrs.Length < 2) return string.Empty;

            str = substrs[1].Trim();

            // Spaces are turned into the same separator so the first token after "from" ends at
            // the first space, tab or line break.
            str = str.Replace(" ", __split);
            substrs = str.Split((__split + "\t\r\n").ToCharArray());
            if (substrs.Length < 1) return string.Empty;

            return substrs[0];
        }

        #region IQRecordset

        /// <summary>
        /// EOF
        /// </summary>
        public bool EOF
        {
            get
            {
                // True once the cursor is at or past the row count, so an empty table is at EOF
                // from the start.
                if (!(nCurrentLineNo < __datatable.Rows.Count)) return true;

                return false;
            }
        }

        /// <summary>
        /// RecordCount
        /// </summary>
        public int RecordCount
        {
            get
            {
                return __datatable.Rows.Count;
            }
        }

        /// <summary>
        /// GetCollect
        /// 0-based
        /// </summary>
        /// <param name="vIndex"></param>
        /// <returns></returns>
        public object GetCollect(object vIndex)
        {
            // An off-table cursor or an unknown field gives null rather than an exception. A
            // database null in the cell comes back as DBNull.
            if (__datatable == null) return null;
            if (nCurrentLineNo < 0) return null;
            if (!(nCurrentLineNo < __datatable.Rows.Count)) return null;

            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            if (!(nIndex < fieldnames.Count)) return null;

            // Reads only __datatable, never the row staged by AddNew.
            return __datatable.Rows[nCurrentLineNo][nIndex];
        }

        /// <summary>
        /// BOF
        /// </summary>
        public bool BOF
        {
            get
            {
                // Only a negative cursor counts; row 0 is not BOF.
                if (nCurrentLineNo < 0) return true;

                return false;
            }
        }

        /// <summary>
        /// MoveFirst
        /// </summary>
        public void MoveFirst()
        {
            nCurrentLineNo = 0;
        }

        /// <summary>
        /// Fields
        /// </summary>
        public IQFields Fields
        {
            get
            {
                if (__datatable == null) return null;

                // Each call builds a new QFields over this table.
                return new QFields(this);
            }
        }

        /// <summary>
        /// AbsolutePosition
        /// 0-based
        /// </summary>
        public long AbsolutePosition
        {
            get
            {
                return nCurrentLineNo;
            }
            set
            {
                // Cast to int with no range check; EOF and BOF report a position off the table.
                nCurrentLineNo = (int)value;
            }
        }

        /// <summary>
        /// MovePrevious
        /// </summary>
        public void MovePrevious()
        {
            nCurrentLineNo--;
        }

        /// <summary>
        /// SetCollect
        /// 0-based
        /// </summary>
        /// <param name="vIndex"></param>
        /// <param name="pVal"></param>
        public void SetCollect(object vIndex, object pVal)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return;

            if (!(nIndex < fieldnames.Count)) return;

            // Once AddNew has run, the staged row takes every write, whatever the cursor points
            // at.
            if (__newdatatable != null && __newdatatable.Rows.Count > 0)
            {
                __newdatatable.Rows[0][nIndex] = pVal;
            }
            else
            {
                if (__datatable == null) return;
                if (nCurrentLineNo < 0) return;
                if (!(nCurrentLineNo < __datatable.Rows.Count)) return;

                __datatable.Rows[nCurrentLineNo][nIndex] = pVal;
            }
        }

        /// <summary>
        /// MoveLast
        /// </summary>
        public void MoveLast()
        {
            // On an empty table this gives -1, which makes BOF true.
            nCurrentLineNo = __datatable.Rows.Count - 1;
        }

        /// <summary>
        /// MoveNext
        /// </summary>
        public void MoveNext()
        {
            nCurrentLineNo++;
        }

        /// <summary>
        /// AddNew
        /// </summary>
        public void AddNew()
        {
            if (__datatable == null) return;

            // Clone copies the columns but no rows, and the Clear keeps the staged table to
            // exactly one row.
            __newdatatable = __datatable.Clone();
            __newdatatable.Rows.Clear();

            // An empty value array leaves every column at its default value, and the row is added
            // in the Added state.
            __newdatatable.Rows.Add(new object[0]);
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
            // After Close, members that use __datatable without a null check, such as EOF,
            // RecordCount, MoveLast, Delete and Close itself, throw.
            __datatable.Dispose();
            __datatable = null;
        }

        /// <summary>
        /// Delete
        /// </summary>
        public void Delete()
        {
            // An off-table cursor makes Delete do nothing.
            if (nCurrentLineNo < 0) return;
            if (!(nCurrentLineNo < __datatable.Rows.Count)) return;

            // The row is only marked deleted, so the next Update deletes the record; the cursor
            // stays on it until a Move.
            __datatable.Rows[nCurrentLineNo].Delete();
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual void Update()
        {
            // A staged AddNew row takes priority, and only it is sent. Edits and deletes made in
            // __datatable wait for a later Update.
            if (__qdb != null && __newdatatable != null)
            {
                __qdb.DataTableUpdate(__newdatatable, __sql);
            }
            else if (__qdb != null && __datatable!=null)
            {
                __qdb.DataTableUpdate(__datatable, __sql);
            }

            // Cleared in every case, so a second Update sends the main table.
            __newdatatable = null;
        }

        /// <summary>
        /// CancelUpdate
        /// </summary>
        public void CancelUpdate()
        {
            // Drops only the staged row; edits and deletes already made in __datatable stay.
            __newdatatable = null;
        }

        /// <summary>
        /// CheckKeyColums
        /// </summary>
        public void CheckKeyColums()
        {
        }

        /// <summary>
        /// ToDataTable
        /// 展开再折叠
        /// </summary>
        /// <returns></returns>
        public DataTable ToDataTable()
        {
            // Builds the table through QHelper from this recordset's own members.
            return QHelper.RecordsetToDataTable(this);
        }

        #endregion

        #region Internal funcs, maps and etc.

        private int GetFieldIndex(object vIndex)
        {
            if (vIndex == null) return -1;

            // Integers are taken as positions with no range check here, so each caller checks the
            // bound itself.
            if (vIndex is int) return (int)vIndex;
            if (vIndex is long) return (int)(long)vIndex;
            if (vIndex is short) return (int)(short)vIndex;

            // Anything else is turned into text and looked up by its lower-cased name, so "NAME"
            // and "name" find the same column. A string such as "1" is looked up as a name, not a
            // position.
            object o = mapfields[vIndex.ToString().ToLower()];
            if (o == null) return -1;

            return (int)o;
        }

        public string FieldName(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            if (!(nIndex < fieldnames.Count)) return null;

            return fieldnames[nIndex];
        }
        public string FieldBasicName(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            if (!(nIndex < fieldnames.Count)) return null;

            // With no schema data the column's own name serves as its base name.
            if (mapbasecolumnname.Count == 0) return fieldnames[nIndex];

            return mapbasecolumnname[fieldnames[nIndex].ToLower()].ToString();
        }

        public string TableBasicName(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return TableName;

            if (!(nIndex < fieldnames.Count)) return TableName;
            // Checks the base column map, which is filled together with the base table map, so
            // both are empty together.
            if (mapbasecolumnname.Count == 0) return TableName;

            return mapbasictablename[fieldnames[nIndex].ToLower()].ToString();
        }

        public bool FieldIsKey(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return false;

            if (!(nIndex < fieldnames.Count)) return false;

            string fieldname = fieldnames[nIndex].ToLower();
            object o = mapkeyfields[fieldname];
            return !(o == null);
        }

        public IxmeVioTypeEnum FieldType(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            // An unknown field reports adQBSTR.
            if (nIndex < 0) return IxmeVioTypeEnum.adQBSTR;

            if (!(nIndex < fieldnames.Count)) return IxmeVioTypeEnum.adQBSTR;

            // The field type is mapped by QHelper from the column's .NET type.
            DataColumn col = __datatable.Columns[nIndex];
            return QHelper.QFieldTypeFromNetType(col.DataType);
        }

        public int FieldLength(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return 0;

            if (!(nIndex < fieldnames.Count)) return 0;

            DataColumn col = __datatable.Columns[nIndex];
            // DataColumn.MaxLength is -1 when the column has no length limit.
            return col.MaxLength;
        }

        public int FieldCount()
        {
            return fieldnames.Count;
        }

        public IQField Field(object vIndex)
        {
            if (__datatable == null) return null;

            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            // The QField keeps vIndex as given, not the resolved position, and a numeric index is
            // not bounds-checked here.
            return new QField(this, vIndex);
        }

        /// <summary>
        /// Side effect: every column is renamed to "_0", "_1", and so on after its real name is
        /// written out; WriteToMemoryStream gives the names back after the write.
        /// </summary>
        private XmlDocument WriteFieldsToXML()
        {
            DataTable t = __datatable;

            XmlDocument xmldoc = new XmlDocument();

            XmlNode root = xmldoc.CreateElement("Fields");
            xmldoc.AppendChild(root);
            int index = 0;
            foreach (DataColumn col in t.Columns)
            {
                XmlNode fieldnode = xmldoc.CreateElement("Field");
                root.AppendChild(fieldnode);

                fieldnode.InnerText = col.ColumnName;
                XmlAttribute xmlAtt = xmldoc.CreateAttribute("Type");
                // For example, System.Int32 is written as "Int32".
                xmlAtt.InnerText = col.DataType.ToString().Replace("System.", "");
                fieldnode.Attributes.Append(xmlAtt);

                // The key flag and the base names are looked up by the real name before this
                // column is renamed below, because the maps are keyed by it.
                if (FieldIsKey(col.ColumnName))
                {
                    xmlAtt = xmldoc.CreateAttribute("IsKey");
                    xmlAtt.InnerText = "true";
                    fieldnode.Attributes.Append(xmlAtt);
                }

                string fieldname = FieldBasicName(col.ColumnName);
                xmlAtt = xmldoc.CreateAttribute("BasicFieldName");
                xmlAtt.InnerText = fieldname;
                fieldnode.Attributes.Append(xmlAtt);

                string tablename = TableBasicName(col.ColumnName);

                xmlAtt = xmldoc.CreateAttribute("BasicTableName");
                xmlAtt.InnerText = tablename;
                fieldnode.Attributes.Append(xmlAtt);

                // fieldnames is left untouched, so the real names can be restored from it.
                col.ColumnName = "_" + index.ToString();
                index++;
            }

            return xmldoc;
        }

        /// <summary>
        /// Writes "&lt;Recordset&gt;", the Fields document and the DataSet XML of the rows into one
        /// stream. It then restores the column names, the table name and the table's DataSet
        /// membership. The stream is returned positioned at its end, so a reader must seek to 0
        /// first.
        /// </summary>
        public MemoryStream WriteToMemoryStream()
        {
            DataTable t = __datatable;
            // The table is renamed "R" only for the export and then given back its name.
            string tablename = t.TableName;
            t.TableName = "R";

            MemoryStream ms = new MemoryStream();
            XmlDocument doc = WriteFieldsToXML();

            // The writer is flushed but never closed, because closing a StreamWriter also closes
            // ms.
            StreamWriter writer = new StreamWriter(ms);
            writer.WriteLine("<Recordset>");
            writer.WriteLine(doc.InnerXml);
            // Flushing before WriteXml writes straight into ms keeps the text in order.
            writer.Flush();

            DataSet curSet = new DataSet("Data");
            DataSet curParent = t.DataSet;
            if (curParent != null)
            {
                // A DataTable can belong to only one DataSet, so it leaves its parent before
                // joining curSet and goes back afterwards.
                curParent.Tables.Remove(t);
            }
            curSet.Tables.Add(t);
            curSet.WriteXml(ms);
            curSet.Tables.Remove(t);
            // Restoring by index requires the columns to be in the same order and number as
            // fieldnames.
            for (int i = 0; i < t.Columns.Count; i++) t.Columns[i].ColumnName = fieldnames[i];

            if (curParent != null) curParent.Tables.Add(t);
            writer.WriteLine("</Recordset>");
            writer.Flush();
            t.TableName = tablename;
            return ms;
        }

        #endregion

        /// <summary>
        /// Split marker for GetTableName. It stands in for "from" and for spaces so that a single
        /// Split call can cut at them.
        /// </summary>
        private static string __split = ((char)5).ToString();
    }
}
