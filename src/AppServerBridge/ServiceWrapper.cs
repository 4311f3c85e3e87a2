using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates a channel of contract T to the application server at net.tcp://{valueA}:{valueB}/,
    /// where valueA is the server's host name and valueB its TCP port. The channel opens on its
    /// first call (under Mono the connection is already made when the channel is created).
    /// </summary>
    internal class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/");
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
