using System.Data;
using System.Runtime.InteropServices;
namespace IxmeVio.Net.Wcf
{
    [ComVisible(true)]
    [ProgId("IxmeVio.Net.Wcf.QTable")]
    class WcfQTable : global::IxmeVio.Net.Dataset.QTable
    {
        private IxmeVio __qdb = null;
        public WcfQTable(IxmeVio qdb, string sSQL, DataTable t) : base(sSQL, t)
        {
            __qdb = qdb;
        }
        public override void Update()
        {
            // Pending changes in __newdatatable take precedence; the full __datatable is written only
            // when no pending table exists. Without __qdb nothing is written.
            if (__qdb != null && __newdatatable != null)
                __qdb.DataTableUpdate(__newdatatable, __sql);
            else if (__qdb != null && __datatable != null)
                __qdb.DataTableUpdate(__datatable, __sql);
            // Cleared even when nothing was written, so a later Update falls back to __datatable.
            __newdatatable = null;
        }
    }
}
