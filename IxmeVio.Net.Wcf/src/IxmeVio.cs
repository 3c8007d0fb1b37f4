/*
 * Sends SQL to a MyDataWCF client and turns the replies into report data objects. Open first calls
 * Close, then points Global.epAddress at __conn, creates the client and caches the table names.
 * Until Open runs, client is null, and most members return null, an empty string or nothing. When
 * the service reports an error through strError, it is thrown as an Exception. Execute wraps the
 * first returned table in a WcfQTable, whose Update writes back through DataTableUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxmeVio.Net.IData;
using System.Data;
using IxmeVio.Net.Dataset;

namespace IxmeVio.Net.Wcf
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("IxmeVio.Net.Wcf.Data")]
    public class IxmeVio : IQConnection
    {

        public IxmeVio()
        {
            // Either constructor marks the process as working as a client; the url overload also
            // replaces the default __conn.
            Global.IsWorkAsClient = true;
        }
        public IxmeVio(string url)
        {
            Global.IsWorkAsClient = true;
            __conn = url;
        }

        private MyDataWCF client = null;

        List<string> __tables = new List<string>();
        string __conn = "http://localhost:8088/IxmeVio.svc/IxmeVioWCF";

        #region IData.IQConnection 成员

        /// <summary>
        /// Can be called repeatedly. After it, client is null, so queries return early until Open
        /// is called again.
        /// </summary>
        public void Close()
        {
            if (client != null)
                client.Close();
            client = null;
        }

        public string ConnStr
        {
            get
            {
                return __conn;
            }
            set
            {
                __conn = value;
            }
        }

        public string DRIVER
        {
            get { return "IxmeVio.Net.Wcf.Data"; }
        }

        /// <summary>
        /// Returns null when not opened, when no DataSet comes back or when it has no tables. Only
        /// Tables[0] is used.
        /// </summary>
        public IQRecordset Execute(string sSQL)
        {
            if (client == null)
                return null;

            string strError = string.Empty;
            DataSet dataset = client.Execute(sSQL, out strError);
            if (!String.IsNullOrEmpty(strError))
            {
                throw new Exception("WCF服务端出错:" + strError);
            }
            if (dataset==null)
                return null;
            if (dataset.Tables.Count==0)
                return null;
            DataTable dt=dataset.Tables[0];
            if (dt==null)
                return null;
            return new WcfQTable(this, sSQL, dt);
        }

        /// <summary>
        /// An empty or null statement is skipped without contacting the service.
        /// </summary>
        public void ExecuteNonQuery(string sSQL)
        {
            if (client == null)
                return;
            if (String.IsNullOrEmpty(sSQL))
                return;
            string strError = string.Empty;
            client.ExecuteNonQuery(sSQL,out strError);
            if (!String.IsNullOrEmpty(strError))
            {
                throw new Exception("WCF服务端出错:" + strError);
            }
        }

        /// <summary>
        /// Returns the cell at row 0, column 0 of the first table, or null when there is no table,
        /// row or column. A database NULL comes back as DBNull.Value, not null.
        /// </summary>
        public object ExecuteToOneValue(string sSQL)
        {
            if (client == null)
                return null;

            string strError = string.Empty;
            DataSet dataset = client.Execute(sSQL, out strError);
            if (!String.IsNullOrEmpty(strError))
            {
                throw new Exception("WCF服务端出错:" + strError);
            }
            if (dataset == null)
                return null;
            if (dataset.Tables.Count == 0)
                return null;
            DataTable dt = dataset.Tables[0];
            if (dt == null)
                return null;
            if (dt.Rows.Count == 0)
                return null;
            if (dt.Columns.Count == 0)
                return null;
            return dt.Rows[0][0];
        }

        public bool IsOracle
        {
            get 
            {
                if (client == null)
                    return false;
                return client.IsOracle();
            }
        }
        #endregion

        //加载表名称
        private void LoadTableNames()
        {
            // Cleared first, so a closed client or a thrown service error leaves the cache empty.
            __tables.Clear();
            if (client==null)
                return;

            string strError = string.Empty;
            List<string> snames = client.GetTableNames(out strError);
            if (!String.IsNullOrEmpty(strError))
            {
                throw new Exception("WCF服务端出错:" + strError);
            }
            if (snames == null)
                return;
            foreach (string item in snames)
            {
                __tables.Add(item);
            }
        }
        //打开数据源
        public void Open()
        {
            // Close runs first so the previous client is released. The endpoint is set before the
            // client is created, and the names are loaded last, so TableCount and GetTableName
            // reflect this connection.
            Close();
            Global.epAddress = new System.ServiceModel.EndpointAddress(__conn);
            client = new MyDataWCF();
            LoadTableNames();
        }

        public bool PopupDlg(int hWnd)
        { 
            frmServerSettings dlg=new frmServerSettings();
            dlg.__conn=this.__conn;
            // __conn changes only when the dialog returns OK; a cancel keeps the old address.
            bool ret = dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            if (ret)
            {
                __conn = dlg.__conn;
            }
            return ret;
        }

        public int TableCount
        {
            get 
            {
                // Counts the names cached by the last Open. Close does not clear them, but
                // GetTableName returns empty once client is null.
                return __tables.Count;
            }
        }

        public string GetTableName(int nItemNo)
        {
            if (client == null)
                return string.Empty;

            if (nItemNo < 0)
                return string.Empty;
            // Valid indexes run from 0 to Count-1. With 3 names, index 3 gives an empty string.
            if (nItemNo >= __tables.Count)
                return string.Empty;
            return __tables[nItemNo];
        }

        public DataSet ToDataSet()
        {
            return global::IxmeVio.Net.IData.QHelper.ConnToDataset(this);
        }

        //WcfQTable.Update: 把修改写回服务端
        public void DataTableUpdate(DataTable tb, string sql)
        {
            if (client == null)
                return;
            string strError = string.Empty;
            client.DataTableUpdate(tb, sql, out strError);
            if (!String.IsNullOrEmpty(strError))
            {
                throw new Exception("WCF服务端出错:" + strError);
            }
        }
    }
}
