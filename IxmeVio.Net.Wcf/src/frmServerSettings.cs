/*
 * Small dialog for editing a WCF service URL: the caption and URL fields seed the form on load, so
 * they must be set before it is shown, and OK copies the text box into ConnStr with DialogResult
 * OK.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Wcf
{
    [ComVisible(false)]
    partial class frmServerSettings : Form
    {
        internal string __caption = "设置WCF数据源";
        internal string __conn = "http://localhost:8088/IxmeVio.svc/IxmeVioWCF";

        public frmServerSettings()
        {
            InitializeComponent();
        }

        public string ConnStr { get { return __conn; } set { __conn = value; } }

        private void frmServerSettings_Load(object sender, EventArgs e)
        {
            this.Text = __caption;
            this.textBoxUrl.Text = __conn;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            __conn = this.textBoxUrl.Text;
            this.Close();
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            // Closes without setting DialogResult, leaving ConnStr unchanged.
            this.Close();
        }
    }
}
