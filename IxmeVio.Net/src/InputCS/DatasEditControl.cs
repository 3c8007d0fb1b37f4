/*
 * A WinForms user control that pairs a DatasListView with a vertical toolbar whose add, delete,
 * modify, view and refresh buttons each forward to the list view. After SaveeAtLast turns on
 * in-memory mode, four InputInfo event handlers record appends, edits and deletes as
 * ListViewChangeEventArgs in one shared pending list, matched to list items by reference. DataSave
 * later replays that list through InputInfo with in-memory mode off, and DataClearChange drops it
 * unapplied. LoadFromXML fills the list view and is also where ReadOnly is applied to the buttons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxmeVio.Net.InputCS
{
    [ComVisible(false)]
    public class DatasEditControl : System.Windows.Forms.UserControl
    {
        // Dispose 重載的方法。將資源清除的程式碼置於 dispose(Boolean) 中。
        protected override void Dispose(bool disposing)
        {
            // Only a call from Dispose() releases the container; the finalizer path, with
            // disposing false, goes straight to the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Two columns: the list takes whatever width is left and the toolbar gets a fixed 20
        /// pixels, so at the 700-pixel width the list is 680 wide. The buttons show only their
        /// images; their Text is not drawn.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatasEditControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ctlListView1 = new DatasListView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnModify = new System.Windows.Forms.ToolStripButton();
            this.btnView = new System.Windows.Forms.ToolStripButton();
            this.btnRefresh = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.ctlListView1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(700, 324);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // ctlListView1
            // 
            this.ctlListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlListView1.FullRowSelect = true;
            this.ctlListView1.HideSelection = false;
            this.ctlListView1.Location = new System.Drawing.Point(0, 0);
            this.ctlListView1.Margin = new System.Windows.Forms.Padding(0);
            this.ctlListView1.Name = "ctlListView1";
            this.ctlListView1.Size = new System.Drawing.Size(680, 324);
            this.ctlListView1.TabIndex = 0;
            this.ctlListView1.UseCompatibleStateImageBehavior = false;
            this.ctlListView1.View = System.Windows.Forms.View.Details;
            this.ctlListView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ctlListView1_MouseDoubleClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnDelete,
            this.btnModify,
            this.btnView,
            this.btnRefresh});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStrip1.Location = new System.Drawing.Point(680, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(20, 124);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnAdd
            // 
            this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(18, 20);
            this.btnAdd.Text = "新增";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(18, 20);
            this.btnDelete.Text = "删除";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnModify
            // 
            this.btnModify.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnModify.Image = ((System.Drawing.Image)(resources.GetObject("btnModify.Image")));
            this.btnModify.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnModify.Name = "btnModify";
            this.btnModify.Size = new System.Drawing.Size(18, 20);
            this.btnModify.Text = "修改";
            this.btnModify.Click += new System.EventHandler(this.btnModify_Click);
            // 
            // btnView
            // 
            this.btnView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnView.Image = ((System.Drawing.Image)(resources.GetObject("btnView.Image")));
            this.btnView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnView.Name = "btnView";
            this.btnView.Size = new System.Drawing.Size(18, 20);
            this.btnView.Text = "查看";
            this.btnView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnRefresh.Image")));
            this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(18, 20);
            this.btnRefresh.Text = "刷新";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // DatasEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UserControl1";
            this.Size = new System.Drawing.Size(700, 324);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DatasListView ctlListView1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnAdd;
        private System.Windows.Forms.ToolStripButton btnModify;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripButton btnView;
        private System.Windows.Forms.ToolStripButton btnRefresh;
        /// <summary>
        /// Read only by LoadFromXML, so changing it after a load alters no button until the next
        /// load.
        /// </summary>
        private bool __readonly = false;
        /// <summary>
        /// Pending changes in replay order. The edit and delete handlers drop an item's earlier
        /// entry before adding the new one, so the most recently changed item sits last.
        /// </summary>
        private List<ListViewChangeEventArgs> __datachangelist = new List<ListViewChangeEventArgs>();
        public DatasEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Turns on in-memory editing and subscribes the four change handlers. The early return
        /// keeps a second call from subscribing them twice, which would record each change twice.
        /// </summary>
        public void SaveeAtLast()
        {
            // The in-memory flag also serves as the subscribed marker, so if it is already true
            // when this runs, no handlers are attached here.
            if (InputInfo.OperateDateInMem) return;
            InputInfo.OperateDateInMem = true;
            ctlListView1.InputInfo.AfterListViewAppend += new MyEventHandler<ListViewChangeEventArgs>(InputInfo_AfterListViewAppend);
            ctlListView1.InputInfo.BeforeEditViewCreateChild += new MyEventHandler<ListViewChangeEventArgs>(InputInfo_BeforeListViewEdit);
            ctlListView1.InputInfo.AfterListViewEdit += new MyEventHandler<ListViewChangeEventArgs>(InputInfo_AfterListViewEdit);
            ctlListView1.InputInfo.BeforeListViewDel += new MyEventHandler<ListViewChangeEventArgs>(InputInfo_BeforeListViewDel);
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public bool ReadOnly
        {
            get { return __readonly; }
            set { __readonly = value; }
        }
        [Browsable(false)]
        public InputHelper InputInfo
        {
            get
            {
                return ctlListView1.InputInfo;
            }
            set
            {
                ctlListView1.InputInfo = value;
            }
        }
        public void LoadFromXML(string xml, IxmeVio.Net.IData.IQConnection conn)
        {
            // Loads with no parameter dictionary.
            LoadFromXML(xml, null, conn);
        }
        public void LoadFromXML(string xml, Dictionary<string, string> param, IxmeVio.Net.IData.IQConnection conn)
        {
            ctlListView1.LoadFromXML(xml, param, conn);

            // ReadOnly takes effect on buttons only here. The View button shows only in read-only
            // mode, the edit buttons only otherwise.
            btnAdd.Visible = !__readonly;
            btnDelete.Visible = !__readonly;
            btnModify.Visible = !__readonly;
            btnView.Visible = __readonly;
        }
        /// <summary>
        /// If the item already has a pending entry, it keeps that entry's change type. An appended
        /// record that is later edited therefore stays marked as an append and is inserted once on
        /// save. The old entry is replaced by this one at the end of the list.
        /// </summary>
        private void InputInfo_AfterListViewEdit(object sender, ListViewChangeEventArgs e)
        {
            // An item with no pending entry is recorded as a plain edit.
            enumListViewDataChangeType restype = enumListViewDataChangeType.enumDataChangeEdit;
            foreach (ListViewChangeEventArgs arg in __datachangelist)
            {
                if (arg == null) continue;
                if (!ReferenceEquals(arg.__item,e.__item)) continue;
                restype = arg.__change;
                // Removing from the list while enumerating it works only because the loop breaks
                // right after.
                __datachangelist.Remove(arg);
                break;
            }
            __datachangelist.Add(e);
            // Set after adding; the list holds this same object, so the stored entry sees the new
            // type.
            e.__change = restype;
        }
        /// <summary>
        /// Before the editor opens, this copies the pending old and new field values into the
        /// event. The editor then shows unsaved edits rather than stored values.
        /// </summary>
        private void InputInfo_BeforeListViewEdit(object sender, ListViewChangeEventArgs e)
        {
            foreach (ListViewChangeEventArgs arg in __datachangelist)
            {
                if (arg == null) continue;
                if (!ReferenceEquals(arg.__item,e.__item)) continue;
                // Cleared first so values the event already carried do not mix with the pending
                // ones.
                e.__fieldNewVals.Clear();
                e.__fieldOldVals.Clear();
                foreach (object key in arg.__fieldOldVals.Keys)
                {
                    e.__fieldOldVals[key] = arg.__fieldOldVals[key];
                }
                foreach (object key in arg.__fieldNewVals.Keys)
                {
                    e.__fieldNewVals[key] = arg.__fieldNewVals[key];
                }
                // Only the first matching entry is copied.
                return;
            }
        }
        private void InputInfo_AfterListViewAppend(object sender, ListViewChangeEventArgs e)
        {
            // DataSave inserts the entries marked as an append.
            __datachangelist.Add(e);
            e.__change = enumListViewDataChangeType.enumDataChangeAppend;
        }
        /// <summary>
        /// An item that already has a pending entry loses that entry. A pending append is then
        /// forgotten; any other item gets a delete entry.
        /// </summary>
        private void InputInfo_BeforeListViewDel(object sender, ListViewChangeEventArgs e)
        {
            foreach (ListViewChangeEventArgs arg in __datachangelist)
            {
                if (arg == null) continue;
                if (!ReferenceEquals(arg.__item, e.__item)) continue;
                // The loop is left right after this removal, by the return or the break, so the
                // enumeration never continues over the changed list.
                __datachangelist.Remove(arg);
                if (arg.__change == enumListViewDataChangeType.enumDataChangeAppend)
                    return;
                break;
            }
            // For example, an edited item that is then deleted loses its edit entry and gets only
            // this delete entry, so DataSave deletes it without updating it first.
            __datachangelist.Add(e);
            e.__change = enumListViewDataChangeType.enumDataChangeDel;
        }
        /// <summary>
        /// Applies the queued changes in list order with in-memory mode switched off, then restores
        /// the mode. On an exception only the entries already applied leave the list, so the failed
        /// entry and those after it stay for the next save, and false is returned.
        /// </summary>
        public virtual bool DataSave(bool showerrormsg)
        {
            // The caller's mode is saved here and put back on both the success and the failure
            // path.
            bool tmpop = ctlListView1.InputInfo.OperateDateInMem;
            ctlListView1.InputInfo.OperateDateInMem = false;
            int applied = 0;
            try
            {
                ctlListView1.InputInfo.FieldDisplays.Clear();
                foreach (ListViewChangeEventArgs changedata in __datachangelist)
                {
                    // Loads this entry's data into InputInfo ahead of the Record call chosen
                    // below.
                    ctlListView1.InputInfo.DataFromChangeEventArgs(changedata);
                    if (changedata.__change == enumListViewDataChangeType.enumDataChangeAppend)
                    {
                        ctlListView1.InputInfo.RecordAppend();
                    }
                    else if (changedata.__change == enumListViewDataChangeType.enumDataChangeDel)
                    {
                        ctlListView1.InputInfo.RecordDelete();
                    }
                    // Each entry has one change type, so at most one of these calls runs.
                    if (changedata.__change == enumListViewDataChangeType.enumDataChangeEdit)
                    {
                        ctlListView1.InputInfo.RecordUpdate();
                    }
                    applied++;
                }
            }
            catch (System.Exception ex)
            {
                ctlListView1.InputInfo.OperateDateInMem = tmpop;
                // For example, with five entries and the third throwing, applied is 2, so the
                // first two are removed and three remain.
                __datachangelist.RemoveRange(0, applied);
                if (showerrormsg) MessageBox.Show(this.ctlListView1, ex.Message, "数据保存错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            ctlListView1.InputInfo.OperateDateInMem = tmpop;
            // On success every entry has been applied, so the whole list is emptied.
            __datachangelist.Clear();
            return true;
        }
        public void DataClearChange()
        {
            // Pending changes are discarded without touching the data source.
            __datachangelist.Clear();
        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            ctlListView1.DataAddNew();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            ctlListView1.DataDel();
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            ctlListView1.DataModify();
        }

        private void btnView_Click(object sender, EventArgs e)
        {
            ctlListView1.DataView();
        }
        private void ctlListView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Any other DoubleEnent value makes a double-click do nothing.
            if (InputInfo.DoubleEnent == enumListDoubleDclickEvent.enumDoView)
                ctlListView1.DataView();
            else if (InputInfo.DoubleEnent == enumListDoubleDclickEvent.enumDoDel)
                ctlListView1.DataDel();
            else if (InputInfo.DoubleEnent == enumListDoubleDclickEvent.enumDoEdit)
                ctlListView1.DataModify();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Refreshing the view leaves the pending change list as it is.
            ctlListView1.DataRefresh();
        }

    }
}
