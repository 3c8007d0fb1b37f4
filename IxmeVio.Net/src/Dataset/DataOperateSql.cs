/*
 * Implements IDataOperate for SQL Server. The protected factory methods hand back SqlClient
 * commands, connections, adapters and command builders. The connection is built from ConnString,
 * which the four-argument constructor fills in. The DbConnection constructor instead keeps the
 * given connection in __cnn and accepts only a SqlConnection. getTableNameForDataBase asks
 * information_schema for base tables first, then views.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Dataset
{
    /// <summary>
    ///对Sql Server数据库的操作
    /// </summary>
    [ComVisible(false)]
    public class DataOperateSql : IDataOperate
    {
        public DataOperateSql(DbConnection conn)
        {
            // The as cast yields null both for a null argument and for another provider's
            // connection, so either case ends in the exception; this constructor leaves ConnString
            // unset.
            __cnn = conn as SqlConnection;
            if (__cnn == null) throw new Exception("数据源无效.");
        }
        //初始化连接参数
        public DataOperateSql(string strServer, string strUID, string strPwd, string strDataBase)
        {
            // The builder quotes values that hold ';' or quotes, so such a password stays a single
            // value in the string.
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = strServer;
            sb.InitialCatalog = strDataBase;
            sb.UserID = strUID;
            sb.Password = strPwd;
            ConnString = sb.ConnectionString;
        }
        public override string CnnType
        {
            get { return "Sql"; }
        }
        protected override DbCommand NewDbCommand()
        {
            return new SqlCommand();
        }
        protected override DbConnection NewConnection()
        {
            return new SqlConnection(ConnString);
        }
        protected override DbDataAdapter NewDbDataAdapter(string sql, DbConnection cnn)
        {
            // Both casts throw InvalidCastException if the connection or adapter passed in comes
            // from another provider.
            return new SqlDataAdapter(sql, (SqlConnection)cnn);
        }
        protected override DbCommandBuilder NewDbDataAdapter(DbDataAdapter da)
        {
            return new SqlCommandBuilder((SqlDataAdapter)da);
        }

        /// <summary>
        /// 获取数据库的表名，表在前，视图在后
        /// </summary>
        public override ArrayList getTableNameForDataBase()
        {
            ArrayList array = new ArrayList();
            // A null result only skips that group, so views are still listed when the table query
            // fails; tables A and B with view V give [A, B, V].
            DataTable dt = ExeReturnDataTable("select table_name from information_schema.tables where table_type = 'BASE TABLE'");
            if (dt != null)
                foreach (DataRow dr in dt.Rows) array.Add(dr[0].ToString());
            dt = ExeReturnDataTable("select table_name from information_schema.views");
            if (dt != null)
                foreach (DataRow dr in dt.Rows) array.Add(dr[0].ToString());
            return array;
        }
    }
}
