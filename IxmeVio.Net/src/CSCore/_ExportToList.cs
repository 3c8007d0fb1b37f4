/*
 * Fills a WinForms ListView from a report template. The public ExportToListView overloads differ
 * only in their data source: each wraps its source (database connection, text, another ListView,
 * DataSet, IList or a list control handle) and ends at the IQConnection overload, which loads the
 * template XML. The IExport overload finds the template's top and body parts and creates view
 * columns from the header when the view has none. ExportToListViewItems then runs the report into
 * a DataTable and adds one item per row, matching data columns to view columns by name, with
 * optional image indexes and per-item tag dictionaries.
 */
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;

namespace IxmeVio.Net.CSCore
{
    [System.Runtime.InteropServices.ComVisible(false)]
public class _ExportToList
    {
        /// <summary>
        /// Returns the first field of the part whose left position equals leftpos exactly, or null
        /// for a null part or no match; used to find the body field under a header field so its
        /// alignment can be copied.
        /// </summary>
        static private IField FindByLeft(IPart part, int leftpos)
        {
            if (part == null) return null;
            int c = part.FieldCount;
            for (int i = 0; i < c; i++)
            {
                IField f = part.GetField(i);
                if (f.PositionLeft == leftpos)
                    return f;
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the first column whose header text equals text, case-sensitively,
        /// or -1; a repeated header text only ever resolves to its first column.
        /// </summary>
        static private int FindListColum(ListView view, string text)
        {
            int c = view.Columns.Count;
            for (int i = 0; i < c; i++)
            {
                ColumnHeader colH = view.Columns[i];
                if (colH.Text == text)
                    return i;
            }
            return -1;
        }

        //以下是与导出到ListView相关代码.
        #region ExportToListView
        static public bool ExportToListView(DbConnection conn, string xml, _ReportParam param, ListView view)
        {
            // Wraps the source and passes it on with the same template, parameters and view; the
            // overloads below repeat this pattern for other sources, and each three-argument form
            // passes a null param.
            IxmeVio.Net.Dataset.IxmeVioDB dd = new IxmeVio.Net.Dataset.IxmeVioDB(conn);
            return ExportToListView(dd, xml, param, view);
        }
        static public bool ExportToListView(DbConnection conn, string xml, ListView view)
        {
            return ExportToListView(conn, xml, null, view);
        }

        static public bool ExportToListView(SqlConnection conn, string xml, _ReportParam param, ListView view)
        {
            IxmeVio.Net.Dataset.IxmeVioDB dd = new IxmeVio.Net.Dataset.IxmeVioDB(conn);
            return ExportToListView(dd, xml, param, view);
        }
        static public bool ExportToListView(SqlConnection conn, string xml, ListView view)
        {
            return ExportToListView(conn, xml, null, view);
        }

        static public bool ExportToListView(OleDbConnection conn, string xml, _ReportParam param, ListView view)
        {
            IxmeVio.Net.Dataset.IxmeVioDB dd = new IxmeVio.Net.Dataset.IxmeVioDB(conn);
            return ExportToListView(dd, xml, param, view);
        }
        static public bool ExportToListView(OleDbConnection conn, string xml, ListView view)
        {
            return ExportToListView(conn, xml, null, view);
        }

        static public bool ExportToListView(string data, string xml, _ReportParam param, ListView view)
        {
            return ExportToListView(new IxmeVio.Net.Text.IxmeVio(data), xml, param, view);
        }
        static public bool ExportToListView(string data, string xml, ListView view)
        {
            return ExportToListView(data, xml, null, view);
        }

        static public bool ExportToListView(ListView list, string xml, _ReportParam param, ListView view)
        {
            return ExportToListView(new IxmeVio.Net.List.IxmeVio(list), xml, param, view);
        }
        static public bool ExportToListView(ListView list, string xml, ListView view)
        {
            return ExportToListView(list, xml, null, view);
        }

        static public bool ExportToListView(DataSet set, string xml, _ReportParam param, ListView view)
        {
            return ExportToListView(new IxmeVio.Net.Dataset.IxmeVio(set), xml, param, view);
        }
        static public bool ExportToListView(DataSet set, string xml, ListView view)
        {
            return ExportToListView(set, xml, null, view);
        }

        static public bool ExportToListView(System.Collections.IList list, string xml, ListView view)
        {
            return ExportToListView(IxmeVio.Net.IData.QHelper.ConnFromList(list), xml, null, view);
        }
        static public bool ExportToListView(System.Collections.IList list, string xml, _ReportParam param, ListView view)
        {
            return ExportToListView(IxmeVio.Net.IData.QHelper.ConnFromList(list), xml, param, view);
        }

        static public bool ExportToListView(IntPtr listhandle, string xml, _ReportParam param, ListView view)
        {
            IQConnection conn = IxmeVio.Net.IData.QHelper.CreateListControlConnection();
            // The handle reaches the list control connection as its decimal text in ConnStr.
            conn.ConnStr = listhandle.ToString();
            return ExportToListView(conn, xml, param, view);
        }

        static public bool ExportToListView(IntPtr listhandle, string xml, ListView view)
        {
            IQConnection conn = IxmeVio.Net.IData.QHelper.CreateListControlConnection();
            conn.ConnStr = listhandle.ToString();
            return ExportToListView(conn, xml, null, view);
        }

        static public bool ExportToListView(string xml, ListView view)
        {
            // The cast picks the IQConnection overload; a bare null would fit several overloads
            // and the call would not compile.
            return ExportToListView((IQConnection)null, xml, null, view);
        }

        static public bool ExportToListView(IQConnection conn, string xml, _ReportParam param, ListView view)
        {
            // Returns false for a null view or an unreadable template; otherwise the result comes
            // from the IExport overload.
            if (view == null) return false;
            IExport oReport = IxmeVio.Net.Report.QHelper.CreateExportClass();
            if (oReport.ReadTemplateXML(xml) == false) return false;
            return ExportToListView(conn, oReport, param, view);
        }

        /// <summary>
        /// Needs both a top part and a body part, else returns false; if several parts share a
        /// position, the last one found is used. Once both parts are found it returns true, and the
        /// result of ExportToListViewItems is not passed on.
        /// </summary>
        static public bool ExportToListView(
            IxmeVio.Net.IData.IQConnection conn, 
            IExport oReport, 
            _ReportParam param,
            ListView view)
        {
            if (view == null) return false;
            /*这里的方法还是根据模板定义的字段.因此只支持只包含表头和表体的模板*/
            IxmeVio.Net.Report.IExport1 export1 = oReport.Export1;
            int nCount = export1.PartCount;
            IPart partTop = null;
            IPart partBody = null;
            for (int i = 0; i < nCount; i++)
            {
                IPart part = export1.GetPart(i);
                if (part.Position == enumQPartPosition.enumQPosTop) partTop = part;
                if (part.Position == enumQPartPosition.enumQPosBody) partBody = part;
            }
            if (partTop == null) return false;
            if (partBody == null) return false;

            //如果ListView没有栏标题,则根据模板定义栏标题.
            if (view.Columns.Count == 0)
            {
                int nc = partTop.FieldCount;
                for (int i = 0; i < nc; i++)
                {
                    IField f = partTop.GetField(i);
                    // Width is the field's pixel span, right minus left; a field from 100 to 103
                    // is under 5 pixels and gets no column.
                    int width = export1.GetFieldRightInPiex(f) - export1.GetFieldLeftInPiex(f);
                    if (width < 5) continue;
                    ColumnHeader col = new ColumnHeader(f.Text);
                    col.Text = f.Text;
                    col.Width = width;
                    view.Columns.Add(col);
                    // Alignment comes from the body field starting at exactly the same left
                    // position; with no such field the column is still added and keeps the default
                    // alignment.
                    IField body_field = FindByLeft(partBody, f.PositionLeft);
                    if (body_field == null) continue;
                    if (body_field.Align == enumQFieldAglin.enumQAglinRight)
                        col.TextAlign = HorizontalAlignment.Right;
                    if (body_field.Align == enumQFieldAglin.enumQAglinCenter)
                        col.TextAlign = HorizontalAlignment.Center;
                    if (body_field.Align == enumQFieldAglin.enumQAglinLeft)
                        col.TextAlign = HorizontalAlignment.Left;
                }
            }
            // A view that already had columns keeps them untouched, so their header texts alone
            // decide which data columns are shown.
            ExportToListViewItems(conn, oReport, param, view, view.Items);
            return true;
        }


        /// <summary>
        /// Runs the report into a DataTable and appends one item per row; returns false without
        /// adding anything when the table is null or no data column name equals a view header. Item
        /// text and subitems follow view column order, not data column order.
        /// </summary>
        static private bool ExportToListViewItems(
            IQConnection conn, 
            IExport oReport, 
            _ReportParam param, 
            ListView view, 
            ListView.ListViewItemCollection items)
        {
            System.Data.DataTable dt = _ExportToMemory.ExportToDataTable(conn, oReport, param);
            if (dt == null) return false;
            //遍历dt里面的name已经存在于ListView里面的列.全部放到栏位集合里面.
            List<int> colSet = new List<int>();
            int dtcolCount = dt.Columns.Count;
            int viewcolCount = view.Columns.Count;
            // The data column under each view column, matched by name; -1 where none matches.
            int[] viewCols = new int[viewcolCount];
            for (int i = 0; i < viewcolCount; i++) viewCols[i] = -1;
            for (int i = 0; i < dtcolCount; i++)
            {
                DataColumn col = dt.Columns[i];
                int viewCol = FindListColum(view, col.ColumnName);
                if (viewCol >= 0)
                {
                    colSet.Add(i);
                    viewCols[viewCol] = i;
                }
            }
            // A match also means the view has at least one column, so viewCols[0] below is in
            // range.
            if (colSet.Count == 0) return false;
            // A string Icon names a data column, resolved once here to an index used for every
            // row.
            int iconcol = -1;
            if (param != null)
                iconcol = _ExportToMemory.FindDatatableColum(param.Icon, dt);

            foreach (DataRow row in dt.Rows)
            {
                // A database null arrives as DBNull, whose text is empty, so null cells show as
                // blank.
                string strvalue = string.Empty;
                // The item text is the data column named by view column 0.
                if(viewCols[0] >= 0 && row[viewCols[0]] != null)
                    strvalue = row[viewCols[0]].ToString();
                ListViewItem item = new ListViewItem(strvalue);
                items.Add(item);
                // Subitems start at view column 1 because column 0 is the item's own text; each
                // view column gets one entry, so subitem positions line up with columns.
                for (int i = 1; i < viewcolCount; i++)
                {
                    strvalue = string.Empty;
                    // Subitem i takes the data column named by view column i; a view column that
                    // names none gets empty text.
                    if (viewCols[i] >= 0)
                    {
                        int colIndex = viewCols[i];
                        if (colIndex < dtcolCount)
                        {
                            if (row[colIndex] != null)
                                strvalue = row[colIndex].ToString();
                        }
                    }
                    item.SubItems.Add(strvalue);
                }
                // An integer Icon sets the same image index on every item. A string Icon takes
                // each row's value from the named column, but only if that column is also shown in
                // the view and its text parses as an integer; otherwise ImageIndex stays unset.
                if ((param != null) && (param.Icon != null))
                {
                    if (param.Icon is int 
                        || param.Icon is Int16
                        || param.Icon is Int32
                        || param.Icon is long
                        || param.Icon is Int64)
                    {
                        item.ImageIndex = int.Parse(param.Icon.ToString());
                    }
                    else if (param.Icon is string)
                    {
                        if ((iconcol >= 0) && (iconcol < dtcolCount))
                        {
                            if (colSet.Contains(iconcol))
                            {
                                int imageIndex;
                                if (int.TryParse(row[iconcol].ToString(), out imageIndex))
                                    item.ImageIndex = imageIndex;
                            }
                        }
                    }
                }
                // Once param is given, ItemTag must be non-null here. Each non-null entry goes
                // into a fresh dictionary on Tag, and a string value that resolves to a data
                // column is replaced by that row's raw cell; for example {"id": "ID", "kind": 3}
                // gives the row's ID cell under "id" and 3 under "kind".
                if ((param != null) && (param.ItemTag.Count > 0))
                {
                    Dictionary<string, object> tags = new Dictionary<string, object>();
                    item.Tag = tags;
                    foreach (string key in param.ItemTag.Keys)
                    {
                        object value = param.ItemTag[key];
                        if (value == null) continue;
                        tags[key] = value;
                        if (value is string)
                        {
                            int pos = _ExportToMemory.FindDatatableColum(value, dt);
                            if (pos >= 0 && pos < dt.Columns.Count)
                            {
                                tags[key] = row[pos];
                            }
                        }
                    }
                }

                // Unshown columns are copied only when the table has more columns than the view.
                // The test compares counts, not names: with five data columns and five view
                // columns nothing is copied, even if one view column matches no data.
                if (viewcolCount >= dtcolCount) continue;
                Dictionary<string, object> _tags = null;

                if (
                    (item.Tag != null)
                    && (item.Tag is Dictionary<string, object>))
                {
                    _tags = item.Tag as Dictionary<string, object>;
                }

                if (item.Tag == null)
                {
                    _tags = new Dictionary<string, object>();
                    item.Tag = _tags;
                }

                if (_tags == null)
                {
                    continue;
                }
                // Each data column with no same-named view column is stored as text under its
                // name, so a hidden ID of 42 gives Tag["ID"] = "42"; keys already set from ItemTag
                // are kept.
                for(int i=0; i< dtcolCount; i ++)
                {
                    string key = dt.Columns[i].ColumnName;
                    if(_tags.ContainsKey(key))
                    {
                        continue;
                    }
                    int viewCol = FindListColum(view, key);
                    if (viewCol >= 0) continue;
                    string strvalue2 = string.Empty;
                    if (row[i] != null)
                        strvalue2 = row[i].ToString();
                    _tags.Add(key, strvalue2);
                }
            }
            return true;
        }
        #endregion
    }
}
