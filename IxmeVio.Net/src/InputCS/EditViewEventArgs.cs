using System;
using System.Windows.Forms;

namespace IxmeVio.Net.InputCS
{
    /// <summary>
    /// 在创建编辑控件之前
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BeforeCreateEditControlEventArgs : System.EventArgs
    {
        /// <summary>
        ///  请原样返回，不要改变数据
        /// </summary>
        public IxmeVio.Net.InputLib.EditField field = null;
        /// <summary>
        ///  可指定构建的组件
        /// </summary>
        public IFieldDisplay control = null;
    }
    /// <summary>
    /// 在子控件XML之前改变XML信息
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BeforeReadChildXMLEventArgs : System.EventArgs
    {
        /// <summary>
        ///  XML文本
        /// </summary>
        public string xml;
    }
}
