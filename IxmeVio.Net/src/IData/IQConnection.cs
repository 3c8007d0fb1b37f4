/*
 * Declares the managed view of a COM dual interface for a database connection: opening and
 * closing, running SQL with or without a recordset, fetching a single value, listing tables and
 * reading connection details. Strings cross the boundary as BSTR, and ExecuteToOneValue's result
 * comes back as a VARIANT mapped to object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Data;
namespace IxmeVio.Net.IData
{
    /// <summary>
    /// ComImport with this GUID binds the interface to an existing COM interface ID. For a dual
    /// interface the member order here fixes the vtable slot order, so members must not be
    /// reordered or inserted in between.
    /// </summary>
    [ComImport, Guid("23EBA628-12D8-4E38-8B3D-3C9C17DE78A5")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IQConnection
    {
        /// <summary>
        /// 执行带结果的SQL
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IQRecordset Execute([MarshalAs(UnmanagedType.BStr), In] string sSQL);

        /// <summary>
        /// 执行不带结果的SQL
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void ExecuteNonQuery([MarshalAs(UnmanagedType.BStr), In] string sSQL);
        /// <summary>
        /// 打开连接
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Open();

        /// <summary>
        /// 连接的连接串
        /// </summary>
        [DispId(4)]
        string ConnStr { 
            // Getter and setter share DispId 4, as a property get/put pair does through IDispatch.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }
        /// <summary>
        /// 连接的驱动信息
        /// </summary>
        [DispId(5)]
        string DRIVER
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// 弹出对话框定义连接
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        bool PopupDlg([In, ComAliasName("stdole.OLE_HANDLE")] int hWnd);
        /// <summary>
        /// 关闭连接
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        void Close();
        /// <summary>
        /// 是否是ORACLE量连接
        /// </summary>
        [DispId(8)]
        bool IsOracle
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
            get;
        }
        /// <summary>
        /// 表的数量
        /// </summary>
        [DispId(9)]
        int TableCount
        {
            // TableCount bounds the index that GetTableName accepts.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
            get;
        }

        /// <summary>
        /// 按序号【0，tablecount - 1】取得表名
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall),DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetTableName([In] int nItemNo);
        /// <summary>
        /// 取得单个值
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ExecuteToOneValue([MarshalAs(UnmanagedType.BStr), In] string sSQL);

        /// <summary>
        /// Unlike every other member here, ToDataSet has no DispId attribute, so this declaration
        /// does not fix its dispatch ID. As the last member, it takes the final vtable slot.
        /// </summary>
        DataSet ToDataSet();
         

    }
}
