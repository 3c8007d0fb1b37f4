using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputCS
{
	/// <summary>
	/// 列表数据变更类型
	/// </summary>
	[ComVisible(false)]
	public enum enumListViewDataChangeType
	{
		/// <summary>
		/// 什么也不做
		/// </summary>
		enumDataChangeNone		=	-1,
		/// <summary>
		/// 添加
		/// </summary>
		enumDataChangeAppend	=	0,	
		/// <summary>
		/// 修改
		/// </summary>	
		enumDataChangeEdit		=	1,
		/// <summary>
		/// 删除
		/// </summary>        
		enumDataChangeDel		=	2
	}
}
