using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a session channel of contract T to the application server listening at
    /// net.tcp://{pStServidor}:{pStPuerto}/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <summary>
        /// pStServidor is the server's host name or address, pStPuerto its TCP port.
        /// </summary>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            var lDireccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", pStServidor, pStPuerto, typeof(T).Name));

            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), lDireccion).CreateChannel();
        }
    }
}
