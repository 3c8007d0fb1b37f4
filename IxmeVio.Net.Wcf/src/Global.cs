/*
 * Holds state shared across the assembly: whether the data class forwards calls as a client, the
 * open database operator, a connection string and the default service endpoint.
 */
using IxmeVio.Net.Dataset;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace IxmeVio.Net.Wcf
{
    [ComVisible(false)]
    class Global
    {
        //工作方式
        static bool __atclient = false;
        public static bool IsWorkAsClient { get { return __atclient; } set { __atclient = value; } }
        
        public static IDataOperate Database = null;
        public static string ConnString = string.Empty;

        //远端地址
        public static EndpointAddress epAddress = new EndpointAddress("http://localhost:8088/IxmeVio.svc");

    }
}
