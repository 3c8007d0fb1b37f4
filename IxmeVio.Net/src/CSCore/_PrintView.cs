/*
 * Prints a report through its print buffer and then shows a print view of it. __Do copies every
 * parameter onto the report and sets the connection if one is given. It fills the print buffer,
 * and only if that succeeds does it open the view. The view is owned by the parent control's
 * window handle when there is one.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using IxmeVio.Net.IData;
using IxmeVio.Net.Report;

namespace IxmeVio.Net.CSCore
{
    public class _PrintView : __Export
    {
        private Control __parent = null;

        public _PrintView(Control parent)
        {
            __parent = parent;
        }

        protected override bool __Do(IQConnection conn, IExport oReport, Dictionary<string, string> param)
        {
            if (oReport == null) return false;

            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    oReport.SetParameter(key, param[key]);
                }
            }

            if (conn != null) oReport.SetConnection("", conn);

            if (!oReport.ExportToPrintBuffer()) return false;

            // Without a parent control the view is opened with handle 0.
            if (__parent != null)
                oReport.ExportPrint.PrintView((int)__parent.Handle);
            else
                oReport.ExportPrint.PrintView(0);

            return true;
        }
    }
}
