/*
 * Passes parameters and an optional connection to a report, then writes the report to an HTML file
 * whose path was given at construction, and returns the export's result.
 */
using System.Collections.Generic;
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;

namespace IxmeVio.Net.CSCore
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class _ExportToHtml : __Export
    {
        private string __filename = string.Empty;

        public _ExportToHtml(string file)
        {
            // A null path leaves the file name empty rather than null.
            if (file != null)
                __filename = file;
        }

        protected override bool __Do(IQConnection conn, IxmeVio.Net.Report.IExport oReport, Dictionary<string, string> param)
        {
            if (oReport == null)
                return false;
            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    // Parameters with an empty key are skipped. All others are set before the
                    // connection is attached.
                    if(!string.IsNullOrEmpty(key))
                        oReport.SetParameter(key, param[key]);
                }
            }

            if (conn != null)
                oReport.SetConnection("", conn);

            return oReport.ExportToHtmlFile(__filename);

        }

        
    }
}
