using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF channel of contract T on the application server. The contract requires a
    /// session, which net.tcp carries.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The service listens at net.tcp://host:port/ followed by the contract interface's name.
        /// </summary>
        public ServiceWrapper(String host, String port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
