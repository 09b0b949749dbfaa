using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF hacia el servicio valueB del servidor de aplicaciones valueA (host:puerto).
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
