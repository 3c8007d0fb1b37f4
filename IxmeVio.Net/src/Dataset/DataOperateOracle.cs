/*
 * Gives the IDataOperate base class Oracle versions of its connection, command, data adapter and
 * command builder through the factory overrides. The connection comes either from a connection
 * string built by a constructor or from a connection passed in, which must be an OracleConnection.
 * getTableNameForDataBase lists the names of the current user's tables and then its views.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Data.OracleClient;
using System.Data.Common;
using IxmeVio.Net.IData;
using System.Runtime.InteropServices;
namespace IxmeVio.Net.Dataset
{
    /// <summary>
    ///对Oracle数据库的操作
    /// </summary>
    [ComVisible(false)]
    public class DataOperateOracle : IDataOperate
    {
        //初始化连接参数
        public DataOperateOracle(string strDataSource, string strUID, string strPwd)
        {
            // Uses the user name and password form of the string with integrated security off.
            ConnString = "Data Source=" + strDataSource + ";User Id=" + strUID + ";Password=" + strPwd + ";Integrated Security=no;";
        }
        //初始化连接参数
        public DataOperateOracle(string strDataSource)
        {
            // Uses integrated security with no user name or password.
            ConnString = "Data Source=" + strDataSource + ";Integrated Security=yes;";
        }
        /// <summary>
        /// Leaves ConnString unset, so NewConnection uses whatever ConnString holds when it is
        /// called.
        /// </summary>
        public DataOperateOracle()
        {
        }
        public DataOperateOracle(DbConnection conn)
        {
            // A null connection, or one of another type, makes this throw.
            __cnn = conn as OracleConnection;
            if (__cnn == null) throw new Exception("数据源无效.");
        }
        protected override DbCommand NewDbCommand()
        {
            return new OracleCommand();
        }
        protected override DbConnection NewConnection()
        {
            return new OracleConnection(ConnString);
        }
        public override string CnnType
        {
            get
            {
                return "Oracle";
            }
        }
        protected override DbDataAdapter NewDbDataAdapter(string sql, System.Data.Common.DbConnection cnn)
        {
            // The cast throws InvalidCastException if cnn is not an OracleConnection.
            return new OracleDataAdapter(sql, (OracleConnection)cnn);
        }

        protected override DbCommandBuilder NewDbDataAdapter(System.Data.Common.DbDataAdapter da)
        {
            // Returns an OracleCommandBuilder bound to the adapter; the cast fails for any other
            // adapter type.
            return new OracleCommandBuilder((OracleDataAdapter)da);
        }


        /// <summary>
        /// 通过 SQL 语句获取指定数据库中的表名称
        /// </summary>
        /// <returns>表名称列表</returns>
        public override ArrayList getTableNameForDataBase()
        {
            #region 获取数据库的表
            // Table names come first, then view names. Each query has its own try, so if one fails
            // the names from the other are still returned, and if both fail the list is empty.
            ArrayList array = new ArrayList();

            //获取数据库的表
            string mySql = "select table_name from user_tables";
            DataTable dt;
            try
            {
                dt = ExeReturnDataTable(mySql);
                foreach (DataRow dr in dt.Rows)
                {
                    array.Add(dr[0].ToString());
                }
            }
            catch
            {
            }
            #endregion

            #region 获取数据库的试图View
            //获取数据库的试图
            mySql = "select view_name from user_views";
            try
            {
                dt = ExeReturnDataTable(mySql);
                foreach (DataRow dr in dt.Rows)
                {
                    array.Add(dr[0].ToString());
                }
            }
            catch
            {
            }
            #endregion

            return array;
        }

    }

}
