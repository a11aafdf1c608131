using System.ServiceModel;

namespace KactusDiscovery
{
    /*
     * Canal WCF (net.tcp, con sesion y seguridad de transporte) hacia el servicio {service} del servidor {server}, p.ej. ("localhost:8733", "KGnLgtraWCF")
     * */
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string service)
        {
            // Must match the host: the same NetTcpBinding with transport security. The contract
            // also requires a session.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
