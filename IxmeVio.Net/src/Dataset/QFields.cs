/*
 * Exposes a QTable's field count and indexed fields by forwarding each call to the wrapped table,
 * keeping no state of its own.
 */
using System.Runtime.InteropServices;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.Dataset
{
    [ComVisible(false)]
    public class QFields : IQFields
    {
        private QTable m_rs = null;
        public QFields(QTable rs)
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

        public IQField this[object vIndex]
        {
            get
            {
                return m_rs.Field(vIndex);
            }
        }

    }
}
