/*
 * Declares a dual COM interface describing one column of a record: its name, value, type, key
 * flag, length and source table and column. Every call goes through COM interop to the
 * implementing component, and each member is bound by its dispatch ID. Value is the only settable
 * member; all the others are get-only.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace IxmeVio.Net.IData
{
    /// <summary>
    /// COM interface for one field of a record. The Guid and DispIds must match the implementing
    /// component.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("55F713E5-98A5-4EBD-831A-72D4877B6B8C")]
    public interface IQField
    {
        /// <summary>
        /// 字段名
        /// </summary>
        [DispId(1)]
        string Name
        {
            // The name comes back as a BSTR and is marshalled to a managed string.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// 字段值
        /// </summary>
        [DispId(2)]
        object Value
        {
            // The value travels as a VARIANT, so the returned object holds whatever type the
            // component places in it.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            // Setting marshals the object back into a VARIANT under the same DispId as the getter,
            // forming a get/put pair.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// 字段类型
        /// </summary>
        [DispId(3)]
        IxmeVioTypeEnum Type
        {
            // With no MarshalAs, the enum is marshalled as its underlying integer value.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
            get;
        }

        /// <summary>
        /// 是否是主键列
        /// </summary>
        [DispId(4)]
        bool IsKeyColum
        {
            // With no MarshalAs on a COM interface, bool is marshalled as VARIANT_BOOL.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            get;
        }

        /// <summary>
        /// 字段长度
        /// </summary>
        [DispId(5)]
        int Length
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
            get;
        }

        /// <summary>
        /// 基础表名
        /// </summary>
        [DispId(6)]
        string BaseTableName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// 基础列名
        /// </summary>
        [DispId(7)]
        string BaseColumnName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
