/*
 * Exports a report template, given as XML text, to an HTML file, a tab-separated text file or an
 * on-screen preview. The one-argument HTML and text forms ask for a file name and do nothing on
 * cancel. The forms with a file name build an export object, read the template and stop silently
 * if it cannot be read. All picture forms funnel into the three-argument overload, which shows a
 * _ExportPictureBox inside a modal window.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using IxmeVio.Net.Report;
using System.Drawing;

namespace IxmeVio.Net.CSCore
{
    [System.Runtime.InteropServices.ProgId("IxmeVio.Net.CSCore.QHelper")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class QHelper
    {
        public void ExportToHtml(string xml)
        {
            SaveFileDialog savefile = new SaveFileDialog();
            savefile.Filter = "HTML File(*.htm)|*.htm";
            if (savefile.ShowDialog() != DialogResult.OK) return;
            ExportToHtml(xml, savefile.FileName);
        }

        public void ExportToHtml(string xml, string file)
        {
            IExport oReport = Report.QHelper.CreateExportClass();
            // An unreadable template writes no file and reports nothing.
            if (oReport.ReadTemplateXML(xml) == false) return;
            oReport.ExportToHtmlFile(file);
        }

        public void ExportToText(string xml)
        {
            SaveFileDialog savefile = new SaveFileDialog();
            savefile.Filter = "TEXT File(*.txt)|*.txt";
            if (savefile.ShowDialog() != DialogResult.OK) return;
            ExportToText(xml, savefile.FileName);
        }

        public void ExportToText(string xml, string file)
        {
            IExport oReport = Report.QHelper.CreateExportClass();
            if (oReport.ReadTemplateXML(xml) == false) return;
            oReport.ExportToPrintBuffer();
            IExportPrint print = oReport as IExportPrint;
            // The print buffer filled above is written out with columns separated by tabs.
            print.ExportToFile("\t", file);
        }

        public void ExportToPicture(string xml)
        {
            // With null data and parameters, the report gets no connection and no parameters,
            // since AddReport skips both when null.
            ExportToPicture(xml, null, null);
        }

        public void ExportToPicture(string xml, IxmeVio.Net.IData.IQConnection data)
        {
            ExportToPicture(xml, data, null);
        }

        public void ExportToPicture(string xml, IxmeVio.Net.IData.IQConnection data, Dictionary<string, string> param)
        {
            Form form = new Form();
            _ExportPictureBox box = new _ExportPictureBox();
            box.Dock = DockStyle.Fill;
            box.Location = new System.Drawing.Point(0, 0);
            box.Name = "dtEditControl1";
            // The box starts at the form's client size, and Dock.Fill then keeps it matching when
            // the window is resized.
            box.Size = new Size(555, 375);
            box.TabIndex = 0;
            form.ClientSize = new System.Drawing.Size(555, 375);
            form.Controls.Add(box);
            // The report is loaded before the form is shown; ShowDialog blocks until the window is
            // closed.
            box.AddReport(data, xml, param);
            // The window opens even if AddReport returned false, and then paints only white.
            form.Name = "输出图片";
            form.Text = "输出图片";
            form.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            form.Dispose();
        }

    }
}
