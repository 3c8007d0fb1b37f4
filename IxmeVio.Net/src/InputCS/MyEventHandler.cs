/*
 * Generic delegate for CLR events carrying a sender and typed argument, hidden from COM.
 */
using System;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputCS
{   /// CLR 委托定义
	[ComVisible(false)]
	public delegate void MyEventHandler<T>(System.Object sender, T e);
}
