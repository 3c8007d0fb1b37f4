/*
 * Prints a report to a file. Any parameters are copied onto the report, the connection is attached
 * when given, and the report is rendered into a print buffer. That buffer is then sent to file
 * printing, owned by the parent window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;

namespace IxmeVio.Net.CSCore {
    [ComVisible(false)]
    public class _PrintToFile : __Export {
        private Control __parent = null;
        public _PrintToFile(Control parent) {
            __parent = parent;
        }

        protected override bool __Do(IQConnection conn, IExport oReport, Dictionary<String, String> param) {
            if (oReport == null) return false;
            if (param != null) {
                foreach (String key in param.Keys) {
                    oReport.SetParameter(key, param[key]);
                }
            }
            if(conn != null) oReport.SetConnection("", conn);

            // A failed render returns false before any print call, so nothing is written.
            if (!oReport.ExportToPrintBuffer()) return false;
            // The parent's window handle is narrowed to int here, so __parent must be non-null by
            // now.
            oReport.ExportPrint.PrintToFile(true,(int)__parent.Handle);
            return true;
        }
    }

}
