/*
 * Holds a read-only, in-memory copy of a ListView behind the IQRecordset cursor interface.
 * ReadFromList stores the column headers as field names, with a lower-cased name-to-index map, and
 * each item's subitem texts as one string row. The single cursor nCurrentLineNo drives EOF, BOF,
 * GetCollect and the Move methods, and fields are found by numeric position or by case-insensitive
 * name. Every column is reported as adQBSTR of length 256, and the editing members either do
 * nothing or throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.List {
    /// <summary>
    /// ListView特殊的内存表
    /// </summary>
    [ComVisible(false)]
    public class QTable : IQRecordset {
        /// <summary>
        /// 从ListView读取数据
        /// </summary>
        public void ReadFromList(ListView list) {
            // Clearing all three collections makes a second read replace the data rather than
            // append to it.
            fieldnames.Clear();
            mapfields.Clear();
            Items.Clear();
            int i = 0;
            String s;
            foreach (System.Windows.Forms.ColumnHeader c in list.Columns) {
                s = c.Text;
                fieldnames.Add(s);
                // With duplicate headers, the later column wins in the map. For example, "Name" at
                // 0 and "NAME" at 3 both map "name" to 3, while fieldnames keeps both entries.
                mapfields[s.ToLower()] = i;
                i++;
            }

            int nCount = list.Items.Count;
            for (i = 0; i < nCount; i++) {
                // Each row's length is the item's SubItems.Count, which can differ from the column
                // count. SubItems[0] is the item's own text.
                String[] item = CopyListViewItemToList(list.Items[i]);
                if (item != null) Items.Add(item);
            }
            // The cursor starts on the first row; for a list with no items, EOF is already true.
            nCurrentLineNo = 0;
        }

        /// <summary>
        /// 复制item
        /// </summary>
        private String[] CopyListViewItemToList(ListViewItem item) {
            if (item == null) return null;
            int itemcount = item.SubItems.Count;
            string[] fields = new string[itemcount];
            for (int i = 0; i < itemcount; i++) {
                ListViewItem.ListViewSubItem si = item.SubItems[i];
                fields[i] = si.Text;
            }
            return fields;
        }
        private List<String[]> Items = new List<String[]>();
        /// <summary>
        /// Valid rows are 0 to Count-1. Below that, BOF is true, and at Count or above, EOF is
        /// true.
        /// </summary>
        private int nCurrentLineNo = 0;
        private List<String> fieldnames = new List<String>();
        private Hashtable mapfields = new Hashtable();

        public QTable(ListView list) {
            ReadFromList(list);
        }

        #region IQRecordset 成员

        public bool EOF {
            get {
                // With 3 rows, three MoveNext calls from the start bring the cursor to 3, and EOF
                // turns true.
                if (nCurrentLineNo >= this.Items.Count) return true;
                return false;
            }
        }

        public int RecordCount {
            get {
                return this.Items.Count;
            }
        }

        public object GetCollect(object vIndex) {
            if (Items == null) return null;
            // Every out-of-range case returns null instead of throwing: a bad cursor, an unknown
            // name, an index beyond the headers, or one beyond this row. For example, a row with 3
            // subitems under 4 headers gives null at index 3.
            if (nCurrentLineNo < 0) return null;
            if (nCurrentLineNo >= Items.Count) return null;
            int index = this.GetFieldIndex(vIndex);
            if (index < 0) return null;
            if (index >= fieldnames.Count) return null;

            String[] ss = Items[nCurrentLineNo];
            if (ss == null) return null;
            if (index >= ss.Length) return null;
            return ss[index];
        }

        public bool BOF {
            get {
                if (nCurrentLineNo < 0) return true;
                return false;
            }
        }

        public void MoveFirst() {
            nCurrentLineNo = 0;
        }

        public IQFields Fields {
            get {
                if (Items == null) return null;
                // Each read returns a new QFields wrapping this table.
                return new QFields(this);
            }
        }

        public long AbsolutePosition {
            get {
                return nCurrentLineNo;
            }
            set {
                // The value is cast to int with no range check, so a bad position only shows up
                // through BOF or EOF.
                this.nCurrentLineNo = (int)value;
            }
        }

        public void MovePrevious() {
            // The Move methods are unchecked: MovePrevious from row 0 gives -1, which makes BOF
            // true.
            nCurrentLineNo--;
        }

        public void SetCollect(object vIndex, object pVal) {
        }

        public void MoveLast() {
            // On an empty table this sets -1, so BOF reports true.
            nCurrentLineNo = Items.Count-1;
        }

        public void MoveNext() {
            nCurrentLineNo++;
        }

        public void AddNew() {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Close() {
            // The cursor is left unchanged, but with no rows, EOF is true for any non-negative
            // position.
            fieldnames.Clear();
            mapfields.Clear();
            Items.Clear();
        }

        public void Delete() {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Update() {
            throw new Exception("The method or operation is not implemented.");
        }

        public void CancelUpdate() {
            throw new Exception("The method or operation is not implemented.");
        }

        public void CheckKeyColums() {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Data.DataTable ToDataTable() {
            return QHelper.RecordsetToDataTable(this);
        }
        #endregion

        #region QTable 成员
        /// <summary>
        /// 根据序号或列名获取索引
        /// </summary>
        private int GetFieldIndex(object vIndex) {
            // Integer types are used directly as positions, with no range check. Any other type is
            // looked up by name through its lower-cased ToString. For example, "Price" is looked
            // up as "price", and a byte 2 is looked up as the name "2".
            if (vIndex == null) return -1;
            if (vIndex is int) return (int)vIndex;
            if (vIndex is long) return (int)(long)vIndex;
            if (vIndex is short) return (int)(short)vIndex;
            object idx = mapfields[vIndex.ToString().ToLower()];
            if (idx == null) return -1;
            return (int)idx;
        }

        internal string FieldName(object vIndex) {
            int idx = GetFieldIndex(vIndex);
            if (idx < 0) return null;
            if (idx >= fieldnames.Count) return null;
            return fieldnames[idx];
        }

        internal IData.IxmeVioTypeEnum FieldType(object vIndex) {
            // Every column is reported as this string type, whatever its contents.
            return IxmeVioTypeEnum.adQBSTR;
        }

        internal int FieldLength(object vIndex) {
            // A fixed length of 256 is reported for every column.
            return 256;
        }

        internal int FieldCount() {
            return fieldnames.Count;
        }

        internal IQField Field(object vIndex) {
            if (Items == null) return null;
            int idx = GetFieldIndex(vIndex);
            if (idx < 0) return null;
            // The QField receives the original vIndex, not the resolved position, and an index
            // past the column count still gets a field.
            return new QField(this, vIndex);
        }

        #endregion
    }
}
