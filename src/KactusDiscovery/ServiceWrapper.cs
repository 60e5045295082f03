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
        /// valueA is the application server's host and valueB its port. The service listens at
        /// net.tcp://valueA:valueB/ followed by the contract interface's name.
        /// </summary>
        public ServiceWrapper(String valueA, String valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
