/*
 * Declares the WCF service contract for remote data access: listing tables, running queries and
 * statements, checking for Oracle and updating a table; every operation except IsOracle reports
 * errors through an out string.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Data;

namespace IxmeVio.Net.Wcf
{
    [ComVisible(false)]
    [ServiceContract]
    public interface IDataWCF
    {
        [OperationContract]
        List<string> GetTableNames(out string strError);
        [OperationContract]
        DataSet Execute(string sql,out string strError);
        [OperationContract]
        void ExecuteNonQuery(string sql,out string strError);
        [OperationContract]
        bool IsOracle();
        [OperationContract]
        void DataTableUpdate(DataTable table, string sql, out string strError);
    }
}
