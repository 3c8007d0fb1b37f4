using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace IxmeVio.Net.Wcf
{
    /// <summary>
    /// Server host of the WCF data service: opens the database through MyDataWCF.OpenDataBase
    /// (its dialog, remembered in wcf4qreport.ini) and serves MyDataWCF as IDataWCF on this
    /// machine until it is stopped. The address is the client's default, on port WCF_PORT (8088).
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main()
        {
            string port = Environment.GetEnvironmentVariable("WCF_PORT");
            string url = "http://localhost:" + (string.IsNullOrEmpty(port) ? "8088" : port) + "/IxmeVio.svc/IxmeVioWCF";
            if (!MyDataWCF.OpenDataBase(null))
                return 1;

            ServiceHost host = new ServiceHost(typeof(MyDataWCF));
            BasicHttpBinding bind = (BasicHttpBinding)MyDataWCF.GetBind();
            bind.HostNameComparisonMode = HostNameComparisonMode.Exact;
            host.AddServiceEndpoint(typeof(IDataWCF), bind, url);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().HttpHelpPageEnabled = false;
            host.Open();
            Console.WriteLine("[{0}]WCF服务已启动: {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
