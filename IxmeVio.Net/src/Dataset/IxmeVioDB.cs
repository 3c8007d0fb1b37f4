/*
 * Wraps a single database operator object (SQL Server, Oracle or OLE DB/Access) behind the
 * COM-visible IQConnection interface, so a caller can open a connection, run SQL and read the
 * results. The operator is passed to a constructor, created by one of the Open methods from
 * explicit arguments, or built by Open from the stored connection settings that ConnStr or the
 * settings dialog fill in. When a connection opens, the table names are loaded into a cached list
 * that TableCount and GetTableName read. While no operator is set, query methods return null or do
 * nothing. WriteDBToZIP runs a query and writes the serialized table to a stream, preceded by a
 * four-byte length prefix.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using IxmeVio.Net.IData;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.IO;
using IxmeVio.Net.ZLib;
using System.Windows.Forms;

namespace IxmeVio.Net.Dataset
{
    /// <summary>
    /// The ProgId is the same string that DRIVER returns.
    /// </summary>
    [ProgId("IxmeVio.Net.Dataset.DataDB")]
    [ComVisible(true)]
    public class IxmeVioDB : IQConnection
    {
        /// <summary>
        /// 数据库属性集合
        /// </summary>
        private IConnStr __conn = new IConnStr();
        /// <summary>
        /// 数据库访问
        /// </summary>
        private IDataOperate __oper = null;
        /// <summary>
        /// 数据库可使用表结构名称
        /// </summary>
        private List<string> __tables = new List<string>();

        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public IxmeVioDB()
        {
        }
        /// <summary>
        /// The table-name list is not loaded here, so TableCount stays 0 until Open is called; Open
        /// keeps this operator and only reloads the names.
        /// </summary>
        public IxmeVioDB(IDataOperate oper)
        {
            __oper = oper;
        }
        public IxmeVioDB(System.Data.Common.DbConnection conn)
        {
            // A IxmeVioDB built this way leaves the connection settings empty; IsOracle answers
            // from the operator.
            if (conn == null) throw new Exception("不可传递空的数据源.");

            // The concrete connection class picks the operator; any other DbConnection subclass
            // falls through to the exception below.
            if (conn is SqlConnection)
            {
                __oper = new DataOperateSql(conn);
            }
            else if (conn is OracleConnection)
            {
                __oper = new DataOperateOracle(conn);
            }
            else if (conn is OleDbConnection)
            {
                __oper = new DataOperateOleDb(conn);
            }
            else
            {
                throw new Exception("不可识别SqlConnection,OracleConnection,OleDbConnection以外的其他数据源.");
            }

        }
        public IDataOperate Operate
        {
            get { return __oper; }
        }
        public void DataTableUpdate(System.Data.DataTable tb, string sql)
        {

            // With no operator the update is skipped silently rather than raising an error.
            if (__oper == null) return;

            __oper.DataTableUpdate(tb, sql);
        }
        /// <summary>
        /// 打开Access数据库
        /// </summary>
        /// <param name="path">Access数据库路径</param>
        public void OpenAccessDB(string path)
        {
            // Each Open variant refuses to replace a live operator, so Close must be called before
            // opening a different database.
            if (__oper != null)
            {
                throw new Exception("数据库已经打开.");
            }

            __tables.Clear();
            __oper = new DataOperateOleDb(path);
            LoadTableNames();
        }

        /// <summary>
        /// 打开需要用户登录的Access数据库
        /// </summary>
        /// <param name="path">访问数据库路径</param>
        /// <param name="user">用户名</param>
        /// <param name="pass">密码</param>
        public void OpenAccessDB(string path, string user, string pass)
        {
            if (__oper != null)
            {
                throw new Exception("数据库已经打开.");
            }

            __tables.Clear();
            __oper = new DataOperateOleDb(path, user, pass);
            LoadTableNames();
        }

        /// <summary>
        /// 打开Sql数据连接
        /// </summary>
        /// <param name="server">Sql服务器位置</param>
        /// <param name="user">用户名</param>
        /// <param name="pass">密码</param>
        /// <param name="db">数据库</param>
        public void OpenSqlDB(string server, string user, string pass, string db)
        {
            if (__oper != null)
            {
                throw new Exception("数据库已经打开.");
            }
            __tables.Clear();
            __oper = new DataOperateSql(server, user, pass, db);
            LoadTableNames();
        }

        public void OpenOracleDB(string server, string user, string pass)
        {
            if (__oper != null)
            {
                throw new Exception("数据库已经打开.");
            }
            __tables.Clear();
            __oper = new DataOperateOracle(server, user, pass);
            LoadTableNames();
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void Close()
        {
            // Only the operator reference and the table cache are dropped; the stored settings in
            // __conn are kept, so a later Open() can rebuild the same connection.
            __oper = null;
            __tables.Clear();
        }

        /// <summary>
        /// 连接属性
        /// </summary>
        public String ConnStr
        {
            get
            {
                return __conn.ConnString;
            }
            set
            {
                __conn.ConnString = value;
            }
        }
        /// <summary>
        /// 该方法返回该组件的Driver信息
        /// </summary>
        public string DRIVER
        {
            get
            {
                return "IxmeVio.Net.Dataset.DataDB";
            }
        }
        /// <summary>
        /// 执行SQL语句，返回QRecordset对象
        /// </summary>
        /// <param name="sSQL">sql语句</param>
        /// <returns>结果集</returns>
        public IQRecordset Execute(String sSQL)
        {
            if (__oper == null) return null;
            // Returns null when there is no operator, the SQL is null or empty, or the operator
            // gives back no DataSet; otherwise the DataSet is wrapped in a QTable that keeps this
            // connection and the SQL.
            if (String.IsNullOrEmpty(sSQL)) return null;
            DataSet inf = __oper.ExeReturnDataSet(sSQL);
            if (inf == null) return null;
            return new QTable(this, sSQL, inf);
        }
        public DataSet Execute4DataSet(string sSQL)
        {
            if (__oper == null) return null;
            if (String.IsNullOrEmpty(sSQL)) return null;
            DataSet ret = __oper.ExeReturnDataSet(sSQL);
            if (ret != null)
            {
                // The DataTableCollection name indexer returns null for a missing table, so the
                // table is removed only when a "SchemaTable" is present; every other table is
                // returned unchanged.
                if (ret.Tables["SchemaTable"] != null)
                    ret.Tables.Remove("SchemaTable");
            }
            return ret;
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="sSQL">Sql语句</param>
        public void ExecuteNonQuery(String sSQL)
        {
            if (__oper == null) return;
            if (String.IsNullOrEmpty(sSQL)) return;
            __oper.ExecuteNonQuery(sSQL);
        }

        public object ExecuteToOneValue(string sSQL)
        {
            if (__oper == null) return null;
            if (String.IsNullOrEmpty(sSQL)) return null;

            // Only the first column of the first row is returned; an empty table or one with no
            // columns gives null, and a database NULL comes back as whatever the cell holds, not
            // as null.
            DataTable tb = __oper.ExeReturnDataTable(sSQL);
            if (tb == null) return null;
            if (tb.Rows.Count == 0) return null;
            if (tb.Columns.Count == 0) return null;
            return tb.Rows[0][0];

        }
        /// <summary>
        /// 判读是否是ORACLE数据源
        /// </summary>
        public bool IsOracle
        {
            get
            {
                // The operator in use answers; with none, the stored connection settings.
                if (__oper != null) return __oper.CnnType == "Oracle";
                if (String.IsNullOrEmpty(__conn.__type)) return false;
                // The comparison is case-insensitive, so "Oracle" or "ORACLE" in the settings both
                // count.
                return __conn.__type.ToLower() == "oracle";
            }
        }

        /// <summary>
        /// 打开连接
        /// </summary>
        public void Open()
        {
            if (__oper == null)
            {
                // The stored type is matched case-insensitively against "access", "sql" and
                // "oracle"; any other value leaves the operator null and causes the exception
                // below.
                if (__conn.__type.ToLower() == "access")
                    __oper = new DataOperateOleDb(__conn.__db, __conn.__user, __conn.__pass);
                else if (__conn.__type.ToLower() == "sql")
                    __oper = new DataOperateSql(__conn.__host, __conn.__user, __conn.__pass, __conn.__db);
                else if (__conn.__type.ToLower() == "oracle")
                    __oper = new DataOperateOracle(__conn.__host, __conn.__user, __conn.__pass);
            }
            if (__oper == null)
            {
                throw new Exception("连接字符串不正确.");
            }
            // Even when an operator already existed, the table names are reloaded, which makes
            // Open() also serve as a refresh of the table list.
            __tables.Clear();
            LoadTableNames();
        }

        /// <summary>
        /// 弹出连接对话框
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <returns>true : 确定 ; false : 取消</returns>
        public bool PopupDlg(int hWnd)
        {
            frmServerSettings dlg = new frmServerSettings();
            // The dialog edits its own copy of the settings and they are copied back only on OK,
            // so Cancel leaves __conn untouched.
            dlg.__conn.CloneFrom(__conn);
            Control ctl = Control.FromHandle((IntPtr)hWnd);
            // Control.FromHandle returns null for a handle that is not a WinForms control (for
            // example 0 or a native window); the dialog is then shown in the taskbar and on top so
            // it does not open hidden with no owner.
            if (ctl == null)
            {
                dlg.ShowInTaskbar = true;
                dlg.TopMost = true;
            }
            bool ret = dlg.ShowDialog(ctl) == DialogResult.OK;

            if (ret)
            {
                dlg.__conn.CloneTo(__conn);
            }
            dlg.Dispose();
            return ret;
        }
        private void LoadTableNames()
        {
            __tables.Clear();
            if (__oper == null) return;

            // Each entry is cast to String while being copied; a null list from the operator
            // leaves the cache empty.
            System.Collections.ArrayList retlst = __oper.getTableNameForDataBase();
            if (retlst == null) return;
            foreach (String t in retlst) __tables.Add(t);
        }
        /// <summary>
        /// 获取数据库可访问表的数量
        /// </summary>
        public int TableCount
        {
            get
            {
                return __tables.Count;
            }
        }

        /// <summary>
        /// 获取数据库可访问表的名称
        /// </summary>
        /// <param name="nItemNo">表的序号</param>
        /// <returns>数据表名</returns>
        public string GetTableName(int nItemNo)
        {
            if (__oper == null) return string.Empty;
            if (nItemNo < 0) return String.Empty;
            // Indices outside 0..Count-1 give an empty string instead of throwing; with three
            // tables, index 3 returns String.Empty.
            if (!(nItemNo < __tables.Count)) return String.Empty;
            return __tables[nItemNo];
        }
        public DataSet ToDataSet()
        {
            return global::IxmeVio.Net.IData.QHelper.ConnToDataset(this);
        }
        static void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            // Reads in 2000-byte chunks until Read returns 0, writing only the len bytes actually
            // read from each chunk, then flushes the output.
            byte[] buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }
        public bool WriteDBToZIP(System.IO.Stream stream, string sql)
        {
            if (String.IsNullOrEmpty(sql)) return false;
            // Execute returns a QTable or null, so this cast holds; a null result or empty SQL
            // makes the method return false without writing anything.
            QTable tb = (QTable)Execute(sql);
            if (tb == null) return false;
            MemoryStream ms = tb.WriteToMemoryStream();
            ZOutputStream zout = new ZOutputStream(stream, -1);
            long sz = ms.Length;
            // Rewinds the memory stream so CopyStream reads the serialized table from its first
            // byte.
            ms.Seek(0, SeekOrigin.Begin);

            // The length goes out lowest byte first and only its low 32 bits are kept; for sz =
            // 0x012345 the four bytes are 0x45, 0x23, 0x01, 0x00.
            zout.WriteByteDirect((byte)(sz & 0xff));
            zout.WriteByteDirect((byte)((sz >> 8) & 0xff));
            zout.WriteByteDirect((byte)((sz >> 16) & 0xff));
            zout.WriteByteDirect((byte)((sz >> 24) & 0xff));
            try
            {
                CopyStream(ms, zout);
            }
            finally
            {
                // The finally block flushes and closes the ZOutputStream and the memory stream
                // even if the copy throws.
                zout.Flush();
                zout.Close();
                ms.Close();
            }
            return true;
        }
    }
}
