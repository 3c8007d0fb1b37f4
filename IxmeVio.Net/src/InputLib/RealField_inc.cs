/*
 * Declares the COM dual interfaces through which .NET code reads field definitions from a
 * registered COM component. RealFields gives a count, indexed access and lookup by name, and each
 * of these returns a RealField that exposes one field's properties. ComImport means no code lives
 * here: every call goes to the COM object, through the vtable or through IDispatch by DispId.
 */
using System;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib {
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("1BC86DCB-4C58-4812-ABB3-B31E0974C6FE")]
    public interface RealFields {
        /// <summary>
        /// Member order must match the component's vtable, so reordering or inserting members
        /// breaks early-bound calls even when the DispIds stay right.
        /// </summary>
        [DispId(1)]int RealFieldCount { [DispId(1)] get; }
        [DispId(2)]RealField this[int nItemNo] {[DispId(2)]get;}
        [DispId(3)]RealField FindReadField(string sFieldName);
        [DispId(4)]string KeyNames { [DispId(4)]get; }
        [DispId(5)]string RealFieldNames { [DispId(5)]get; }
        [DispId(6)]object GetDefaultValue(int nItemNo, int nTm);
    }




    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("75E11029-E98F-40AA-97FB-E14630B1E0D5")]
    public interface RealField {
        [DispId(1)]Dic Dic { [DispId(1)]get; }
        /// <summary>
        /// Marshaled as a bare IDispatch, so callers get a late-bound object rather than a typed
        /// interface.
        /// </summary>
        [DispId(2)]object QField{ [DispId(2)][return: MarshalAs(UnmanagedType.IDispatch)]get; }
        [DispId(3)]bool DicIsEnableEmpty { [DispId(3)]get; }
        [DispId(4)]bool DicIsFillKey { [DispId(4)]get; }
        [DispId(5)]object DefaultValue { [DispId(5)]get; }
        [DispId(6)]bool IsKeyColum { [DispId(6)]get; }
        [DispId(8)]string FieldName{ [DispId(8)]get; }
        [DispId(9)]int DefaultValueType { [DispId(9)]get; }
        [DispId(10)]int DefaultValueLoadTm { [DispId(10)]get; }
    }
}
