// Stand-in for the application server, a host program that cannot be had here: it hosts
// AppServerService on net.tcp so that the bridge's calls reach a real WCF service.
using System;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>Opens the stand-in on net.tcp://localhost:{port}/ with the given provider names.</summary>
        public static ServiceHost Start(int port, params string[] providerNames)
        {
            AppServerService.ProviderNames = providerNames;
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        // AppServer.exe 8731 Empleados Nomina
        public static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/; press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }
    }
}
