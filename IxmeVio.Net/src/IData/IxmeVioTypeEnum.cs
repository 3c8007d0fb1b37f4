using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.IData
{
	/// <summary>
	/// 数据类型。
	/// </summary>
	/// 数据类型值对应于ado数据类型
	[Guid("AFA0CB8A-64A9-4940-BD55-A8A824A9BFD2")]
	public enum IxmeVioTypeEnum
	{
		/// <summary>
		/// 未知类型。Adempty
		/// </summary>
		adQEmpty = 0,

		/// <summary>
		/// 整数类型。AdInteger				
		/// </summary>
		adQInteger = 1,

		/// <summary>
		/// 双精度浮点数类型。AdDouble
		/// </summary>
		adQDouble = 2,

		/// <summary>
		/// 布尔类型。AdBoolean
		/// </summary>
		adQBoolean = 3,

		/// <summary>
		/// 日期类型。年月日秒毫秒。AdDate			
		/// </summary>
		adQDate = 4,

		/// <summary>
		/// 字符串类型。
		/// </summary>	
		adQBSTR = 5,

		/// <summary>
		/// 字节类型。
		/// </summary>
		adQChar = 6,

		/// <summary>
		/// 二进制流类型。AdVarBinary
		/// </summary>
		adQBinary = 7
	}
}
