/*
 * Declares COM interop interfaces of the report engine by GUID. These are dual interfaces, so
 * vtable calls follow declaration order and late-bound calls follow DispIds; both must match the
 * server's type library, and members must not be reordered. IPart reaches its fields by index, and
 * IField gives a field's left position, text and alignment.
 */
using System;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Report {
    /// <summary>
    /// 打印缓冲：ExportToPrintBuffer 之后按行取文本、写文件或画到设备上下文。
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("31A68271-3130-4911-815D-F866A862A0EB")]
    public interface IExportPrint {
        /// <summary>
        /// 列之间用 sSplit 分隔；sFile 为 null 时只写入缓冲，由 GetExportText 读取。
        /// </summary>
        [DispId(1)]void ExportToFile(string sSplit, string sFile);
        /// <summary>
        /// 超出最后一行时返回 null。
        /// </summary>
        [DispId(2)]string GetExportText(int nLineNo);
        [DispId(3)]object GetParam4PaperInPixel(enumQParam4Paper param);
        [DispId(4)]void SetParam4PaperInPixel(enumQParam4Paper param, int newVal);
        /// <summary>
        /// The device context travels as a 32-bit int.
        /// </summary>
        [DispId(5)]void Draw(int hDC, int nPageNo);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("2B37B8A4-C8D1-432F-ADEA-58ABB17B380C")]
    public interface IPart {
        /// <summary>
        /// Each accessor carries the same DispId as its property so late-bound access resolves to
        /// it.
        /// </summary>
        [DispId(1)]int FieldCount { [DispId(1)]get; }
        [DispId(2)]IField GetField(int nItemNo);
        /// <summary>
        /// The property is write-only; callers can only switch a part's export on or off.
        /// </summary>
        [DispId(3)]bool EnableExport { [DispId(3)]set; }
        [DispId(4)]enumQPartPosition Position { [DispId(4)]get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("ADB005F4-985F-48E3-922B-C056B44E1AB7")]
    public interface IField {
        [DispId(1)]int PositionLeft { [DispId(1)]get; }
        [DispId(2)]string Text { [DispId(2)]get; }
        [DispId(3)]enumQFieldAglin Align { [DispId(3)]get; }
    }

    /// <summary>
    /// No members are declared, so an IMaps can only be held or passed on.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("F9DEC0B9-A4ED-4589-9117-6D46E3E7C4C0")]
    public interface IMaps {
    }
}
