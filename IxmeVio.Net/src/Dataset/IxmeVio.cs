/*
 * Serves report queries from an in-memory DataSet instead of a database. The data comes from a
 * DataSet, from a list converted by List2DataSet, or from an XML file whose path is kept in
 * ConnStr and read by Open. Queries are not parsed: Execute and ExecuteToOneValue pick a table and
 * a column by checking whether their lowercased names occur anywhere in the lowercased query text.
 * A query containing "*" returns the whole matched table; any other query returns a one-row,
 * one-column table holding the first row's value of the matched column.
 */
using System;
using System.Data;
using System.Xml;
using IxmeVio.Net.IData;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Dataset
{
    [ProgId("IxmeVio.Net.Dataset.Data")]
    [ComVisible(true)]
    public class IxmeVio : IQConnection
    {
        public IxmeVio(DataSet dts)
        {
            SetDataSet(dts);
        }

        /// <summary>
        /// Path of the XML file. ConnStr, PopupDlg and a successful ReadFromXML set it, and
        /// SetDataSet clears it.
        /// </summary>
        private string m_file;
        /// <summary>
        /// Null until data is supplied, and again after Close; while it is null, every query
        /// returns null and TableCount is 0.
        /// </summary>
        private DataSet m_dts = null;


        public IxmeVio(IList list)
        {
            SetListData(list);
        }

        public IxmeVio()
        {
        }
        public void SetDataSet(DataSet dts)
        {
            m_dts = dts;
            m_file = string.Empty;
        }
        public void SetListData(IList list)
        {
            // Unlike SetDataSet, this keeps m_file, so a later Open would replace the list data
            // with the file's data.
            m_dts = null;
            using (List2DataSet _List2Dataset = new List2DataSet())
            {
                _List2Dataset.SetListData(list);
                m_dts = _List2Dataset.GetDataSet();
            }
        }
        /// <summary>
        /// file is a path or URI for XmlReader.Create, not XML text. DTDs are rejected.
        /// </summary>
        public void ReadFromXML(String file)
        {
            m_dts = new DataSet();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            using (XmlReader reader = XmlReader.Create(file, settings))
            {
                m_dts.ReadXml(reader);
            }
            // The path is stored only after the read succeeds; a failing read leaves m_dts as a
            // new, empty DataSet.
            m_file = file;
        }

        public void Close()
        {
            m_dts = null;
        }
        public string ConnStr
        {
            set
            {
                m_file = value;
            }

            get
            {
                return m_file;
            }
        }

        public string DRIVER
        {
            get
            {
                return "IxmeVio.Net.Dataset.Data";
            }
        }

        /// <summary>
        /// 只支持单表的读取，sSQL的值应该是与DataTable的名字相同或相似
        /// </summary>
        private DataTable GetTable(string sSQL)
        {
            if (m_dts == null)
                return null;
            if (String.IsNullOrEmpty(sSQL))
                return null;
            // A single table is returned whatever the query text says.
            if (m_dts.Tables.Count == 1)
            {
                return m_dts.Tables[0];
            }
            else
            {
                sSQL = sSQL.ToLower();

                // Tables are tried in collection order, and the first name found as a substring
                // wins: with tables Order then Orders, "select * from orders" matches Order.
                foreach (DataTable dt in m_dts.Tables)
                {
                    string s = dt.TableName;
                    if (String.IsNullOrEmpty(s))
                    {
                        continue;
                    }
                    s = s.ToLower();
                    if (sSQL.IndexOf(s) >= 0)
                    {
                        return dt;
                    }
                }
            }

            return null;
        }

        public IQRecordset Execute(string sSQL)
        {
            DataTable dt = null;
            // The presence of "*" alone decides between returning a whole table and returning a
            // single value.
            if (sSQL.IndexOf("*") < 0)
                dt = this.GetOneValueTable(sSQL);
            else
                dt = this.GetTable(sSQL);

            if (dt == null)
                return null;
            return new QTable(dt);
        }
        public void ExecuteNonQuery(string sSQL)
        {

        }


        /// <summary>
        /// 只返回一个 table，不返回多个table的结果集
        /// </summary>
        private DataTable GetOneValueTable(string sSQL)
        {
            if (String.IsNullOrEmpty(sSQL))
                return null;
            sSQL = sSQL.ToLower();

            DataTable dt = GetTable(sSQL);
            if (dt == null)
                return null;

            // An empty table, or one without columns, yields null rather than an empty result.
            if (dt.Rows.Count == 0)
                return null;

            if (dt.Columns.Count == 0)
                return null;

            foreach (DataColumn col in dt.Columns)
            {
                string s = col.ColumnName;
                if (String.IsNullOrEmpty(s))
                {
                    continue;
                }
                s = s.ToLower();
                // Columns are also matched by substring in collection order, so a short name can
                // match inside another word: with columns Id, Or and Total, "select total from
                // orders" matches Or through "orders".
                if (sSQL.IndexOf(s) >= 0)
                {
                    // The new column takes the lowercased name, and only the first row's value is
                    // copied.
                    DataTable dt0 = new DataTable();
                    dt0.Columns.Add(s, col.DataType);
                    dt0.Rows.Add(dt.Rows[0][s]);
                    return dt0;
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same table and column matching as GetOneValueTable, but returns the first row's
        /// value directly instead of wrapping it in a table.
        /// </summary>
        public object ExecuteToOneValue(string sSQL)
        {
            if (String.IsNullOrEmpty(sSQL))
                return null;
            sSQL = sSQL.ToLower();
            DataTable dt = GetTable(sSQL);
            if (dt == null)
                return null;

            if (dt.Rows.Count == 0)
                return null;

            if (dt.Columns.Count == 0)
                return null;


            foreach (DataColumn col in dt.Columns)
            {
                string s = col.ColumnName;
                if (String.IsNullOrEmpty(s))
                {
                    continue;
                }
                s = s.ToLower();
                if (sSQL.IndexOf(s) >= 0)
                {
                    return dt.Rows[0][s];
                }
            }
            return null;
        }

        public bool IsOracle
        {
            get
            {
                return false;
            }
        }
        public void Open()
        {
            // Reads whatever path m_file holds, so it must follow ConnStr or PopupDlg.
            ReadFromXML(m_file);
        }

        public bool PopupDlg(int hWnd)
        {
            System.Windows.Forms.OpenFileDialog fd = new OpenFileDialog();
            fd.FileName = this.m_file;
            fd.Filter = "DataSet导出的XML文件(*.xml)|*.xml|所有文件(*.*)|*.*";
            Control c = null;
            // A zero handle shows the dialog without an owner window.
            if (hWnd != 0)
                c = Control.FromHandle(new IntPtr(hWnd));
            DialogResult rlt = fd.ShowDialog(c);
            if (rlt != DialogResult.OK)
                return false;
            // Only the path is stored here; Open must still be called to load the data.
            ConnStr = fd.FileName;
            return true;
        }

        public int TableCount
        {
            get
            {
                if (m_dts == null)
                    return 0;
                return m_dts.Tables.Count;
            }
        }

        public string GetTableName(int nItemNo)
        {
            // Indexes outside 0 to TableCount - 1 give an empty name, and this also covers a null
            // DataSet, since TableCount is then 0.
            if (nItemNo < 0) return string.Empty;
            if (nItemNo >= TableCount) return string.Empty;
            return m_dts.Tables[nItemNo].TableName;
        }
        public DataSet ToDataSet()
        {
            return QHelper.ConnToDataset(this);
        }
    }
}
