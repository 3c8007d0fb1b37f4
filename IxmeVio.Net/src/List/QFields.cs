/*
 * Exposes a ListView-backed QTable's columns as a field collection, forwarding each count and
 * lookup to the table rather than copying it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.List
{
    [ComVisible(false)]
    public class QFields : IQFields
    {
        private QTable m_rs=null;
        internal QFields(QTable rs)
        {
            m_rs = rs;
        }
        public int Count
        {
            get 
            {
                return m_rs.FieldCount();
            }
        }

        public global::IxmeVio.Net.IData.IQField this[object  vIndex]
        {
            get 
            {
                // Takes an integer position or case-insensitive column name; unknown names and
                // negative positions give null.
                return m_rs.Field(vIndex);
            }
        }
    }
}
