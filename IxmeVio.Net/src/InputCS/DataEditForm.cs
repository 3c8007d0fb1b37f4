/*
 * A Windows Forms dialog that hosts an edit view built by an InputHelper from an XML definition.
 * The constructors either take a ready helper and defer loading to the form's Load event, or read
 * the XML and load at once. Loading binds the helper to a database, sets the edit parameters from
 * the list item's Tag, and picks an append or edit caption. It then sets the resize options, has
 * the helper build its view into this form, and sizes the window so the client area matches the
 * view. ButtonOK is a nested field display that shows a value as a button's text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using IxmeVio.Net.IData;
using System.Collections.Generic;
using IxmeVio.Net.InputLib;

namespace IxmeVio.Net.InputCS
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DataEditForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private InputHelper __info = new InputHelper();
        /// <summary>
        /// Only stores the item and helper; loading waits for DataEditForm_Load, so a ReadOnly
        /// value set before the form is shown still applies.
        /// </summary>
        public DataEditForm(ListViewItem item, InputHelper info)
        {
            InitializeComponent();
            __item = item;
            __info = info;
            __loadonload = true;
        }

        public DataEditForm(ListViewItem item, string xml, IQConnection conn)
        {
            InitializeComponent();
            __item = item;

            __info.ReadFromXML(xml, conn);

            // The item's Tag is used only when it is a string dictionary; no item or another Tag
            // type gives null parameters and so the append caption.
            LoadData(conn, __item == null ? null : __item.Tag as Dictionary<string, string>);
        }

        public DataEditForm(ListViewItem item, string xml)
        {
            InitializeComponent();

            __item = item;

            __info.ReadFromXML(xml, null);
            LoadData(null, __item == null ? null : __item.Tag as Dictionary<string, string>);

        }

        public DataEditForm(string xml)
        {
            InitializeComponent();

            __item = null;

            __info.ReadFromXML(xml, null);

            // The cast selects the private overload rather than the public LoadData(string xml).
            LoadData((IQConnection)null, null);
        }

        public DataEditForm()
        {
            InitializeComponent();
        }

        public void LoadData(string xml)
        {
            // Clearing the item means the view loads with null parameters, which is append mode.
            __item = null;
            __info.ReadFromXML(xml, null);
            LoadData((IQConnection)null, null);
        }

        public void LoadData(string xml, IQConnection conn)
        {
            __item = null;
            __info.ReadFromXML(xml, conn);
            LoadData(conn, null);
        }


        private bool __readonly = false;

        /// <summary>
        /// With no connection the helper opens its own database through ConnectDB; otherwise the
        /// given connection is registered under the empty name.
        /// </summary>
        private void LoadData(IQConnection conn, Dictionary<string, string> itemflag)
        {
            if (conn == null)
                __info.ConnectDB();
            else
                __info.InputLib.SetDataBase(string.Empty, conn);

            // This must be set before GetCaption, which reads it to choose the caption.
            __info.EditViewParam = itemflag;

            string sCaption = GetCaption();

            if (!string.IsNullOrEmpty(sCaption))
                this.Text = sCaption;

            this.MinimizeBox = __info.EnableResize;

            this.MaximizeBox = __info.EnableResize;

            this.FormBorderStyle = __info.EnableResize ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;

            // ReadOnly only takes effect here, so setting it after a LoadData call does not change
            // the loaded view; the DataEditForm(item, info) constructor loads in DataEditForm_Load.
            __info.EditViewLoad(__item, this, null, __readonly);

            ResizeMeByQReport();
        }

        private string GetCaption()
        {
            if (__info == null)
                return string.Empty;

            string sCaption = string.Empty;

            // Null parameters mean a new record and give Caption4Append; any dictionary, even an
            // empty one, gives Caption4Edit.
            if (__info.EditViewParam == null)
                sCaption = __info.InputLib.Caption4Append;
            else
                sCaption = __info.InputLib.Caption4Edit;


            return sCaption;
        }

        private bool __loadonload = false;
        private void DataEditForm_Load(object sender, EventArgs e)
        {
            if (__loadonload)
                LoadData(__info.InputLib.GetDataBase(string.Empty) as IQConnection, __item == null ? null : __item.Tag as Dictionary<string, string>);
        }

        private void ResizeMeByQReport()
        {
            if (__info == null)
                return;

            // Adds the frame size to the view size: a 275x264 form with a 259x225 client area and
            // a 400-wide view gets a width of 400 + 16 = 416.
            int nWidth = __info.InputLib.Width + (this.Width - this.ClientRectangle.Width);
            int nHeight = __info.InputLib.Height + (this.Height - this.ClientRectangle.Height);
            this.Width = nWidth;
            this.Height = nHeight;
        }

        #region windows powershort

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DataEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(259, 225);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormEditView";
            this.Load += new System.EventHandler(this.DataEditForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        [Browsable(false)]
        public InputHelper InputInfo
        {
            get { return __info; }
            set { __info = value; }
        }

        public bool ReadOnly
        {
            get
            {
                return __readonly;
            }

            set
            {
                __readonly = value;

            }
        }

        #region child class
        [System.Runtime.InteropServices.ComVisible(false)]
        public class ButtonOK : IFieldDisplay
        {
            /// <summary>
            /// One Button per instance, so every BuildDisplayControl call returns and relabels the
            /// same control.
            /// </summary>
            private Button btn = new Button();

            public override Control BuildDisplayControl(InputLib.EditField field, object oValue)
            {
                // oValue must not be null, since ToString is called on it directly.
                btn.Text = oValue.ToString();
                return btn;
            }

            public override Object getValue()
            {
                return btn.Text;
            }       

            public override Control getControl()
            {
                return btn;
            }
        }
        #endregion
        private ListViewItem __item = null;
    }
}
