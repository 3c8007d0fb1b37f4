/*
 * Provides two pieces for editing data described by an XML definition: a COM-visible helper that
 * shows the data in a modal form, and a details ListView that fills itself through an InputHelper
 * and remembers its column widths. The helper stores the XML before showing the list form, because
 * the form's Load handler finds the hosted DatasEditControl and loads that XML into it. The list
 * view keeps widths in an INI file under a section name hashed from its column headers and SQL. It
 * loads those widths after the data is built and saves them on every width change once loading has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;
using System.ComponentModel;

namespace IxmeVio.Net.InputCS
{
    [ProgId("IxmeVio.Net.InputCS.QHelper")]
    [ComVisible(true)]
    public class QHelper
    {
        private string __xml = string.Empty;
        public void ShowAppendFrm(string xml)
        {
            __xml = xml;
            DataEditForm frm = new DataEditForm(xml);
            // Blocks until the dialog closes, then disposes it.
            frm.ShowDialog();
            frm.Dispose();
        }
        public void ShowListFrm(string xml)
        {
            // Must be set before ShowDialog, because frm_Load reads it when the form opens.
            __xml = xml;
            Form frm = new Form();
            DatasEditControl ctl = new DatasEditControl();
            ctl.Dock = System.Windows.Forms.DockStyle.Fill;
            ctl.Location = new System.Drawing.Point(0, 0);
            ctl.Name = "dtEditControl1";
            ctl.Size = new System.Drawing.Size(555, 375);
            ctl.TabIndex = 0;
            frm.ClientSize = new System.Drawing.Size(555, 375);
            frm.Controls.Add(ctl);
            frm.Name = "Form1";
            frm.Text = "Form1";
            frm.Load += new EventHandler(frm_Load);
            ctl.InputInfo.BeforeReadChildXML += new MyEventHandler<BeforeReadChildXMLEventArgs>(InputInfo_BeforeReadChildXML);
            frm.ShowDialog();
            frm.Dispose();
        }

        /// <summary>
        /// Depth-first search that returns the first DatasEditControl at or below parent, or null
        /// when parent is null or none exists.
        /// </summary>
        private DatasEditControl FindEditControl(Control parent)
        {
            if (parent == null)
                return null;
            DatasEditControl child = parent as DatasEditControl;
            if (child != null)
                return child;
            foreach (Control c in parent.Controls)
            {
                DatasEditControl child0 = FindEditControl(c);
                if (child0 != null)
                    return child0;
            }
            return null;
        }
        void frm_Load(object sender, EventArgs e)
        {
            DatasEditControl child = FindEditControl(sender as Control);
            if (child != null)
                child.LoadFromXML(this.__xml, null);
        }


        void InputInfo_BeforeReadChildXML(object sender, BeforeReadChildXMLEventArgs e)
        {
        }
    }
    [ComVisible(false)]
    public class DatasListView : ListView
    {
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def,
                         System.Text.StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// A file name without a directory, which the Windows profile functions resolve in the
        /// Windows directory.
        /// </summary>
        private string __inifile = "qinputlistview.ini";
        /// <summary>
        /// Cached section name, filled on first use of IniSect.
        /// </summary>
        private string __inisection = string.Empty;
        private InputHelper __info = new InputHelper();
        private System.ComponentModel.IContainer components = null;

        public DatasListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays false while LoadFromXML builds the columns and applies saved widths, so the width
        /// changes this causes are not written back.
        /// </summary>
        bool __loaded = false;
        [Browsable(false)]
        public InputHelper InputInfo
        {
            set
            {
                __info = value;
            }
            get
            {
                return __info;
            }
        }
        public virtual void LoadFromXML(string xml, IQConnection conn)
        {
            LoadFromXML(xml, null, conn);
        }
        public virtual void LoadFromXML(string xml, Dictionary<string, string> param, IQConnection conn)
        {
            __loaded = false;
            __info.ReadFromXML(xml, conn);
            // Parameters are applied after the definition is read and before the data is built, so
            // they are set when ListViewBuildData runs.
            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    __info.InputLib.SetParam(key, param[key]);
                }
            }
            __info.ListViewBuildData(this);
            // Widths load only after ListViewBuildData has created the columns they refer to.
            ColumWidthLoadFromINI();
            __loaded = true;
        }
        public virtual void DataAddNew()
        {
            __info.ListViewAddNew(this.Parent, this);
        }
        public virtual void DataDel()
        {
            // Passes an empty item array, leaving the choice of items to InputHelper.
            __info.ListViewDeleteItem(this ,new ListViewItem[0]);
        }
        public virtual void DataModify()
        {
            __info.ListViewEditItem(this.Parent, this, false, new ListViewItem[0]);
        }
        public virtual void DataRefresh()
        {
            __info.ListViewRefresh(this);
        }
        public virtual void ListViewClearColumsSection()
        {
            // Overwrites the saved widths with an empty value, so the next load finds no entries
            // to apply.
            WritePrivateProfileString(this.IniSect, "editlistcolumwidth", string.Empty, __inifile);
        }
        private void ctlListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (__loaded)
                ColumWidthSaveToINI();
        }

        private string IniSect
        {
            get
            {
                // Computed once and then cached, so later changes to the columns or SQL do not
                // change it; with no InputInfo it returns empty without caching.
                if (string.IsNullOrEmpty(__inisection))
                {
                    if (InputInfo == null)
                        return string.Empty;
                    string sSQLKey = string.Empty;
                    foreach (ColumnHeader col in this.Columns)
                    {
                        sSQLKey += col.Text;
                    }
                    sSQLKey += InputInfo.InputLib.SQL;
                    byte[] toMD5;
                    System.Security.Cryptography.MD5CryptoServiceProvider provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    // Encoding.Default makes the hash depend on the system's ANSI code page when
                    // header text is not ASCII.
                    toMD5 = System.Text.Encoding.Default.GetBytes(sSQLKey);

                    provider.ComputeHash(toMD5);
                    // The 16-byte hash becomes 24 Base64 characters. After uppercasing, only A-Z
                    // and 0-9 are kept, so '+', '/' and '=' drop out; for example, "AB+/CD=="
                    // becomes "ABCD".
                    sSQLKey = Convert.ToBase64String(provider.Hash);
                    sSQLKey = sSQLKey.ToUpper();
                    char[] chars = sSQLKey.ToCharArray();
                    foreach (char c in chars)
                    {
                        if (c >= 'A' && c <= 'Z')
                        {
                            __inisection += c;
                        }
                        else if (c >= '0' && c <= '9')
                        {
                            __inisection += c;
                        }
                    }
                }
                return __inisection;
            }
        }

        /// <summary>
        /// Writes an entry of the form Text=Width; for every column, for example
        /// "Name=120;Age=60;", and returns the same string; with no columns nothing is written.
        /// </summary>
        string ColumWidthSaveToINI()
        {
            if (this.Columns.Count == 0)
                return string.Empty;
            string sRet="";
            foreach(ColumnHeader col in this.Columns)
            {
                sRet += col.Text;
                sRet += "=";
                sRet += col.Width.ToString();
                sRet += ";";
            }
            WritePrivateProfileString(IniSect, "editlistcolumwidth", sRet, __inifile);
            return sRet;
        }

        private void ColumWidthSet(string name,int width)
        {
            // Matches the header text or the column name without regard to case, and changes only
            // the first matching column.
            name = name.ToLower();
            if (string.IsNullOrEmpty(name))
                return;
            foreach (ColumnHeader col in this.Columns)
            {
                if (col.Text.ToLower() == name || col.Name.ToLower() == name)
                {
                    col.Width = width;
                    break;
                }
            }
        }

        private void ColumWidthLoadFromINI()
        {
            System.Text.StringBuilder sWidth = new System.Text.StringBuilder(1024);
            GetPrivateProfileString(IniSect, "editlistcolumwidth", "", sWidth, 1024, __inifile);
            string widths = sWidth.ToString();
            // The trailing ';' leaves an empty last piece, which splits into one part and is
            // skipped.
            string[] ss = widths.Split(';');
            foreach (string s in ss)
            {
                // Commas count as '='. A two-part entry such as "Name=120" sets 120, a three-part
                // entry such as "Name,x=5" sets width 0, and a non-numeric width makes int.Parse
                // throw.
                string s0 = s.Replace(",", "=");
                string[] nv = s0.Split('=');
                if (nv.Length == 3)
                {
                    ColumWidthSet(nv[0], 0);
                }
                else if (nv.Length == 2)
                {
                    ColumWidthSet(nv[0], int.Parse(nv[1]));
                }
            }
        }
        internal void DataView()
        {
            // Same call as DataModify, but with the boolean argument set to true.
            __info.ListViewEditItem(this.Parent, this, true, new ListViewItem[0]);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.FullRowSelect = true;
            this.HideSelection = false;
            this.View = System.Windows.Forms.View.Details;
            this.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.ctlListView_ColumnWidthChanged);
            this.ResumeLayout(false);
        }
    }
}
