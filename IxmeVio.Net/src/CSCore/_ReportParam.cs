using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.CSCore
{
    // 输出参数配置
    [ComVisible(false)]
    public class _ReportParam : Dictionary<string, string>
    {
        /// <summary>
        /// 输出窗体的图标
        /// </summary>
        public object Icon = null;

        /// <summary>
        /// Export 的 ItemTag 可能需要的对象
        /// </summary>
        public Dictionary<string, object> ItemTag = new Dictionary<string, object>();

        /// <summary>
        /// 从Dictionary集成的东西转过来
        /// </summary>
        /// <param name="dic"></param>
        public void FromDictionary(Dictionary<string, string> dic)
        {
            foreach (string name in dic.Keys)
            {
                // Add throws on a key already present, so calling this twice with overlapping keys
                // fails partway.
                this.Add(name, dic[name]);
            }
        }
    }
}
