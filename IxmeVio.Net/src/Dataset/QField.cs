/*
 * Wraps one column of a Dataset QTable, keeping only the table and the position or name it was
 * asked for. Every property forwards to the table on each access. Value therefore reads or writes
 * the cell at the table's current row, and a field follows the cursor as the table moves.
 */
using System;

using IxmeVio.Net.IData;

namespace IxmeVio.Net.Dataset
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QField : IQField
    {
        private QTable m_rs;
        /// <summary>
        /// Kept unresolved, so a name is looked up again, ignoring case, on every call.
        /// </summary>
        private object vIndex;

        public QField(QTable rs,object index)
        {
            m_rs = rs;
            vIndex = index;
        }

        #region IQField
        /// <summary>
        /// Value
        /// </summary>
        public object Value
        {
            get
            {
                return m_rs.GetCollect(vIndex);
            }
            set
            {
                // After AddNew this writes into the staged new row; otherwise it writes into the
                // current row.
                m_rs.SetCollect(vIndex, value);
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return m_rs.FieldName(vIndex);
            }
        }

        /// <summary>
        /// Type
        /// </summary>
        public IxmeVioTypeEnum Type
        {
            get
            {
                return m_rs.FieldType(vIndex);
            }
        }

        /// <summary>
        /// IsKeyColum
        /// </summary>
        public bool IsKeyColum
        {
            get
            {
                return m_rs.FieldIsKey(vIndex);
            }
        }

        /// <summary>
        /// Length
        /// </summary>
        public int Length
        {
            get
            {
                return m_rs.FieldLength(vIndex);
            }
        }

        /// <summary>
        /// BaseColumnName
        /// </summary>
        public string BaseColumnName
        {
            get
            {
                return m_rs.FieldBasicName(vIndex);
            }
        }

        /// <summary>
        /// BaseTableName
        /// </summary>
        public string BaseTableName
        {
            get
            {
                // Falls back to the table name derived from the SQL when no schema data exists.
                return m_rs.TableBasicName(vIndex);
            }
        }

        #endregion
    }
}
