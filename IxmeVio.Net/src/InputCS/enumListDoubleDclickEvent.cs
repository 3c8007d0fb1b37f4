using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputCS
{
	/// <summary>
	/// 列表双击时的动作
	/// </summary>
	[ComVisible(false)]
	public enum enumListDoubleDclickEvent
	{
		/// <summary>
		/// 什么也不做
		/// </summary>
		enumDoNothing = -1,
		/// <summary>
		/// 编辑
		/// </summary>
		enumDoEdit = 0,
		/// <summary>
		/// 浏览
		/// </summary>
		enumDoView = 1,
		/// <summary>
		/// 删除
		/// </summary>
		enumDoDel = 2
	}
}
