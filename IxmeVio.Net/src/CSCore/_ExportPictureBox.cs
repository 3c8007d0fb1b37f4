/*
 * Renders report exports on a scrollable surface. The AddReport overloads adapt each data source
 * to an IQConnection and funnel into two core overloads, which create a COM export object, load
 * the template, bind the connection and parameters, build the print buffer, then queue the export
 * in __reports and invalidate. The Paint handler measures the largest page width and height over
 * the queued reports and resizes the scroll area through SetScroll. It then draws all reports into
 * one cache bitmap and scales that bitmap by PictureSale into an off-screen view bitmap. SetScroll
 * and the painter share __width, __height and __sale, so the scroll area and the drawn image agree
 * on the scaled size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using IxmeVio.Net.Report;
using IxmeVio.Net.IData;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.CSCore
{
    [ComVisible(false)]
    public class _ExportPictureBox : ScrollableControl
    {
        /// <summary>
        /// Created by InitializeComponent and released only in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Reports in the order they were added; index 0 is drawn first over a white fill, and each
        /// later one is drawn on top of it.
        /// </summary>
        private List<IExport> __reports = new List<IExport>();

        /// <summary>
        /// Zoom factor used both when painting and when sizing the scroll area; 1 means actual
        /// pixel size.
        /// </summary>
        private double __sale = 1;
        /// <summary>
        /// Largest page width and height seen at the last paint; they start at 100 so the scroll
        /// area has a size before any report exists.
        /// </summary>
        private int __width = 100;
        private int __height = 100;

        public _ExportPictureBox()
        {
            InitializeComponent();
            this.Paint += new System.Windows.Forms.PaintEventHandler(this._ExportPictureBox_Paint);
            // With the default fields this sets AutoScrollMinSize to 101 x 101.
            SetScroll();
        }
        private void SetScroll()
        {
            // The +1 matches the cache bitmap in the Paint handler, which is one pixel larger than
            // the page: width 200 at zoom 1.5 gives 200*1.5+1 = 301 here and (int)(201*1.5) = 301
            // when drawn.
            double d1 = (__width * __sale) + 1;
            double d2 = (__height * __sale) + 1;
            AutoScrollMinSize = new Size((int)d1, (int)d2);
            // Invalidating makes a zoom change repaint at once.
            this.Invalidate();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public double PictureSale
        {
            set
            {
                // The value is used as given; a zoom of zero gives a 1 x 1 scroll area and a drawn
                // image of zero size.
                this.__sale = value;
                SetScroll();

            }
            get
            {
                return this.__sale;
            }
        }

        //AddReport方法

        public bool AddReport(DbConnection conn, string xml, Dictionary<string, string> param)
        {
            // Each overload below only adapts its source to an IQConnection, passing null
            // parameters when none are given, and ends in AddReport(IQConnection, string,
            // Dictionary).
            IxmeVio.Net.Dataset.IxmeVioDB c = new Net.Dataset.IxmeVioDB(conn);
            return this.AddReport(c, xml, param);
        }
        public bool AddReport(DbConnection conn, string xml)
        {
            IxmeVio.Net.Dataset.IxmeVioDB c = new Net.Dataset.IxmeVioDB(conn);
            return this.AddReport(c, xml, null);
        }

        //sql server 数据库连接
        public bool AddReport(System.Data.SqlClient.SqlConnection conn, string xml, Dictionary<string, string> param)
        {
            IxmeVio.Net.Dataset.IxmeVioDB c = new Net.Dataset.IxmeVioDB(conn);
            return this.AddReport(c, xml, param);
        }
        public bool AddReport(System.Data.SqlClient.SqlConnection conn, string xml)
        {
            IxmeVio.Net.Dataset.IxmeVioDB c = new Net.Dataset.IxmeVioDB(conn);
            return this.AddReport(c, xml, null);
        }
        //Ole数据库连接
        public bool AddReport(System.Data.OleDb.OleDbConnection conn, string xml, Dictionary<string, string> param)
        {
            IxmeVio.Net.Dataset.IxmeVioDB c = new Net.Dataset.IxmeVioDB(conn);
            return this.AddReport(c, xml, param);
        }
        public bool AddReport(System.Data.OleDb.OleDbConnection conn, string xml)
        {
            IxmeVio.Net.Dataset.IxmeVioDB c = new Net.Dataset.IxmeVioDB(conn);
            return this.AddReport(c, xml, null);
        }
        //文件数据库连接
        public bool AddReport(string data, string xml, Dictionary<string, string> param)
        {
            IData.IQConnection conn = new Net.Text.IxmeVio(data);
            return this.AddReport(conn, xml, param);
        }
        public bool AddReport(string data, string xml)
        {
            IData.IQConnection conn = new Net.Text.IxmeVio(data);
            return this.AddReport(conn, xml, null);
        }
        //ListView数据库连接
        public bool AddReport(ListView list, string xml, Dictionary<string, string> param)
        {
            IData.IQConnection conn = new Net.List.IxmeVio(list);
            return this.AddReport(conn, xml, param);
        }
        public bool AddReport(ListView list, string xml)
        {
            IData.IQConnection conn = new Net.List.IxmeVio(list);
            return this.AddReport(conn, xml, null);
        }
        //DataSet数据库连接
        public bool AddReport(DataSet set, string xml, Dictionary<string, string> param)
        {
            IData.IQConnection conn = new Net.Dataset.IxmeVio(set);
            return this.AddReport(conn, xml, param);
        }
        public bool AddReport(DataSet set, string xml)
        {
            IData.IQConnection conn = new Net.Dataset.IxmeVio(set);
            return this.AddReport(conn, xml, null);
        }
        //List<>对象数据库连接
        public bool AddReport(System.Collections.IList list, string xml)
        {
            IData.IQConnection conn = IxmeVio.Net.IData.QHelper.ConnFromList(list);
            return this.AddReport(conn, xml, null);
        }
        public bool AddReport(System.Collections.IList list, string xml, Dictionary<string, string> param)
        {
            IData.IQConnection conn = IxmeVio.Net.IData.QHelper.ConnFromList(list);
            return this.AddReport(conn, xml, param);
        }
        public bool AddReport(IntPtr listhandle, string xml, Dictionary<string, string> param)
        {
            IData.IQConnection conn = IxmeVio.Net.IData.QHelper.CreateListControlConnection();
            // The window handle is passed as its decimal text in ConnStr; for example, a handle of
            // 0x1A2B becomes "6699".
            conn.ConnStr = listhandle.ToString();
            return this.AddReport(conn, xml, param);
        }
        public bool AddReport(IntPtr listhandle, string xml)
        {
            IData.IQConnection conn = IxmeVio.Net.IData.QHelper.CreateListControlConnection();
            conn.ConnStr = listhandle.ToString();
            return this.AddReport(conn, xml, null);
        }

        //无ConnStr的AddReport

        public bool AddReport(string xml)
        {
            // The cast selects the IQConnection overload; with a null connection, SetConnection is
            // never called.
            return this.AddReport((IQConnection)null, xml, null);
        }
        public bool AddReport(string xml, Dictionary<string, string> param)
        {
            return this.AddReport((IQConnection)null, xml, param);
        }


        // 有ConnStr的AddReport接口

        public bool AddReport(IQConnection conn, string xml, Dictionary<string, string> param)
        {
            // This throws, rather than returning false, when the COM export object cannot be
            // created; only a failed template read returns false.
            IxmeVio.Net.Report.IExport oReport = IxmeVio.Net.Report.QHelper.CreateExportClass();
            if (!oReport.ReadTemplateXML(xml))
                return false;
            return AddReport(conn, oReport, param);
        }

        // 有ConnStr的AddReport接口

        public bool AddReport(IQConnection conn, IExport oReport, Dictionary<string, string> param)
        {
            // The connection is bound under an empty name, then the parameters are set, so both
            // are in place when ExportToPrintBuffer runs.
            if (conn != null)
                oReport.SetConnection(string.Empty, conn);
            if (param != null)
            {
                foreach (string key in param.Keys)
                {
                    oReport.SetParameter(key, param[key]);
                }
            }
            // A failed export leaves __reports unchanged, so nothing is painted for it.
            if (!oReport.ExportToPrintBuffer())
                return false;
            oReport.ExportPrint.GetParam4PaperInPixel(enumQParam4Paper.enumQPortWidth);
            __reports.Add(oReport);
            // The next Paint picks up the new report's size and draws it.
            this.Invalidate();
            return true;
        }

        public override Color BackColor
        {
            get
            {
                // Always reports a fully transparent colour and ignores assignments; the painter
                // fills the view white itself.
                return Color.FromArgb(0, 0, 0, 0);
            }
            set
            {

            }
        }
        public override Image BackgroundImage
        {
            get
            {
                // No background image is ever stored or drawn.
                return null;
            }
            set
            {

            }
        }

        private void DrawToBitmap(Bitmap bmp0, Net.Report.IExportPrint oPrint0, bool fillwhite)
        {
            // Alignment is reset to 0 before every draw.
            oPrint0.SetParam4PaperInPixel(enumQParam4Paper.enumQAlign, 0);
            Graphics g = Graphics.FromImage(bmp0);
            // Only the first report clears the bitmap, so later reports are drawn over it.
            if (fillwhite)
                g.FillRectangle(Brushes.White, 0, 0, bmp0.Width, bmp0.Height);
            // The device context must be released before the Graphics is disposed, and no GDI+
            // calls may be made on g while it is held.
            IntPtr hdc = g.GetHdc();
            oPrint0.Draw((int)hdc,1);
            g.ReleaseHdc(hdc);
            g.Dispose();
        }

        private void _ExportPictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Everything is composed off-screen in a client-sized bitmap and copied once at the
            // end, so partial drawing is never shown.
            Bitmap bmpView = new Bitmap(this.ClientRectangle.Width,this.ClientRectangle.Height);

            Graphics cg = Graphics.FromImage(bmpView);
            cg.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            cg.FillRectangle(Brushes.White, 0, 0, bmpView.Width, bmpView.Height);

            int iWidthMax=0;
            int iHeightMax=0;
            // First pass: the largest port width and core height across all reports decide the
            // cache and scroll sizes. With no reports, both become 0, which leaves a 1 x 1 scroll
            // area and cache.
            int iCount = this.__reports.Count;
            for(int i=0;i<iCount;i++)
            {
                IxmeVio.Net.Report.IExportPrint oPrint = __reports[i].ExportPrint;
                // The paper values come back as objects and are parsed through their text, so a
                // non-integer text throws.
                int iHeight = int.Parse(oPrint.GetParam4PaperInPixel(enumQParam4Paper.enumQPaperCoreHeight).ToString());
                int iWidth = int.Parse(oPrint.GetParam4PaperInPixel(enumQParam4Paper.enumQPortWidth).ToString());
                if (iHeight > iHeightMax)
                    iHeightMax = iHeight;
                if (iWidth > iWidthMax)
                    iWidthMax = iWidth;
            }
            // SetScroll is called only when the size changes, because its Invalidate would
            // otherwise schedule another paint on every paint.
            if (iWidthMax != __width || iHeightMax != __height)
            {
                this.__width = iWidthMax;
                this.__height = iHeightMax;
                SetScroll();
            }

            // One pixel larger than the largest page, matching the +1 in SetScroll.
            Bitmap bmpCache = new Bitmap(__width+1, __height+1);
            for(int i=0;i<iCount;i++)
            {
                IxmeVio.Net.Report.IExportPrint oPrint = __reports[i].ExportPrint;
                DrawToBitmap(bmpCache, oPrint, i==0);
            }

            // AutoScrollPosition is zero or negative, so the cache is shifted up and left by the
            // scrolled amount and stretched by __sale. For example, scrolled 50 down at zoom 2
            // with a 201-pixel-high cache, it is drawn from y = -50 with height 402.
            cg.DrawImage(bmpCache, new Rectangle(AutoScrollPosition.X, AutoScrollPosition.Y, (int)(bmpCache.Width * __sale), (int)(bmpCache.Height * __sale)), 0, 0, bmpCache.Width, bmpCache.Height, GraphicsUnit.Pixel);
            bmpCache.Dispose();

            cg.Dispose();
            // The view bitmap is copied unscaled at the client origin.
            g.DrawImage(bmpView, 0, 0);
            bmpView.Dispose();
        }
    }
}
