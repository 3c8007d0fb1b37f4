/*
 * Reads delimited text into a read-only, cursor-style recordset. The text comes from a file, or
 * from the string itself when no file by that name exists. The first non-empty line gives the
 * field names, and every later non-empty line is kept as a raw string. GetCollect splits the
 * current line on each read, so values are always strings. Fields are found by position or by
 * case-insensitive name, and the Move methods, EOF and BOF share one row index with no bounds
 * checks.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

using IxmeVio.Net.IData;

namespace IxmeVio.Net.Text
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class QTable : IQRecordset
    {
        private int nCurrentLineNo = 0;

        private System.Collections.Generic.List<string> fieldnames =
            new System.Collections.Generic.List<string>();

        /// <summary>
        /// Default delimiters; the constructor replaces them with its split argument. Each
        /// character splits on its own.
        /// </summary>
        private char[] m_split = new char[] { ',', ';', '\t' };

        private System.Collections.Hashtable mapfields = new System.Collections.Hashtable();

        private System.Collections.Generic.List<string> rows = new System.Collections.Generic.List<string>();

        public QTable(string file,char[] split)
        {
            this.nCurrentLineNo = 0;
            this.m_split = split;

            // A path that does not exist is treated as the text itself. For example, "a,b\r\n1,2"
            // gives the fields a and b and one row "1,2". The empty piece between "\r" and "\n" is
            // dropped by AddLine.
            if (!File.Exists(file))
            {
                string[] slines = file.Split("\r\n".ToCharArray());
                foreach (string line in slines)
                {
                    AddLine(line);
                }
            }
            else
            {
                FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs, Encoding.Default);
                string strLine = sr.ReadLine();
                while (strLine != null)
                {
                    if (!string.IsNullOrEmpty(strLine))
                    {
                        AddLine(strLine);
                    }

                    strLine = sr.ReadLine();
                }
                // Closing the reader also closes fs.
                sr.Close();
            }
        }

        private void AddLine(string strLine)
        {
            // Empty lines never become headers or rows.
            if (string.IsNullOrEmpty(strLine)) return;

            if (strLine.Length == 1 && (strLine[0] == '\r' || strLine[0] == '\n')) return;

            // The first line to arrive is the header and never becomes a data row.
            if (fieldnames.Count == 0)
            {
                string[] sfields = strLine.Split(this.m_split);
                foreach (string sfield in sfields)
                {
                    // Empty header names are kept, so every name stays at its data column. For
                    // example, "a,,b" gives the fields a, "" and b at positions 0, 1 and 2.
                    fieldnames.Add(sfield);
                }

                int ncount = fieldnames.Count;
                for (int i = 0; i < ncount; i++)
                {
                    // Names that repeat, ignoring case, map to their last position.
                    this.mapfields[fieldnames[i].ToLower()] = i;
                }
            }
            else
            {
                rows.Add(strLine);
            }
        }

        #region IQRecordset

        /// <summary>
        /// EOF
        /// </summary>
        public bool EOF
        {
            get
            {
                // True once the cursor reaches the row count, so a header-only text is at EOF from
                // the start.
                if (!(nCurrentLineNo < rows.Count)) return true;

                return false;
            }
        }

        /// <summary>
        /// RecordCount
        /// </summary>
        public int RecordCount
        {
            get
            {
                return rows.Count;
            }
        }

        /// <summary>
        /// GetCollect
        /// 0-based
        /// </summary>
        /// <param name="vIndex"></param>
        /// <returns></returns>
        public object GetCollect(object vIndex)
        {
            if (rows == null) return null;
            if (nCurrentLineNo < 0) return null;
            if (!(nCurrentLineNo < rows.Count)) return null;

            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            if (!(nIndex < fieldnames.Count)) return null;

            string line = rows[nCurrentLineNo];
            // Values are cut at every delimiter character, with no quoting. For example, with ","
            // and ";" as delimiters, "x;y,z" gives x, y and z.
            string[] sfields = line.Split(this.m_split);
            
            // A line with fewer pieces than headers gives null for the missing fields.
            if (!(nIndex < sfields.Length)) return null;
            
            return sfields[nIndex];
        }

        /// <summary>
        /// BOF
        /// </summary>
        public bool BOF
        {
            get
            {
                if (nCurrentLineNo < 0) return true;

                return false;
            }
        }

        /// <summary>
        /// MoveFirst
        /// </summary>
        public void MoveFirst()
        {
            nCurrentLineNo = 0;
        }

        /// <summary>
        /// Fields
        /// </summary>
        public IQFields Fields
        {
            get
            {
                // Each call builds a new QFields over this table.
                return new QFields(this);
            }
        }

        /// <summary>
        /// AbsolutePosition
        /// 0-based
        /// </summary>
        public long AbsolutePosition
        {
            get
            {
                return nCurrentLineNo;
            }
            set
            {
                nCurrentLineNo = (int)value;
            }
        }

        /// <summary>
        /// MovePrevious
        /// </summary>
        public void MovePrevious()
        {
            nCurrentLineNo--;
        }

        /// <summary>
        /// SetCollect
        /// 0-based
        /// </summary>
        /// <param name="vIndex"></param>
        /// <param name="pVal"></param>
        public void SetCollect(object vIndex, object pVal)
        {
        }

        /// <summary>
        /// MoveLast
        /// </summary>
        public void MoveLast()
        {
            // With no data rows this gives -1, which makes BOF true.
            nCurrentLineNo = rows.Count - 1;
        }

        /// <summary>
        /// MoveNext
        /// </summary>
        public void MoveNext()
        {
            nCurrentLineNo++;
        }

        /// <summary>
        /// AddNew
        /// </summary>
        public void AddNew()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Delete
        /// </summary>
        public void Delete()
        {
        }

        /// <summary>
        /// Update
        /// </summary>
        public void Update()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// CancelUpdate
        /// </summary>
        public void CancelUpdate()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// CheckKeyColums
        /// </summary>
        public void CheckKeyColums()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// ToDataTable
        /// 展开再折叠
        /// </summary>
        /// <returns></returns>
        public DataTable ToDataTable()
        {
            return QHelper.RecordsetToDataTable(this);
        }

        #endregion

        #region Internal funcs, maps and etc.

        private int GetFieldIndex(object vIndex)
        {
            if (vIndex == null) return -1;

            // Integers are taken as positions without a range check; callers check the bound.
            if (vIndex is int) return (int)vIndex;
            if (vIndex is long) return (int)(long)vIndex;
            if (vIndex is short) return (int)(short)vIndex;

            // A string such as "1" is looked up as a name, not a position. An unknown name gives
            // -1.
            object o = mapfields[vIndex.ToString().ToLower()];
            if (o == null) return -1;

            return (int)o;
        }

        internal string FieldName(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            if (!(nIndex < fieldnames.Count)) return null;

            return fieldnames[nIndex];
        }

        internal IxmeVioTypeEnum FieldType(object vIndex)
        {
            return IxmeVioTypeEnum.adQBSTR;
        }

        internal int FieldLength(object vIndex)
        {
            return 256;
        }

        internal int FieldCount()
        {
            return fieldnames.Count;
        }

        internal IQField Field(object vIndex)
        {
            int nIndex = GetFieldIndex(vIndex);
            if (nIndex < 0) return null;

            // The QField keeps vIndex as given, and a numeric index is not bounds-checked here.
            return new QField(this, vIndex);
        }

        #endregion
    }
}
