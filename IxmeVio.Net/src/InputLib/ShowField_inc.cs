/*
 * Declares COM dual interfaces for display fields. ShowFields gives a count, names and indexed
 * ShowField items. Each ShowField exposes its display properties and the RealField it links to
 * from the input-field interfaces.
 */
using System;

using System.Windows.Forms;


using System.Runtime.InteropServices;
namespace IxmeVio.Net.InputLib {
    [ComImport]
    [Guid("192458E0-05FC-4898-A691-7F9246C49F85")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ShowField {
        [DispId(1)]string CaptionText { [DispId(1)]get; }
        [DispId(2)]string Context { [DispId(2)]get; }
        [DispId(3)]int Align { [DispId(3)]get; }
        [DispId(4)]string Format { [DispId(4)]get; }
        [DispId(5)]int ContextType { [DispId(5)]get; }
        [DispId(6)]RealField RealField { [DispId(6)]get; }
    }

    [ComImport]
    [Guid("6C1192AF-D7ED-407C-914E-0A54FC479EF9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface ShowFields {
        [DispId(1)]int ShowFieldCount { [DispId(1)]get; }
        /// <summary>
        /// DispIds need not be contiguous, but each must equal the id the component's type library
        /// assigns.
        /// </summary>
        [DispId(2)]ShowField this[int nItemNo] { [DispId(2)]get; }


        [DispId(4)]string ShowFieldNames { [DispId(4)]get; }
    }
}
