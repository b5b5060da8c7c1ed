using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session-bound WCF channel to the application server. valueA is the server's host
    /// name or address and valueB its port; the service listens at net.tcp://host:port/ContractName.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            this.Channel = factory.CreateChannel();
        }
    }
}
