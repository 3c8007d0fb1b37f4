/*
 * Bridges the IQConnection and IQRecordset data interfaces with ADO.NET. It builds connections
 * over a list or a list control, copies every table a connection reports into a DataSet, and
 * copies one recordset into a DataTable. It also maps field types between IxmeVioTypeEnum and .NET
 * types. ConnToDataset drives RecordsetToDataTable, which uses GetFieldType to type each column,
 * so the two type maps decide the column types of every table produced here.
 */
using System;
using System.Collections;
using System.Data;

namespace IxmeVio.Net.IData
{
    /// <summary>
    /// 数据源的公共帮助函数：创建连接，把连接和记录集转换成 DataSet / DataTable，类型对照。
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QHelper
    {
        /// <summary>
        /// IList 对象的数据连接
        /// </summary>
        public static IQConnection ConnFromList(IList list)
        {
            return new Net.Dataset.IxmeVio(list);
        }

        /// <summary>
        /// ListView 的数据连接；调用者随后把 ListView 的窗口句柄写入 ConnStr。
        /// </summary>
        public static IQConnection CreateListControlConnection()
        {
            return new Net.List.IxmeVio();
        }

        /// <summary>
        /// 每个表按 "select * from 表名" 读出，表名为 DataTable 的名字。
        /// </summary>
        public static DataSet ConnToDataset(IQConnection conn)
        {
            DataSet set = new DataSet();
            int c = conn.TableCount;
            for (int i = 0; i < c; i++)
            {
                string name = conn.GetTableName(i);
                // DataOperateOleDb lists a view as "name(View)".
                if (name.EndsWith("(View)")) name = name.Substring(0, name.Length - 6);
                IQRecordset rs = conn.Execute("select * from " + name);
                // A table whose query yields no recordset is left out of the DataSet rather than
                // added empty, so the DataSet can hold fewer tables than TableCount.
                if (rs == null) continue;
                DataTable dt = RecordsetToDataTable(rs);
                dt.TableName = name;
                set.Tables.Add(dt);
            }
            return set;
        }

        /// <summary>
        /// 从第一行读到最后一行，读完后回到原来的位置。
        /// </summary>
        public static DataTable RecordsetToDataTable(IQRecordset rs)
        {
            DataTable dt = new DataTable();
            IQFields fields = rs.Fields;
            int c = fields.Count;
            for (int i = 0; i < c; i++)
            {
                IQField f = fields[i];
                dt.Columns.Add(f.Name, GetFieldType(f));
            }
            // The cursor position is saved because the copy loop walks the recordset from
            // MoveFirst to EOF; restoring it afterwards lets the caller keep using the recordset
            // where it was.
            long pos = rs.AbsolutePosition;
            for (rs.MoveFirst(); !rs.EOF; rs.MoveNext())
            {
                object[] values = new object[c];
                for (int i = 0; i < c; i++)
                    values[i] = rs.GetCollect(i) ?? DBNull.Value;
                dt.Rows.Add(values);
            }
            rs.AbsolutePosition = pos;
            return dt;
        }

        /// <summary>
        /// Maps a .NET type to a field type. All signed and unsigned integer widths become
        /// adQInteger, float, double and decimal become adQDouble, byte and sbyte become adQChar,
        /// and byte[] becomes adQBinary. Anything else, including string, char and Guid, falls back
        /// to adQBSTR.
        /// </summary>
        public static IxmeVioTypeEnum QFieldTypeFromNetType(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return IxmeVioTypeEnum.adQInteger;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return IxmeVioTypeEnum.adQDouble;
                case TypeCode.Boolean:
                    return IxmeVioTypeEnum.adQBoolean;
                case TypeCode.DateTime:
                    return IxmeVioTypeEnum.adQDate;
                case TypeCode.Byte:
                case TypeCode.SByte:
                    return IxmeVioTypeEnum.adQChar;
            }
            if (t == typeof(byte[])) return IxmeVioTypeEnum.adQBinary;
            return IxmeVioTypeEnum.adQBSTR;
        }

        /// <summary>
        /// Works in the opposite direction, but it is not an exact inverse: a long maps to
        /// adQInteger and back to int, and a decimal maps to adQDouble and back to double. Any
        /// field type not listed becomes string.
        /// </summary>
        public static Type GetFieldType(IQField f)
        {
            switch (f.Type)
            {
                case IxmeVioTypeEnum.adQInteger: return typeof(int);
                case IxmeVioTypeEnum.adQDouble: return typeof(double);
                case IxmeVioTypeEnum.adQBoolean: return typeof(bool);
                case IxmeVioTypeEnum.adQDate: return typeof(DateTime);
                case IxmeVioTypeEnum.adQChar: return typeof(byte);
                case IxmeVioTypeEnum.adQBinary: return typeof(byte[]);
            }
            return typeof(string);
        }
    }
}
