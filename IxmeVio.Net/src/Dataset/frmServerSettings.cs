/*
 * Edits the five fields of an IConnStr. Load copies __conn into the controls, OK copies the
 * controls back and sets DialogResult to OK, and Exit closes with __conn untouched. __conn must
 * therefore be set before the form is shown.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Dataset
{
    /// <summary>
    /// 数据库参数设置：IxmeVioDB.PopupDlg 把 __conn 的副本交给它，确定后再取回。
    /// </summary>
    [ComVisible(false)]
    partial class frmServerSettings : Form
    {
        internal IConnStr __conn = new IConnStr();

        public frmServerSettings()
        {
            InitializeComponent();
        }

        private void frmServerSettings_Load(object sender, EventArgs e)
        {
            // The combo box allows free text, so a type outside Access/Sql/Oracle still shows and
            // is kept.
            this.comboBox1.Text = __conn.__type;
            this.textBox1.Text = __conn.__host;
            this.textBox2.Text = __conn.__db;
            this.textBox3.Text = __conn.__user;
            this.textBox4.Text = __conn.__pass;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            __conn.__type = this.comboBox1.Text;
            __conn.__host = this.textBox1.Text;
            __conn.__db = this.textBox2.Text;
            __conn.__user = this.textBox3.Text;
            __conn.__pass = this.textBox4.Text;
            this.Close();
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
