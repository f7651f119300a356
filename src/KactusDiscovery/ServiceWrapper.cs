using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a session channel of contract T to the application server listening at
    /// net.tcp://{valueA}:{valueB}/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <summary>
        /// valueA is the server's host name or address, valueB its TCP port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            var lDireccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));

            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), lDireccion).CreateChannel();
        }
    }
}
