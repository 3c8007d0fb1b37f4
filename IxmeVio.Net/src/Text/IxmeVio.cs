/*
 * Exposes a delimited text file as an IQConnection, set up by a file path and a set of separator
 * characters. The path and separators come from a constructor, from the ConnStr setter, or from
 * the file dialog in PopupDlg. Execute ignores its SQL and returns a new QTable for the current
 * file and separators on each call. The other query members do nothing or return null, and the
 * connection reports a single table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace IxmeVio.Net.Text {
    /// <summary>
    /// 逗号分割的文本 (CSV) 
    /// 跳格分割的文本 (ATV)
    /// 分号分割的文本 (BSV)
    /// 第一行：列名称。
    /// 其他行：值。
    /// </summary>
    [ComVisible(true), ProgId("IxmeVio.Net.Text.Data")]
    public class IxmeVio : IData.IQConnection {
        private string m_file = string.Empty;
        /// <summary>
        /// The default set accepts comma, semicolon and tab together.
        /// </summary>
        private char[] m_split = new char[]{',',';','\t'};
        public IxmeVio() {
        }
        public IxmeVio(string file) {
            m_file = file;
        }
        public IxmeVio(string file,char[] split) {
            m_file = file;
            m_split = split;
        }

        #region IQConnection 成员

        public void Close() {
        }

        /// <summary>
        /// 连接字符串：
        ///    File=..\util\abc.txt;Split=,|;
        /// </summary>
        public string ConnStr {
            get {
                // The getter rebuilds the string from the fields. A file a.txt with separators
                // {',', '\t'} gives "File=a.txt;Split=,|\t|", with the tab written as a backslash
                // and t, and a trailing bar.
                string s = "File=" + m_file + ";Split=";
                foreach (char c in m_split) {
                    if (c == '\t') s += "\\t";
                    else s += c;
                    s += "|";
                }
                return s;
            }
            set {
                // Resetting first means a null or empty value leaves an empty path and the default
                // separators.
                m_file = string.Empty;
                m_split = new char[] { ',', ';', '\t' };

                if (value == null) return;
                string s = value;
                if (string.IsNullOrEmpty(s)) return;

                //File=..\util\abc.txt;Split=,|;|\t
                string[] sA = s.Split(new char[] { ';' }, 2);

                // The value was split at its first ';' only, so "File=a.txt;Split=,|;|\t" keeps
                // the semicolon separator in the second part.
                if (sA.Length >= 1 && !string.IsNullOrEmpty(sA[0])) {
                    m_file = sA[0];
                    // The "File=" prefix is removed case-insensitively; text without it is taken
                    // whole as the path.
                    if (m_file.StartsWith("file=", StringComparison.OrdinalIgnoreCase)) m_file = m_file.Substring(5);
                }
                if (sA.Length >= 2 && !string.IsNullOrEmpty(sA[1])) {
                    // After lower-casing and dropping "split=", each bar-separated piece adds only
                    // its first character, with "\t" turned into a tab. Empty pieces, such as
                    // after a trailing bar, are skipped. For example, ",|;|\t|" gives {',', ';',
                    // '\t'}, and if nothing is left, the defaults stay.
                    s = sA[1].ToLower();
                    s = s.Replace("split=", "");
                    sA = s.Split(new char[] { '|' });
                    List<char> sL = new List<char>();
                    foreach (string s0 in sA) {
                        s = s0.Replace("\\t", "\t");
                        if (string.IsNullOrEmpty(s)) continue;
                        sL.Add(s[0]);
                    }
                    if (sL.Count > 0) m_split = sL.ToArray();
                }
            }
        }

        public string DRIVER {
            get { return "IxmeVio.Net.Text.Data"; }
        }

        public IData.IQRecordset Execute(string sSQL) {
            return new QTable(m_file, m_split);
        }

        public void ExecuteNonQuery(string sSQL) {
        }

        public object ExecuteToOneValue(string sSQL) {
            return null;
        }

        public bool IsOracle {
            get { return false; }
        }

        public void Open() {
        }

        public bool PopupDlg(int hWnd) {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "逗号分割的文本文件(*.txt)|*.txt|分号分割的文本文件(*.txt)|*.txt|跳格分割的文本文件(*.txt)|*.txt|所有文件(*.*)|*.*";
            Control parent = null;
            // An hWnd of 0 shows the dialog with no owner window.
            if (hWnd != 0) parent = System.Windows.Forms.Control.FromHandle((IntPtr)hWnd);

            DialogResult ret = dlg.ShowDialog(parent);
            if (ret != DialogResult.OK) return false;

            // FilterIndex is 1-based and follows the filter order: the first three entries each
            // pick a single separator, and "all files" accepts all three.
            if (dlg.FilterIndex == 1) m_split = new char[] { ',' };
            else if (dlg.FilterIndex == 2) m_split = new char[] { ';' };
            else if (dlg.FilterIndex == 3) m_split = new char[] { '\t' };
            else m_split = new char[] { ',', ';', '\t' };
            m_file = dlg.FileName;
            return true;
        }

        public int TableCount {
            get { return 1; }
        }

        public string GetTableName(int nItemNo) {
            return "MyText";
        }

        #endregion

        #region IQConnection 成员


        public System.Data.DataSet ToDataSet() {
            return IData.QHelper.ConnToDataset(this);
        }

        #endregion
    }
}
