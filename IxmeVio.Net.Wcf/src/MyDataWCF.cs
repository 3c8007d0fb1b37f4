/*
 * Serves as both the WCF client proxy and the local implementation of the data contract, chosen on
 * each call by Global.IsWorkAsClient. In client mode a method forwards to Channel with the
 * thread's synchronization context cleared for the call. Otherwise it works on Global.Database,
 * which OpenDataBase fills in; until then the local paths return empty or default results. Local
 * failures are written to the console and returned as the exception message in strError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using IxmeVio.Net.Dataset;

namespace IxmeVio.Net.Wcf
{
    [ComVisible(false)]
    public class MyDataWCF : ClientBase<IDataWCF>, IDataWCF
    {
        //读写配置文档
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Builds the binding the constructor passes to ClientBase: basic HTTP, streamed transfer,
        /// the largest message size an int allows and ten-minute send and receive timeouts.
        /// </summary>
        public static System.ServiceModel.Channels.Binding GetBind()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.TransferMode = System.ServiceModel.TransferMode.Streamed;

            binding.SendTimeout = new TimeSpan(0,10,0);//10分钟
            binding.ReceiveTimeout = new TimeSpan(0,10,0);//10分钟
            return binding;
        }

        /// <summary>
        /// Reads a saved connection string from an INI file in the application base directory,
        /// shows the IxmeVioDB dialog, opens the database and publishes its operator in
        /// Global.Database. Global.Database is cleared first, so a rejected or failed attempt
        /// leaves it null and returns false.
        /// </summary>
        public static bool OpenDataBase(Control parent)
        {
            string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\wcf4qreport.ini";
            // BaseDirectory normally ends with a separator, so for a base of dir\ the
            // concatenation gives dir\\wcf4qreport.ini and this collapses it to
            // dir\wcf4qreport.ini.
            filepath = filepath.Replace("\\\\", "\\");

            StringBuilder buffer = new StringBuilder(1024);
            GetPrivateProfileString("set", "conn", "", buffer, 1024, filepath);
            string connstr=buffer.ToString();

            Global.Database = null;
            IxmeVioDB db=new IxmeVioDB();
            // Only a non-empty stored value replaces the connection string the new IxmeVioDB
            // starts with; a missing key reads back as empty.
            if (!(String.IsNullOrEmpty(connstr)))
                db.ConnStr=connstr;
            // Passes the parent's window handle, or 0 when there is none; a false result returns
            // before anything is opened.
            if (!db.PopupDlg(parent == null ? 0 : (int)parent.Handle))
                return false;

            try
            {
                db.Open();
                Global.Database=db.Operate;
                // Written only after Open succeeds, so a string that fails to open is never saved.
                WritePrivateProfileString("set", "conn", db.ConnStr, filepath);
            }
            catch (Exception ex)
            {
                string msg = string.Format("[{0}]打开数据源失败\n{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ex.Message);
                System.Console.WriteLine(msg);
                return false;
            }
            return true;
        }

        public MyDataWCF()
            : base(MyDataWCF.GetBind(), Global.epAddress)
        {
        }

        //客户端调用时不带线程的同步上下文(显示过窗口的线程有WinForms的上下文,Mono的WCF客户端在其中等不到回答),用完放回
        private class NoSyncContext : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the current context is
            /// captured before it is cleared and Dispose can put it back.
            /// </summary>
            SynchronizationContext __context = SynchronizationContext.Current;
            public NoSyncContext() { SynchronizationContext.SetSynchronizationContext(null); }
            public void Dispose() { SynchronizationContext.SetSynchronizationContext(__context); }
        }

        /// <summary>
        /// Locally, copies the ArrayList of names from Global.Database into a typed list; an empty
        /// list, never null, comes back when no database is open or the lookup throws.
        /// </summary>
        public List<string> GetTableNames(out string strError)
        {
            if (Global.IsWorkAsClient)
                using (new NoSyncContext()) return base.Channel.GetTableNames(out strError);
            strError = string.Empty;
            List<string> names = new List<string>();
            if (Global.Database == null)
                return names;

            ArrayList tnames=null;
            try
            {
                tnames=Global.Database.getTableNameForDataBase();
            }
            catch (Exception ex)
            {
                string msg = string.Format("[{0}]读取表信息失败\n{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ex.Message);
                System.Console.WriteLine(msg);
                strError = ex.Message;
            }

            if (tnames == null)
                return names;
            foreach (string item in tnames)
                names.Add(item);
            return names;
        }

        //执行sql语句，返回DataSet
        public DataSet Execute(string sql,out string strError)
        {
            if (Global.IsWorkAsClient)
                using (new NoSyncContext()) return base.Channel.Execute(sql,out strError);
            strError = string.Empty;
            // Null comes back both with no database open, with an empty strError, and on failure,
            // with the message, so callers must check strError to tell them apart.
            if (Global.Database == null)
                return null;
            try
            {
                DataSet dataset = Global.Database.ExeReturnDataSet(sql);
                string msg = string.Format("[{0}]ok:{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sql);
                System.Console.WriteLine(msg);
                return dataset;
            }
            catch (Exception ex)
            {
                string msg = string.Format("[{0}]Error:{1}\n{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),sql, ex.Message);
                System.Console.WriteLine(msg);
                strError = ex.Message;
            }
            return null;
        }

        public void ExecuteNonQuery(string sql,out string strError)
        {
            if (Global.IsWorkAsClient)
            {
                using (new NoSyncContext()) base.Channel.ExecuteNonQuery(sql,out strError);
                return;
            }
            strError = string.Empty;
            // With no database open the statement is dropped silently and strError stays empty.
            if (Global.Database == null)
                return;
            try
            {
                Global.Database.ExecuteNonQuery(sql);
                string msg = string.Format("[{0}]ok:{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sql);
                System.Console.WriteLine(msg);
            }
            catch (Exception ex)
            {
                string msg = string.Format("[{0}]Error:{1}\n{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sql, ex.Message);
                System.Console.WriteLine(msg);
                strError = ex.Message;
            }
        }

        public bool IsOracle()
        {
            if (Global.IsWorkAsClient)
            {
                using (new NoSyncContext()) return base.Channel.IsOracle();
            }
            else
            {
                if (Global.Database == null)
                    return false;
                // Exact, case-sensitive comparison of the provider type name.
                return Global.Database.CnnType == "Oracle";
            }
        }

        /// <summary>
        /// Hands the table and SQL text to Global.Database.DataTableUpdate; like ExecuteNonQuery,
        /// it does nothing with no database open.
        /// </summary>
        public void DataTableUpdate(DataTable table, string sql, out string strError)
        {
            if (Global.IsWorkAsClient)
            {
                using (new NoSyncContext()) base.Channel.DataTableUpdate(table, sql, out strError);
                return;
            }
            strError = string.Empty;
            if (Global.Database == null)
                return;
            try
            {
                Global.Database.DataTableUpdate(table, sql);
                string msg = string.Format("[{0}]ok:update {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sql);
                System.Console.WriteLine(msg);
            }
            catch (Exception ex)
            {
                string msg = string.Format("[{0}]Error:update {1}\n{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sql, ex.Message);
                System.Console.WriteLine(msg);
                strError = ex.Message;
            }
        }
    }
}
