/*
 * Exposes a QTable's fields as an IQFields collection. Count and the indexer simply pass through
 * to that table's FieldCount and Field.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using IxmeVio.Net.IData;
using System.Runtime.InteropServices;
namespace IxmeVio.Net.Text
{
    [ComVisible(false)]
    public class QFields :global::IxmeVio.Net.IData.IQFields
    {

        private QTable m_rs;
        internal QFields(QTable rs)
        {
            m_rs = rs;
        }
        #region IQFields 成员

        public int Count
        {
            get { return m_rs.FieldCount(); }
        }

        public IQField this[object vIndex]
        {
            // Passes vIndex to the table's Field method unchanged, whatever type it is.
            get { return m_rs.Field(vIndex); }
        }

        #endregion
    }
}
