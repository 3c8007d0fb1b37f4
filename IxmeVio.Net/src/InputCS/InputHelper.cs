/*
 * Builds a data-entry form from a grid layout description and keeps a ListView of records in step
 * with add, edit and delete dialogs. EditViewLoad turns the row and column boundaries from
 * InputLib into a TableLayoutPanel and loads either an empty record (EditViewParam null) or the
 * record named by EditViewParam. It then places one display per edit field (an event handler may
 * supply it), labels, OK/Cancel buttons and tabbed child lists. The OK button commits through
 * EditViewConmitData. On the list side, ListViewInitHeader must build the columns first, because
 * ListViewUpdateItem sizes its work from the captions it records. Each ListViewItem's Tag holds a
 * dictionary of key field values, which the edit and delete paths require.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IxmeVio.Net.InputLib;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.InputCS
{
    /// <summary>
    /// Input的帮助类，用于构建常用窗体。
    /// </summary>
    public class InputHelper : IxmeVio.Net.InputLib.QHelper
    {
        /// <summary>
        /// 在创建编辑控件之前
        /// </summary>
        [System.ComponentModel.Description("BeforeCreateEditControl.")]
        public event MyEventHandler<BeforeCreateEditControlEventArgs> BeforeCreateEditControl;
        /// <summary>
        /// 在编辑控件之前。
        /// </summary>
        [System.ComponentModel.Description("BeforeEditViewCreateChild.")]
        public event MyEventHandler<ListViewChangeEventArgs> BeforeEditViewCreateChild;
        /// <summary>
        /// 在子控件读取XML值之前
        /// </summary>
        [System.ComponentModel.Description("BeforeReadChildXML.")]
        public event MyEventHandler<BeforeReadChildXMLEventArgs> BeforeReadChildXML;

        /// <summary>
        /// 是否允许调整窗体大小。
        /// </summary>
        public bool EnableResize
        {
            get { return __enableresize; }
            set { __enableresize = value; }
        }
        /// <summary>
        /// 允许大小调整
        /// </summary>
        private bool __enableresize = false;

        /// <summary>
        /// Lets BeforeCreateEditControl handlers supply a custom display for a field. It returns
        /// null when no handler is attached or the handler leaves e.control null, and EditViewLoad
        /// then falls back to the default FieldDisplay.Create.
        /// </summary>
        internal IxmeVio.Net.InputCS.IFieldDisplay EditViewCreateEditControl(Control parent, EditField field, object oValue)
        {
            if (BeforeCreateEditControl == null)
                return null;

            BeforeCreateEditControlEventArgs e = new BeforeCreateEditControlEventArgs();
            e.field = field;
            BeforeCreateEditControl(this, e);
            if (e.control == null)
                return null;

            // The handler's control is initialised through FieldDisplay.Create with the parent,
            // field and value, and the handler's own object is returned, not the call's result.
            FieldDisplay.Create(parent, e.control, field, oValue);//创建控件
            return e.control;
        }
        /// <summary>
        /// 用于编辑参数
        /// </summary>
        public Dictionary<string, string> EditViewParam = null;
        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="bShowError">是否显示错误信息</param>
        public bool EditViewConmitData(bool bShowError)
        {
            // A null EditViewParam means a new record, so it appends; otherwise it updates the
            // record whose keys EditViewLoad set. Every display saves only after the main record
            // is written. This includes the child-list entries that BuildEditListCtrl adds to
            // FieldDisplays.
            try
            {
                if (EditViewParam == null)
                    RecordAppend();
                else
                    RecordUpdate();

                foreach (IxmeVio.Net.InputLib.QHelper.IFieldDisplay display in this.FieldDisplays.Values)
                {
                    display.DataSave();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the record write or from a display's DataSave ends up here,
                // and the caller gets false. The message title tells add from update by the same
                // EditViewParam test.
                if (bShowError)
                    System.Windows.Forms.MessageBox.Show(ex.Message, EditViewParam == null ? "数据库添加错误" : "数据库更新错误");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 生成指定的编辑界面
        /// </summary>
        public void EditViewLoad(ListViewItem __item, Control parent, TableLayoutPanel layout, bool bReadOnly)
        {
            // Without a layout passed in, a borderless, fill-docked TableLayoutPanel is created
            // inside parent, so layout is never null after this block.
            if (layout == null)
            {
                layout = new TableLayoutPanel();
                parent.Controls.Add(layout);
                layout.Dock = DockStyle.Fill;
                layout.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
                layout.Padding = new Padding(0, 0, 0, 0);
            }
            // Rows, columns and their styles are reset so that loading into the same panel again
            // does not pile up old styles.
            layout.ColumnCount = 0;
            layout.ColumnStyles.Clear();
            layout.RowCount = 0;
            layout.RowStyles.Clear();
            //得到字约定列表
            List<float> rowInfo = new List<float>();
            List<float> colInfo = new List<float>();
            
            // The total width and height are the denominators that turn boundary positions into
            // cell fractions.
            float nTotalWidth = this.InputLib.Width;
            float nTotalHeight = this.InputLib.Height;
            int i = 0;
            float f;//中转
            // GetVLine returns cumulative row boundaries until it gives a negative value. For
            // example, boundaries 100, 250 and 400 with height 400 give row fractions 0.25, 0.375
            // and 0.375.
            while (true)
            {
                f = this.InputLib.GetVLine(i);
                if (f < 0)
                    break;
                rowInfo.Add(f);
                i++;
            }
            // With no rows or a zero size, the method stops before any data is read or any control
            // is built. The zero checks keep the divisions below from producing infinite sizes.
            if (rowInfo.Count == 0)
                return;
            if (nTotalWidth == 0)
                return;
            if (nTotalHeight == 0)
                return;
            layout.RowCount = rowInfo.Count;
            // fLast starts at 0, so the first row runs from the top edge to the first boundary.
            float fLast = 0;
            foreach (float fi in rowInfo)
            {
                f = fi;
                layout.RowStyles.Add(
                    new RowStyle(
                    SizeType.Percent,
                    ((f - fLast) / nTotalHeight)));
                fLast = f;
            }
            i = 0;
            while (true)
            {
                // Column boundaries come from GetHLine and are divided by the width in the same
                // cumulative way as the rows.
                f = this.InputLib.GetHLine(i);
                if (f < 0)
                    break;
                colInfo.Add(f);
                i++;
            }
            if (colInfo.Count == 0)
                return;
            layout.ColumnCount = colInfo.Count;
            fLast = 0;
            foreach (float fi in colInfo)
            {
                f = fi;
                layout.ColumnStyles.Add(
                    new ColumnStyle(
                    SizeType.Percent,
                    ((f - fLast) / nTotalWidth)));
                fLast = f;
            }
            //读取数据
            if (EditViewParam == null)
            {
                // For a new record the values are cleared first. The "1=2" condition matches no
                // row and only fetches the field list, and then defaults are filled in.
                FieldValueSetEmpty();
                RecordSelect("1=2", false); //得到字段列表
                FieldValuePutDefault();//使用默认值
            }
            else
            {
                // Each key value becomes an initial value before RecordSelect(true) reads the
                // existing record.
                foreach (string key in EditViewParam.Keys)
                {
                    FieldInitSetVal(key, EditViewParam[key]);
                }
                RecordSelect(true);
            }
            //读取关系字段的值
            if (BeforeEditViewCreateChild != null)
            {
                // The args start with null value maps. The handler gets the list item that the
                // form was opened for.
                ListViewChangeEventArgs ee = new ListViewChangeEventArgs(null, null);
                ee.__item = __item;
                BeforeEditViewCreateChild(this, ee);
                // A handler may fill old and new values in the event args. These replace the
                // loaded values only when the new values are non-empty.
                this.DataFromChangeEventArgs(ee);
            }
            //分别构建编辑控件
            List<EditField> fieldss = EditFields;
            // A field with no display from either source is skipped. FieldDisplays is keyed by
            // FieldName, so a repeated name keeps only the last display, and only that one is
            // saved.
            foreach (EditField field in fieldss)
            {
                IxmeVio.Net.InputCS.IFieldDisplay display = EditViewCreateEditControl(parent, field, FieldValueGetNew(field.FieldName));//直接使用用户配置信息
                if (display == null)
                    display = FieldDisplay.Create(parent, this, field, FieldValueGetNew(field.FieldName));
                if (display == null)
                    continue;
                this.FieldDisplays[field.FieldName] = display;
                if (layout != null)
                {
                    Control ctrl = display.getControl();
                    // Here Left/Top are cell column and row indices, and Width/Height are spans in
                    // cells. A span of zero or less leaves the default of one cell.
                    layout.Controls.Add(ctrl, field.Left, field.Top);
                    if (field.Width > 0)
                        layout.SetColumnSpan(ctrl, field.Width);
                    if (field.Height > 0)
                        layout.SetRowSpan(ctrl, field.Height);
                    // The 1-pixel right and bottom margin leaves a thin gap between neighbouring
                    // cells.
                    ctrl.Margin = new Padding(0, 0, 1, 1);
                    ctrl.Dock = DockStyle.Fill;//显填充满
                }
            }
            //分别构建显示控件
            List<LabelField> labelFields = LabelFields;
            int count = labelFields.Count;
            for (int labelno = 0; labelno < count; labelno++)
            {
                LabelField field = labelFields[labelno];
                // Type 1 is OK, 2 is Cancel, 3 is a child list, and anything else is a plain
                // label. In read-only mode no OK button is made, so ctrl stays null and nothing is
                // placed.
                int nButtonType = field.ButtonTye;
                Control ctrl = null;
                if (nButtonType == 1)//是确定按钮
                {
                    if (!bReadOnly)
                    {
                        Button button = FieldDisplay.CreateButton(parent, field);
                        button.Click += new EventHandler(this.Ok_Click);
                        ctrl = button;
                    }
                }
                else if (nButtonType == 2)//取消按钮
                {
                    Button button = FieldDisplay.CreateButton(parent, field);
                    button.Click += new EventHandler(this.Exit_Click);
                    ctrl = button;
                }
                else if (nButtonType == 3)//处理子列表
                {
                    // labelno is passed on so that child-list control names stay unique across
                    // several type-3 fields.
                    ctrl = BuildEditListCtrl(field, parent, bReadOnly, labelno);
                }
                else
                {
                    ctrl = FieldDisplay.CreateLabel(parent, field);
                }
                if (layout != null && ctrl != null)
                {
                    layout.Controls.Add(ctrl, field.Left, field.Top);
                    if (field.Width > 0)
                        layout.SetColumnSpan(ctrl, field.Width);
                    if (field.Height > 0)
                        layout.SetRowSpan(ctrl, field.Height);
                    ctrl.Margin = new Padding(0, 0, 1, 1);
                    ctrl.Dock = DockStyle.Fill;//显填充满
                }
                if (ctrl != null)
                {
                    ctrl.Margin = new Padding(0, 0, 1, 1);//边框大小统一预种处理
                }

            }
            //为了加速，将所有配置信息先销毁后构建。
            foreach (EditField field in fieldss)
            {
                // The layout objects are released and the lists emptied once all controls exist.
                ReleaseObject(field);
            }
            fieldss.Clear();
            foreach (LabelField field in labelFields)
            {
                ReleaseObject(field);
            }
            labelFields.Clear();
        }

        #region
        /// <summary>
        /// 建立一个编辑子列表控件
        /// </summary>
        private Control BuildEditListCtrl(LabelField field, Control parent, bool bReadOnly, int labelno)
        {
            // Each non-empty trimmed line of field.Text names one child definition. Each gets a
            // DatasEditControl on its own TabPage in a TabControl sized in pixels from the field.
            Control _ctrl = null;
            //先取名字
            List<string> childfieldnames = new List<string>();
            // Splitting on both '\r' and '\n' leaves empty pieces between them, which the
            // emptiness check drops. For example, "A\r\n B \r\n" yields the names A and B.
            string[] ss = field.Text.Split("\r\n".ToCharArray());
            string cms;
            foreach (string s in ss)
            {
                cms = s.Trim();
                if (!string.IsNullOrEmpty(cms))
                {
                    childfieldnames.Add(cms);
                }
            }
            //取tabpage
            TabControl tabControl = null;
            tabControl = new TabControl();
            tabControl.Left = field.LeftInPix;
            tabControl.Top = field.TopInPix;
            // One pixel is taken off the width and the height, matching the 1-pixel cell margins
            // used elsewhere.
            tabControl.Width = field.WidthInPix - 1;
            tabControl.Height = field.HeightInPix - 1;
            parent.Controls.Add(tabControl);
            //进行名字列表，构建数据处理
            int count=childfieldnames.Count;
            string name;
            for (int i = 0; i < count; i++)
            {
                name = childfieldnames[i];
                DatasEditControl ctrl = new DatasEditControl();
                // The name combines the line index and labelno, so it is unique across all child
                // lists. It serves as the control's key in FieldDisplays.
                ctrl.Name = string.Format("DatasEditControl.1.2.3.{0}.{1}", i,labelno);
                // This entry is replaced a few lines below by a DatasListViewField wrapping the
                // same control, and the wrapper is what EditViewConmitData saves.
                FieldDisplays[ctrl.Name] = ctrl;
                ctrl.ReadOnly = bReadOnly;
                //增加事件
                if (this.BeforeCreateEditControl != null)
                    ctrl.InputInfo.BeforeCreateEditControl += BeforeCreateEditControl;
                if (this.BeforeEditViewCreateChild != null)
                    ctrl.InputInfo.BeforeEditViewCreateChild += BeforeEditViewCreateChild;
                if (this.BeforeReadChildXML != null)
                    ctrl.InputInfo.BeforeReadChildXML += BeforeReadChildXML;
                if (this.BeforePopupEditForm != null)
                    ctrl.InputInfo.BeforePopupEditForm += BeforePopupEditForm;
                if (this.AfterListViewAppend != null)
                    ctrl.InputInfo.AfterListViewAppend += AfterListViewAppend;
                if (this.AfterListViewEdit != null)
                    ctrl.InputInfo.AfterListViewEdit += AfterListViewEdit;
                if (this.BeforeListViewDel != null)
                    ctrl.InputInfo.BeforeListViewDel += BeforeListViewDel;
                //end
                TabPage tabPage = null;
                if (tabControl == null)
                {
                    ctrl.Left = field.LeftInPix;
                    ctrl.Top = field.TopInPix;
                    ctrl.Width = field.WidthInPix - 1;
                    ctrl.Height = field.HeightInPix - 1;
                    parent.Controls.Add(ctrl);
                }
                else
                {
                    tabPage = new TabPage();
                    tabControl.Controls.Add(tabPage);

                    tabPage.Controls.Add(ctrl);
                    ctrl.Dock = DockStyle.Fill;//充满
                }
                ctrl.Text = field.Text;
                //记录处理对象
                DatasListViewField d = new DatasListViewField(ctrl);
                FieldDisplays[ctrl.Name] = d;
                // The parent's current new values are handed to the child as strings, formatted by
                // the base FormatValue.
                Dictionary<string, string> vals = new Dictionary<string, string>();
                foreach (string k in fieldNewVals.Keys)
                {
                    vals.Add(k, base.FormatValue(k, fieldNewVals[k]));
                }
                // A handler may rewrite the child definition name before it is loaded. The sender
                // is the child's InputInfo, not this helper.
                if (BeforeReadChildXML != null)
                {
                    BeforeReadChildXMLEventArgs e = new BeforeReadChildXMLEventArgs();
                    e.xml = name;
                    BeforeReadChildXML(ctrl.InputInfo, e);
                    name = e.xml;
                }
                // The child loads with this helper's default database connection.
                IQConnection conn = this.InputLib.GetDataBase(string.Empty) as IQConnection;
                ctrl.LoadFromXML(name, vals, conn);
                //设置标题（因为是刚刚加载，需要检测标题）
                if (tabPage != null)
                    tabPage.Text = ctrl.InputInfo.InputLib.Caption4List;
                // The child uses the same double-click mode as this helper.
                ctrl.InputInfo.DoubleEnent = DoubleEnent;
                ctrl.SaveeAtLast();
                
                _ctrl = ctrl;
            }
            // The TabControl is always created above, so the tab container is what gets placed in
            // the layout.
            if (tabControl != null)
                return tabControl;
            return _ctrl;
        }
        #endregion

        #region OK和退出的代码
        private void Exit_Click(object sender, EventArgs e)
        {
            FormClose(sender as Control, DialogResult.Cancel);
        }

        /// <summary>
        /// If the commit fails, the error has already been shown and the form stays open.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            bool bRet = EditViewConmitData(true);
            if (!bRet)
                return;
            FormClose(sender as Control, DialogResult.OK);
        }
        /// <summary>
        /// It looks for the Form as the button's parent or grandparent, which covers a button
        /// placed in the layout panel. A button nested deeper, or one with no parent, closes
        /// nothing.
        /// </summary>
        private void FormClose(Control c, DialogResult result)
        {
            if (c == null)
                return;
            Control cBase = c.Parent;
            if (cBase == null)
                return;
            Form form = cBase as Form;
            if (form == null)
                form = cBase.Parent as Form;
            if (form == null)
                return;
            form.DialogResult = result;
            form.Close();
        }
        #endregion
        #region ListView部分
        /// <summary>
        /// 在建立编辑窗体前
        /// </summary>
        [System.ComponentModel.Description("BeforePopupEditForm.")]
        public event MyEventHandler<BeforePopupEditFormEventArgs> BeforePopupEditForm;
        /// <summary>
        /// 在刷新列表，增加新列表之后
        /// </summary>
        [System.ComponentModel.Description("AfterListViewAppend.")]
        public event MyEventHandler<ListViewChangeEventArgs> AfterListViewAppend;
        /// <summary>
        /// 在刷新新列表，编辑列表,之后
        /// </summary>
        [System.ComponentModel.Description("AfterListViewEdit.")]
        public event MyEventHandler<ListViewChangeEventArgs> AfterListViewEdit;
        /// <summary>
        /// 在计划删除一个列表之前,防止产生回遇一致性错误。
        /// </summary>
        [System.ComponentModel.Description("BeforeListViewDel.")]
        public event MyEventHandler<ListViewChangeEventArgs> BeforeListViewDel;
        /// <summary>
        /// 双击列表时的处理方式
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public enumListDoubleDclickEvent DoubleEnent
        {
            get { return __doubleenent; }
            set { __doubleenent = value; }
        }
        /// <summary>
        /// 用于双击列表处，进行编辑还是进去查看
        /// </summary>
        private enumListDoubleDclickEvent __doubleenent = enumListDoubleDclickEvent.enumDoView;
        /// <summary>
        /// 这是用来识别改变了那些字段的。
        /// </summary>
        private List<string> __listviewfieldnames = new List<string>();
        /// <summary>
        /// 使列表相适应用户的设定。
        /// </summary>
        public bool ListViewBuildData(ListView listView1)
        {
            //检查列标是否正常
            ListViewInitHeader( listView1);
            //准备数据并提交

            this.ListViewRefresh(listView1);

            return true;
        }

        /// <summary>
        /// Columns are added only when the view has none. Each distinct caption gets one column,
        /// and the captions are kept in __listviewfieldnames for ListViewUpdateItem.
        /// </summary>
        private void ListViewInitHeader(ListView listView1)
        {
            //前提列标必须等于0
            if (listView1.Columns.Count > 0) return;
            List<ShowField> shows = ShowFields;
            foreach (ShowField field in shows)
            {
                // A repeated caption gets no column. ColumnShowFields applies the same rule, so
                // values line up with columns.
                if (__listviewfieldnames.Contains(field.CaptionText))
                    continue;//不允许相同的字段存在，可以不最终显示在界面上，1.0.0.2
                listView1.Columns.Add(field.CaptionText);
                __listviewfieldnames.Add(field.CaptionText);
            }
            foreach (ShowField field in shows)
            {
                ReleaseObject(field);
            }
            shows.Clear();
        }

        /// <summary>
        /// The show fields that have a column: a repeated caption has none (see ListViewInitHeader).
        /// </summary>
        private static List<ShowField> ColumnShowFields(List<ShowField> shows)
        {
            // Keeps the first field for each caption, in order. For example, captions Name, Code,
            // Name yield the first Name field and then Code.
            List<ShowField> columns = new List<ShowField>();
            List<string> captions = new List<string>();
            foreach (ShowField field in shows)
            {
                if (captions.Contains(field.CaptionText))
                    continue;
                captions.Add(field.CaptionText);
                columns.Add(field);
            }
            return columns;
        }

        /// <summary>
        /// Only DateTime values use the format, and numbers are not zero-padded. "MM" is replaced
        /// before lower-casing so that the remaining "mm" means minutes. For example, "MM/dd hh:mm"
        /// with month 3, day 7, hour 9 and minute 5 gives "3/7 9:5". hh takes the 24-hour Hour.
        /// </summary>
        private string FormatValue(object o, string format)
        {
            if (o == null)
                return string.Empty;
            if (string.IsNullOrEmpty(format))
                return o.ToString();
            if (o is DateTime)
            {//日期型有特殊思路
                DateTime date = Convert.ToDateTime(o);
                string sRet = format;
                sRet = sRet.Replace("MM", date.Month.ToString());
                sRet = sRet.ToLower();
                sRet = sRet.Replace("yyyy", date.Year.ToString());
                sRet = sRet.Replace("dd", date.Day.ToString());
                sRet = sRet.Replace("hh", date.Hour.ToString());
                sRet = sRet.Replace("mm", date.Minute.ToString());
                sRet = sRet.Replace("ss", date.Second.ToString());
                // If no substitution changed the text, the value's default ToString is used
                // instead.
                if (sRet == format)//如果没有变动过，则直接使用原来的
                    return o.ToString();
                return sRet;
            }
            else
                return o.ToString();
        }

        /// <summary>
        /// Context, after parameter replacement, is a field name for type 0 and a query for type 1.
        /// For type 0, a recordset is read by that name, while any other object (as
        /// ListViewUpdateItem passes) is itself the value. Any other type yields null and so an
        /// empty string.
        /// </summary>
        private string GetShowFieldValue(ShowField field, IQConnection conn, object o)
        {
            IQRecordset rds = o as IQRecordset;
            string sFormula = field.Context;
            sFormula = this.InputLib.ReplaceByParam(sFormula);
            object oRet = null;
            if (field.ContextType == 0)
            {//字段
                if (rds != null)
                    oRet = rds.GetCollect(sFormula);
                else
                    oRet = o;
            }
            else if (field.ContextType == 1)
            {
                // Type 1 runs the query on the connection and shows the single value it returns.
                oRet = conn.ExecuteToOneValue(sFormula);
            }
            return FormatValue(oRet, field.Format);
        }
        /// <summary>
        /// 重新读取数据并刷新列表。
        /// </summary>
        internal void ListViewRefresh(ListView view)
        {
            //清空以前的数据
            this.ListViewInitHeader(view);
            // Existing rows are dropped and the recordset is reopened, so the list reflects the
            // current data.
            view.Items.Clear();
            this.InputLib.OpenRecordset();
            IQRecordset rds = this.InputLib.Recordset as IQRecordset;
            IQConnection conn = this.InputLib.GetDataBase(string.Empty) as IQConnection;
            List<ShowField> shows = ShowFields;
            List<ShowField> columns = ColumnShowFields(shows);
            int nLen = view.Columns.Count;
            while (!rds.EOF)
            {
                ListViewItem item = null;
                // The first column's value becomes the item text, and each further column is added
                // as a subitem.
                foreach (ShowField field in columns)
                {
                    string sValue = GetShowFieldValue(field,  conn,  rds);
                    if (item == null)
                    {
                        item = view.Items.Add(sValue);
                    }
                    else
                    {
                        item.SubItems.Add(sValue);
                    }
                }
                // With no columns no item exists for the row, so nothing is added and no keys are
                // stored.
                if (item != null)
                {
                    foreach (string name in KeyFieldNames)
                    {
                        // Every key field is stored in the item's Tag, and the edit and delete
                        // paths depend on these values.
                        ListViewItemAddTag(view, item, name, rds.GetCollect(name));
                    }
                }
                rds.MoveNext();
            }
            foreach (ShowField field in shows)
            {
                ReleaseObject(field);
            }
            shows.Clear();
        }

        /// <summary>
        /// 执行对列表数据的新建
        /// </summary>
        public void ListViewAddNew(IWin32Window ower,ListView view)
        {
            // A BeforePopupEditForm handler may supply the form. If it leaves frm null, nothing is
            // shown. Otherwise a DataEditForm with no item opens for a new record.
            Form frm = null;
            if (BeforePopupEditForm!=null)
            {
                BeforePopupEditFormEventArgs e = new BeforePopupEditFormEventArgs();
                e.info = this;
                e.flag = null;
                BeforePopupEditForm(this, e);
                frm = e.frm;
            }
            else
            {
                DataEditForm df = new DataEditForm(null, this);
                frm = df;
            }
            if (frm == null)
                return;
            DialogResult ret = frm.ShowDialog(ower);
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            frm.Dispose();
            if (ret == DialogResult.OK)
            {
                //插入到第0行，并着色
                ListViewItem item = view.Items.Insert(0, string.Empty);
                ListViewUpdateItem(view, item);
                if (AfterListViewAppend != null)
                {
                    ListViewChangeEventArgs e = new ListViewChangeEventArgs(fieldOldVals, fieldNewVals);
                    e.__item = item;
                    AfterListViewAppend(this, e);
                }
            }
        }
        /// <summary>
        /// 执行对列表数据的编辑
        /// </summary>
        public bool ListViewEditItem(IWin32Window ower, ListView view, bool bReadOnly, params ListViewItem[] items)
        {
            // An explicitly passed item takes priority, and otherwise the first selected item is
            // used. No item means false.
            ListViewItem item = null;
            if (view != null && items.Length > 0)
                item = items[0];
            if (item == null && view.SelectedItems != null && view.SelectedItems.Count > 0)
                item = view.SelectedItems[0];
            if (item == null)
                return false;
            Dictionary<string, string> flagdatas = item.Tag as Dictionary<string, string>;
            // Rows without key values in their Tag cannot identify a record, so editing stops with
            // a warning.
            if (flagdatas == null || flagdatas.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("该数据，没有任何可用的关键字，不能编辑。", "编辑错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            DialogResult ret = DialogResult.None;
            Form frm = null;
            if (BeforePopupEditForm != null)
            {
                BeforePopupEditFormEventArgs e = new BeforePopupEditFormEventArgs();
                e.info = this;
                e.flag = flagdatas;
                e.bReadOnly = bReadOnly;
                e.item = item;
                BeforePopupEditForm(this, e);
                frm = e.frm;
            }
            else
            {
                DataEditForm df = new DataEditForm(item, this);
                df.ReadOnly = bReadOnly;
                frm = df;
            }
            if (frm == null)
                return false;
            ret = frm.ShowDialog(ower);
            frm.Dispose();
            if (ret == DialogResult.OK)
            {
                // The row is refreshed from the values left by the dialog. The method returns true
                // only when the dialog ends with OK.
                ListViewUpdateItem(view, item);
                if (AfterListViewEdit != null)
                {
                    ListViewChangeEventArgs e = new ListViewChangeEventArgs(fieldOldVals, fieldNewVals);
                    e.__item = item;
                    AfterListViewEdit(this, e);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 执行对列表数据的删除,如果传入item不空的话这删除这行，否则删除选中的行
        /// </summary>
        public void ListViewDeleteItem(ListView view, params ListViewItem[] items)
        {
            // Passed items take priority over the selection. A single confirmation covers all of
            // them.
            List<ListViewItem> _items = new List<ListViewItem>();
            if (view != null && items.Length > 0)
                _items.AddRange(items);
            if (_items.Count == 0 && view.SelectedItems != null && view.SelectedItems.Count > 0)
            {
                foreach(ListViewItem i in view.SelectedItems)
                    _items.Add(i);
            }
            if (_items.Count == 0)
                return;
            DialogResult ret = System.Windows.Forms.MessageBox.Show("确实要删除这些数据吗?", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (ret != DialogResult.Yes)
                return;
            //对任一项进行删除
            int count = view.Items.Count;
            // Walking backwards keeps the indices of rows not yet visited valid while rows are
            // removed. For example, deleting rows 1 and 3 of 0..4 visits 4, 3, 2, 1, 0. The first
            // failure stops the walk, leaving the remaining rows.
            for (int i = count - 1; i >= 0; i--)
            {
                ListViewItem item = view.Items[i];
                if (_items.Contains(item))
                    if (!ListViewDelItem(view, item))
                        break;
            }
        }
        private bool ListViewDelItem(ListView view, ListViewItem item)
        {
            // Each row's Tag keys are loaded as initial values before RecordDelete runs.
            Dictionary<string, string> flagdatas = item.Tag as Dictionary<string, string>;
            if (flagdatas == null || flagdatas.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("该数据，没有任何可用的关键字，不能编辑，请修改模板。", "编辑错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            foreach (string key in flagdatas.Keys)
            {
                FieldInitSetVal(key, flagdatas[key]);
            }

            if (this.BeforeListViewDel != null)
            {
                ListViewChangeEventArgs e = new ListViewChangeEventArgs(fieldOldVals, fieldNewVals);
                e.__item = item;
                this.BeforeListViewDel(this, e);
                // A BeforeListViewDel handler can set __cancel, which skips the delete and stops
                // ListViewDeleteItem's loop.
                if (e.__cancel)
                    return false;
            }
            RecordDelete();
            //删除列表项
            view.Items.Remove(item);
            return true;
        }

        /// <summary>
        /// 更新列表显示
        /// </summary>
        internal void ListViewUpdateItem(ListView listView1, ListViewItem item)
        {
            // Updates at most as many cells as there are distinct captions or columns, whichever
            // is smaller. Each value is looked up by the field's Context among the current new
            // values. For example, with 3 captions and 2 columns, only the first 2 cells change.
            IQConnection conn = this.InputLib.GetDataBase(string.Empty) as IQConnection;
            List<ShowField> shows = ShowFields;
            int subIndex = __listviewfieldnames.Count;//每一次更新
            if (listView1.Columns.Count < subIndex)
                subIndex = listView1.Columns.Count;
            int index = 0;
            foreach (ShowField field in ColumnShowFields(shows))
            {
                if (index >= subIndex)
                    break;
                object oValue = FieldValueGetNew(field.Context);
                string sValue = GetShowFieldValue(field, conn, oValue);
                // SubItems[0] is the item text. A freshly inserted row has only that one, so the
                // others are added as needed.
                while (item.SubItems.Count <= index)
                    item.SubItems.Add(string.Empty);
                item.SubItems[index].Text = sValue;
                index++;
            }
            if (item != null)
            {
                object oValue;
                // The keys are refreshed so that a newly added row also gets the Tag that editing
                // and deleting need.
                foreach (string name in KeyFieldNames)
                {
                    oValue = FieldValueGetNew(name);
                    string s = base.FormatValue(name, oValue);
                    ListViewItemAddTag(listView1, item, name, s);
                }
            }
        }
        /// <summary>
        /// Formats the raw value as a string. Inside, s is a string, so the call resolves to the
        /// string overload rather than calling itself.
        /// </summary>
        private void ListViewItemAddTag(ListView listView1, ListViewItem item, string fieldname, object value)
        {
            string s = base.FormatValue(fieldname, value);
            ListViewItemAddTag(listView1, item, fieldname, s);
        }
        private void ListViewItemAddTag(ListView listView1, ListViewItem item, string fieldname, string value)
        {
            // The Tag dictionary is created on first use. A key already stored is overwritten.
            Dictionary<string, string> flagdatas = item.Tag as Dictionary<string, string>;
            if (flagdatas == null)
                flagdatas = new Dictionary<string, string>();
            item.Tag = flagdatas;
            //对主键的数值进行处理。
            flagdatas[fieldname] = value;
        }
        /// <summary>
        /// 从事件参数中复制值
        /// </summary>
        internal void DataFromChangeEventArgs(ListViewChangeEventArgs e)
        {
            // Both maps are cleared together, so old values are replaced as well, even when the
            // handler filled only new values.
            if (e.__fieldNewVals.Count == 0)
                return;
            fieldNewVals.Clear();
            fieldOldVals.Clear();
            foreach (object k in e.__fieldNewVals.Keys)
            {
                fieldNewVals[k] = e.__fieldNewVals[k];
            }
            foreach (object k in e.__fieldOldVals.Keys)
            {
                fieldOldVals[k] = e.__fieldOldVals[k];
            }
        }

        #endregion
    }
}
