/*
 * Runs a report export and turns its text output into a list of lines or a DataTable. The public
 * ExportToDataTable overloads call ExportToArray to collect the lines, then the private
 * ExportToDataTable reads them. In that table the first line gives the column names and each later
 * line gives one row. Each line is split on the __split character. FindDatatableColum separately
 * looks up a column index by name or number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.CSCore
{
    [ComVisible(false)]
    public class _ExportToMemory
    {
        
        /// <summary>
        /// Holds the single character with code point 5. It is passed to the export step and is
        /// also what every collected line is split on, so both uses depend on this one value.
        /// </summary>
        private static string __split = char.ConvertFromUtf32(5);
        /// <summary>
        /// Returns the zero-based position of the first column whose name equals name, ignoring
        /// case. If no name matches, it parses name as an integer and returns that number as
        /// parsed, so the result can fall outside the column range. For example, "2" with no column
        /// named "2" gives 2, and "abc" gives -1.
        /// </summary>
        internal static int FindDatatableColum(object name, DataTable tb)
        {
            if (name == null) return -1;
            if (tb == null) return -1;

            string s1 = name.ToString().ToLower();
            if (string.IsNullOrEmpty(s1)) return -1;

            int i = -1;
            foreach (DataColumn dc in tb.Columns)
            {
                // The counter is raised before empty names are skipped, so i stays equal to the
                // column's real position.
                i++;
                string s = dc.ColumnName;
                if (string.IsNullOrEmpty(s)) continue;
                s = s.ToLower();

                if (s1 == s) return i;
            }
            // int.Parse throws on text that is not a number; the empty catch turns that into the
            // -1 below.
            try
            {
                return int.Parse(s1);
            }
            catch { }
            return -1;
        }
        /// <summary>
        /// An empty list gives a table with no columns and no rows. A row with more fields than
        /// there are header columns makes Rows.Add throw. A row with fewer fields leaves the
        /// remaining cells at their defaults.
        /// </summary>
        private static DataTable ExportToDataTable(List<string> outlines)
        {
            DataTable dt = new DataTable();

            int i = 0;
            foreach (string s in outlines)
            {
                if (i == 0)
                {
                    string[] sp = s.Split(__split.ToCharArray());
                    foreach (string ss in sp) dt.Columns.Add(ss);
                }
                else
                {
                    string[] sp = s.Split(__split.ToCharArray());
                    dt.Rows.Add(sp);
                }

                i++;
            }
            return dt;
        }


        /// <summary>
        /// Loads the template into a new export object and returns false if that fails, leaving ary
        /// untouched.
        /// </summary>
        public static bool ExportToArray(Net.IData.IQConnection conn,string xml, _ReportParam param, List<string> ary)
        {
            Report.IExport oReport = Report.QHelper.CreateExportClass();
            if (!oReport.ReadTemplateXML(xml)) return false;
            return ExportToArray(conn, oReport, param, ary);
        }

        /// <summary>
        /// Returns false if the report has no top part or no body part. Lines are appended to ary,
        /// which is not cleared first.
        /// </summary>
        public static bool ExportToArray(Net.IData.IQConnection conn,  Report.IExport oReport, _ReportParam param, List<string> ary)
        {
            if(conn!=null)oReport.SetConnection("", conn);
            
            Report.IExport1 thisExport = oReport.Export1;
            int partCount = thisExport.PartCount;
            Report.IPart topPart = null;
            Report.IPart bodyPart = null;
            for (Int32 i = 0; i < partCount; i++)
            {
                Report.IPart part = thisExport.GetPart(i);
                // Every part is disabled here. If several parts share a position, the last one
                // found is the one kept and re-enabled below.
                part.EnableExport = false;
                if (part.Position == Report.enumQPartPosition.enumQPosTop) topPart = part;
                if (part.Position == Report.enumQPartPosition.enumQPosBody) bodyPart = part; 
            }
            if (topPart == null) return false;
            if (bodyPart == null) return false;
            topPart.EnableExport = true;
            bodyPart.EnableExport = true;
            Report.IExportPrint exportPrint = oReport.ExportPrint;
            if (param != null)
            {

                // Each key and value of param is passed to the report as a parameter before the
                // print buffer is built.
                foreach (string key in param.Keys)
                {
                    oReport.SetParameter(key, param[key]);
                }
            }
            oReport.ExportToPrintBuffer();
            exportPrint.ExportToFile(__split, null);
            int j = 0;
            string s = string.Empty;
            // Reads the exported lines by index from 0 and stops at the first null.
            while ((s = exportPrint.GetExportText(j))!=null)
            {
                ary.Add(s);
                j++;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the export fails, otherwise the table built from the lines.
        /// </summary>
        public static DataTable ExportToDataTable(IData.IQConnection conn, string xml,_ReportParam param)
        {
            List<string> ary = new List<string>();
            if (!ExportToArray(conn,xml, param, ary)) return null;
            return ExportToDataTable(ary);
        }
        public static DataTable ExportToDataTable(IData.IQConnection conn, Report.IExport oReport, _ReportParam param)
        {
            List<string> ary = new List<string>();
            if (!ExportToArray(conn, oReport, param, ary)) return null;
            return ExportToDataTable(ary);
        }
    }
}
