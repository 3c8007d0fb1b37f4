/*
 * Runs a report's Excel export: copies each parameter pair onto the report, attaches the
 * connection when one is given, turns on showing the result when finished, and returns the
 * export's own success flag.
 */
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;
using System.Collections.Generic;

namespace IxmeVio.Net.CSCore
{
    [System.Runtime.InteropServices.ComVisible(false)]
public class _ExportToExcel : __Export
    {
        protected override bool __Do(IQConnection conn, IExport oReport, Dictionary<string, string> param)
        {
            if (oReport == null) return false;
            // A null parameter dictionary is skipped, not treated as an error.
            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    oReport.SetParameter(key, param[key]);
                }
            }
            
           if(conn != null)
                oReport.SetConnection("", conn);
            IExport1 export = oReport.Export1;
            export.ShowWhenFinishExcel = true;
            return oReport.ExportToExcel(0);
        }
    }
}
