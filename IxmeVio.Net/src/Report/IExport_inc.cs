/*
 * Declares the COM dual interfaces of a report export component. Through IExport, callers set
 * connections, parameters and the main SQL, read or write templates, and export to Excel, an HTML
 * file, a print buffer or a database. Its Export1 and ExportHtml properties return further
 * interfaces from the same component, which handle parts, HTML line positions, maps and HTML text.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Report {
    /// <summary>
    /// FNonExtensible means the IDispatch side offers only the members declared here, and
    /// late-bound callers cannot reach extra members added at run time.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [Guid("66DE23D6-151D-436A-BB93-CB26AA775952")]
    public interface IExport1 {
        /// <summary>
        /// These three properties are set-only, so their values cannot be read back through this
        /// interface.
        /// </summary>
        [DispId(1)]int WndForInceptMsg { [DispId(1)]set; }
        [DispId(2)]bool ShowWhenFinishExcel{ [DispId(2)]set; }
        [DispId(3)]bool GroupInExcel { [DispId(3)]set; }
        [DispId(4)]void RemoveAllHtmlTemplate();
        //参数信息
        [DispId(5)]int ParameterCount { [DispId(5)]get;}
        [DispId(6)]string GetParameterName(int nItemNo);

        //PART
        [DispId(7)]int PartCount { [DispId(7)]get;}
        [DispId(8)]IPart AddPart(enumQPartPosition pos);
        [DispId(9)]void RemovePart(int nPartNo);
        [DispId(10)]IPart GetPart(int nPartNo);

        [DispId(11)]string HtmlTemplate { [DispId(11)]get; [DispId(11)]set; }

        //HTML
        [DispId(12)]int GetLinePosition(int nLineNo);
        [DispId(13)]void SetLinePosition(int nLineNo, int newVal);
        [DispId(14)]void LineInsert(int nLineNo, int nPos);
        [DispId(15)]void LineRemove(int nLineNo);

        //MAP
        [DispId(16)]IMaps Maps{[DispId(16)]get;}

        //处理EXCEL
        [DispId(17)]bool Quick4Excel { [DispId(17)]set; }

        //打印
        [DispId(18)]bool PrintBkImage { [DispId(18)]get; [DispId(18)]set; }

        [DispId(19)]int GetFieldLeftInPiex(IField pField);
        [DispId(20)]int GetFieldRightInPiex(IField pField);

        [DispId(21)]bool ExportOrderEsc { [DispId(21)]get; [DispId(21)]set; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [Guid("B50D527F-34B4-48A8-A314-2BCD39D892EA")]
    public interface IExportHtml {
        [DispId(2)]string GetHtmlText(enumQPartPosition pos, int nLineNo);
        /// <summary>
        /// The out object parameter is marshaled as a VARIANT, so the runtime type of pVal can
        /// differ from call to call. The enumQOutType4Html result comes back alongside it.
        /// </summary>
        [DispId(3)]enumQOutType4Html GetHtmlText1(enumQPartPosition pos, int nLineNo, int nSubLineNo, out object pVal);
        [DispId(4)]enumQOutType4Html GetImg(int nImgNo, out object pVal);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("ED6EDC31-78DC-4F76-8AF5-F04E775CB16F")]
    public interface IExport {
        /// <summary>
        /// Connection strings, connections and parameters are keyed by name. For strings, the
        /// getter and setter take the same name and the same bIsCrypt flag.
        /// </summary>
        [DispId(1)]string GetConnectionString(string sName, bool bIsCrypt);
        [DispId(2)]void SetConnectionString(string sName, bool bIsCrypt, string newVal);
        /// <summary>
        /// Connections travel as bare IDispatch objects, so the caller holds a late-bound COM
        /// object rather than a typed interface.
        /// </summary>
        [DispId(3)][return: MarshalAs(UnmanagedType.IDispatch)]object GetConnection(string sName);
        [DispId(4)]void SetConnection(string sName, [MarshalAs(UnmanagedType.IDispatch)]object newVal);
        [DispId(5)]string GetParameter(string sName);
        [DispId(6)]void SetParameter(string sName, string newVal);

        /// <summary>
        /// 主SQL
        /// </summary>
        [DispId(7)]string MainSQL { [DispId(7)]get; [DispId(7)]set; }

        /// <summary>
        /// 设置当前Excel的位置，控制可视范围
        /// </summary>
        [DispId(8)]void SetExcelPos(int x, int y);

        /// <summary>
        /// 读取模板
        /// </summary>
        [DispId(9)]bool ReadTemplateXML(object vXML);
        [DispId(10)]bool WriteTemplateXML(string sFileName);

        /// <summary>
        /// 将页面内容导入到Excel表中
        /// </summary>
        [DispId(11)]bool ExportToExcel(object vParam);
        [DispId(12)]bool ExportToHtmlFile(string sFile);
        [DispId(13)]bool ExportToPrintBuffer();
        //读取HTML缓冲
        [DispId(14)]enumQOutType4Html GetHtmlBuffer(int nItemNo, out object pVal);

        [DispId(15)]string GetErrorInfo(int nItemNo);
        [DispId(16)]string GetValue(string sParam);

        //输出的类型
        [DispId(17)]object OutType { [DispId(17)]get; }

        //打印
        [DispId(18)]IExportPrint ExportPrint { [DispId(18)]get; }

        [DispId(19)]IQPie FindFirstChart();

        /// <summary>
        /// Export1 and ExportHtml return the secondary interfaces, so calls for parts, line
        /// positions and HTML text go through them rather than through IExport.
        /// </summary>
        [DispId(20)]IExport1 Export1 { [DispId(20)]get; }

        [DispId(21)]object ExportToDB();

        [DispId(22)]void SetCurPageRange(int nStartNo, int nEndNo);
        [DispId(23)]IExportHtml ExportHtml { [DispId(23)]get; }

        //当前页面中HTML的行数
        [DispId(24)]int GetTotalLine(enumQPartPosition pos);
    }
}
