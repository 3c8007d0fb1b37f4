/*
 * Supplies the OleDb form of IDataOperate: the Jet OLE DB 4.0 connection string, the OleDb
 * connection, command, adapter and command builder objects, and a list of a database's tables and
 * views. An instance either wraps an OleDbConnection handed in by the caller, or builds ConnString
 * from a data source path with an optional user id and password and opens its own connections from
 * it.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;


namespace IxmeVio.Net.Dataset
{
    [System.Runtime.InteropServices.ComVisible(false)]
public class DataOperateOleDb : IDataOperate
    {
        #region 构造函数
        public DataOperateOleDb()
        {
        }
        /// <summary>
        /// Accepts only an OleDbConnection; any other DbConnection, or null, throws here rather
        /// than later.
        /// </summary>
        public DataOperateOleDb(DbConnection conn)
        {
            __cnn = conn as OleDbConnection;
            if (__cnn == null)
                throw new Exception("数据源无效.");
        }

        public DataOperateOleDb(string strDataSource, string strUID, string strPwd)
        {
            // Values are joined as given, so source data.mdb yields
            // "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=data.mdb;" followed by the user and
            // password parts.
            ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDataSource +
                ";User Id=" + strUID + ";Password=" + strPwd;
        }

        public DataOperateOleDb(string strDataSource)
        {
            ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDataSource;
        }
        #endregion

        public override string CnnType
        {
            get { return "Oledb"; }
        }

        #region public function
        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="strDataSource">数据源文件完整路径</param>
        public void setConnectString(string strDataSource)
        {
            ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDataSource;
        }
        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="strDataSource">数据源文件完整路径</param>
        /// <param name="strUID">用户名</param>
        /// <param name="strPwd">密码</param>
        public void setConnectString(string strDataSource, string strUID, string strPwd)
        {
            ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDataSource +
                ";User Id=" + strUID + ";Password=" + strPwd;
        }
        /// <summary>
        /// 获取指定数据库的所有表名
        /// </summary>
        /// <returns>指定数据库的所有表名</returns>
        public override ArrayList getTableNameForDataBase()
        {
            // GetOleDbSchemaTable needs an open connection, so an injected connection must already
            // be open; without one, a temporary connection is opened from ConnString.
            OleDbConnection cnn = (OleDbConnection)__cnn;// 数据库连接
            if (cnn == null)
            {
                cnn = new OleDbConnection(ConnString);
                cnn.Open();
            }
            ArrayList array = new ArrayList();	// 数据表集合
            DataTable dt;
            try
            {
                // The fourth restriction filters on TABLE_TYPE: the first pass lists tables and
                // the second lists views, which get a suffix. For example, table Orders and view
                // Totals give Orders, Totals(View), with tables first.
                dt = cnn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                foreach (DataRow drTable in dt.Rows)
                {
                    string strTmp = drTable["TABLE_NAME"].ToString();
                    array.Add(strTmp);
                }
                dt = cnn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "VIEW" });
                foreach (DataRow drTable in dt.Rows)
                {
                    string strTmp = drTable["TABLE_NAME"].ToString();
                    strTmp += "(View)";
                    array.Add(strTmp);
                }
            }
            finally
            {
                // Only the temporary connection is closed, also after an exception; an injected one
                // stays open for the caller.
                if (__cnn == null)
                {
                    cnn.Close();
                    cnn.Dispose();
                }
            }
            return array;
        }
        #endregion


        /// <summary>
        /// These overrides supply OleDb objects; the casts below need an OleDbConnection and an
        /// OleDbDataAdapter, and any other kind throws InvalidCastException.
        /// </summary>
        protected override  DbConnection NewConnection()
        {
            return new OleDbConnection(ConnString);
        }
        protected override DbCommand NewDbCommand()
        {
            return new OleDbCommand();
        }
        protected override DbDataAdapter NewDbDataAdapter(string sql, DbConnection cnn)
        {

          return  new OleDbDataAdapter(sql, (OleDbConnection)cnn);
        }

        /// <summary>
        /// Returns an OleDbCommandBuilder, which derives insert, update and delete commands for the
        /// given adapter from its select command.
        /// </summary>
        protected override DbCommandBuilder NewDbDataAdapter(DbDataAdapter da)
        {
            return new OleDbCommandBuilder((OleDbDataAdapter)da);
        }
    }
}
