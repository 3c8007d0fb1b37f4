/*
 * Runs SQL text against a database through provider-specific connection, command and adapter
 * objects that subclasses create. It offers a non-query call, a scalar read as a string, a DataSet
 * load with a trimmed schema table, and a DataTable write-back. Every method reuses __cnn when it
 * is set; otherwise it opens a fresh connection from NewConnection and closes and disposes it
 * before returning. The load and write-back methods catch errors, close any connection they
 * opened, and then throw a plain Exception that carries only the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Dataset
{
    [ComVisible(false)]
    public abstract class IDataOperate
    {
        protected string _strCnn;
        /// <summary>
        /// Shared connection: when non-null, every method runs on it and leaves it open; when null,
        /// each call opens and disposes its own connection.
        /// </summary>
        protected DbConnection __cnn = null;
        public string ConnString
        {
            set { _strCnn = value; }
            get { return _strCnn; }
        }
        public abstract string CnnType { get; }
        public abstract ArrayList getTableNameForDataBase();
        protected abstract DbDataAdapter NewDbDataAdapter(string sql, DbConnection cnn);
        /// <summary>
        /// Returns a command builder for the given adapter; DataTableUpdate calls it right after
        /// creating the adapter from the select SQL.
        /// </summary>
        protected abstract DbCommandBuilder NewDbDataAdapter(DbDataAdapter da);
        protected abstract DbCommand NewDbCommand();
        protected abstract DbConnection NewConnection();


        public int ExecuteNonQuery(string strSql)
        {

            DbConnection cnn = this.__cnn;
            if (cnn == null)
            {
                cnn = this.NewConnection();
                cnn.Open();
            }
            try
            {
                DbCommand myCmd = this.NewDbCommand();
                myCmd.Connection = cnn;
                myCmd.CommandText = strSql;
                return myCmd.ExecuteNonQuery();
            }
            finally
            {
                // Only the connection this call opened is closed; a shared __cnn stays open for
                // the caller.
                if (this.__cnn == null)
                {
                    cnn.Close();
                    cnn.Dispose();
                }
            }
        }
        /// <summary>
        /// 返回第一张表
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public DataTable ExeReturnDataTable(string strSql)
        {
            DataSet ds = ExeReturnDataSet(strSql);
            // Gives null when the DataSet has no tables; otherwise it gives the data table
            // "MyTable", never the schema table.
            if (ds.Tables.Count < 1) return null;
            return ds.Tables[0];
        }

        /// <summary>
        /// 返回包含架构数据的DataSet,第一张表为数据表，第二张表为字段表
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public DataSet ExeReturnDataSet(string strSql)
        {
            DbConnection cnn = this.__cnn;
            if (cnn == null)
            {
                cnn = this.NewConnection();
                cnn.Open();
            }
            // Holds the caught error message; a non-empty value means failure and triggers the
            // rethrow after cleanup.
            string strReturn = string.Empty;
            DataSet myDataSet = new DataSet();
            try
            {
                DbCommand myCmd = this.NewDbCommand();
                myCmd.Connection = cnn;
                myCmd.CommandText = strSql;
                DbDataReader myDataReader = myCmd.ExecuteReader();
                DataTable dt1 = myDataSet.Tables.Add("MyTable");
                int v = myDataReader.FieldCount;
                DataTable schema = myDataReader.GetSchemaTable();
                List<string> lColumnName = new List<string>();
                Hashtable htColumnName = new Hashtable();
                for (int i = 0; i < v; i++)
                {
                    string fn = myDataReader.GetName(i);
                    System.Type dc = myDataReader.GetFieldType(i);
                    System.Data.DataColumn dcn = new DataColumn(fn, dc);
                    // ColumnSize is read from the schema row with the same ordinal; only positive
                    // int sizes on string columns become MaxLength, e.g. a size of 50 limits the
                    // column to 50 characters.
                    object size = schema.Rows[i]["ColumnSize"];
                    if (dc == typeof(string) && size is int && (int)size > 0) dcn.MaxLength = (int)size;
                    // A duplicate column name makes Columns.Add throw and the catch skips it, so
                    // for SELECT a, a only ordinal 0 is loaded into column a.
                    try
                    {
                        dt1.Columns.Add(dcn);
                        htColumnName[fn] = i;
                        lColumnName.Add(fn);
                    }
                    catch { }
                }

                while (myDataReader.Read())
                {
                    // Each row is filled by name from the ordinal recorded for that column, so
                    // skipped duplicate columns are never read.
                    DataRow dr = dt1.Rows.Add();
                    foreach (string s in lColumnName)
                    {
                        int i = Convert.ToInt32(htColumnName[s]);
                        dr[s] = myDataReader[i];
                    }
                }
                // Marks the loaded rows Unchanged so a later DataTableUpdate does not treat them
                // as inserts.
                dt1.AcceptChanges();
                myDataReader.Close();
                // The SQL runs a second time with KeyInfo so the schema table reports IsKey and
                // base table and column names; SingleRow limits what this pass returns.
                myDataReader = myCmd.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SingleRow);
                DataTable dt = myDataReader.GetSchemaTable();
                if (dt != null)
                {
                    dt.TableName = "SchemaTable";
                    myDataSet.Tables.Add(dt);
                    string s = ",ColumnName,IsKey,BaseColumnName,BaseTableName,";
                    v = dt.Columns.Count;
                    // Iterates backwards so that removing a column does not shift the ones still
                    // to be checked; columns whose name is found in the comma list are kept.
                    for (int i = v - 1; i >= 0; i--)
                    {
                        DataColumn dc = dt.Columns[i];
                        if (s.IndexOf(dc.ColumnName) < 0)
                        {
                            dt.Columns.Remove(dc);
                        }
                    }
                }
                myDataReader.Close();
            }
            catch (Exception ex)
            {
                strReturn = ex.Message;
            }
            // Cleanup runs after the catch, so an owned connection is closed whether or not the
            // load failed.
            if (this.__cnn == null)
            {
                cnn.Close();
                cnn.Dispose();
            }
            if (!string.IsNullOrEmpty(strReturn))
            {
                // Only the message survives; the original exception type and stack trace are not
                // carried.
                throw new Exception(strReturn);
            }
            return myDataSet;
        }
        public string ExeReturnValue(string strSql)
        {

            string strValue = null;
            DbConnection cnn = this.__cnn;
            if (cnn == null)
            {
                cnn = this.NewConnection();
                cnn.Open();
            }
            try
            {
                DbCommand myCmd = this.NewDbCommand();
                myCmd.Connection = cnn;
                myCmd.CommandText = strSql;
                // Null when the query yields no value; a DBNull result becomes an empty string.
                strValue = myCmd.ExecuteScalar()?.ToString();
            }
            finally
            {
                if (this.__cnn == null)
                {
                    cnn.Close();
                    cnn.Dispose();
                }
            }
            return strValue;
        }

        public bool DataTableUpdate(DataTable tb, string sql)
        {
            DbConnection cnn = this.__cnn;
            if (cnn == null)
            {
                cnn = this.NewConnection();
                cnn.Open();
            }
            string strReturn = string.Empty;
            try
            {
                // Update applies the added, modified and deleted rows of tb through this adapter,
                // which is built from sql, together with the builder made for it.
                DbDataAdapter da = this.NewDbDataAdapter(sql, cnn);
                DbCommandBuilder cb = this.NewDbDataAdapter(da);
                da.Update(tb);
            }
            catch (Exception e)
            {
                strReturn = e.Message;
            }
            if (this.__cnn == null)
            {
                cnn.Close();
                cnn.Dispose();
            }
            if (!string.IsNullOrEmpty(strReturn))
            {
                throw new Exception(strReturn);
            }
            // Failure is reported only by exception, so any value this returns is true.
            return true;
        }

    }
}
