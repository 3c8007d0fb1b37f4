/*
 * Wraps one column of a text QTable, holding the table and the position or name it was asked for.
 * Value, Name, Type and Length forward to the table on each access, so they follow its current
 * row. IsKeyColum is always false, and BaseColumnName is the header name itself.
 */
using System;

using IxmeVio.Net.IData;

namespace IxmeVio.Net.Text
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QField : IQField
    {
        private QTable m_rs;
        private object vIndex;

        /// <summary>
        /// Internal, so it is built only from inside this assembly.
        /// </summary>
        internal QField(QTable rs, object index)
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
                // Returns the raw text of the cell. It gives null when the cursor is off the rows,
                // the field is unknown or the line has too few pieces.
                return m_rs.GetCollect(vIndex);
            }
            set
            {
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
                // The text table reports adQBSTR for every field.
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
                return false;
            }
        }

        /// <summary>
        /// Length
        /// </summary>
        public int Length
        {
            get
            {
                // The text table reports 256 for every field.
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
                // Text data has no separate base names, so the header name serves.
                return m_rs.FieldName(vIndex);
            }
        }

        /// <summary>
        /// BaseTableName
        /// </summary>
        public string BaseTableName
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion
    }
}
