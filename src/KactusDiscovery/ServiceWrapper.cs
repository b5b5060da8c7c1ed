using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session-bound WCF channel to the application server, which listens at
    /// net.tcp://host:port/ContractName; host is its name or address.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            this.Channel = factory.CreateChannel();
        }
    }
}
