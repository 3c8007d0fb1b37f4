/*
 * COM dual interface exposing a counted, integer-indexed collection of LabelField objects.
 */
using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 标签组件集合
	/// </summary>
	[ComImport]
	[Guid("44ECEA7F-B0F8-4F79-8372-04571F4574D7")]
	[TypeLibType (TypeLibTypeFlags.FDispatchable| TypeLibTypeFlags.FNonExtensible| TypeLibTypeFlags.FDual)]
	public interface LabelFields
	{
		/// <summary>
		/// 标签个数
		/// </summary>
		[DispId(1)]int LabelFieldCount{get;}
		/// <summary>
		/// Looks up a label by item number through dispatch id 2 and returns it marshaled as a COM
		/// interface.
		/// </summary>
		[DispId(2)]LabelField this[int nItemNo]{[return: MarshalAs(UnmanagedType.Interface)] get;}
	}
}
