using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF hacia el servicio del servidor de aplicaciones (host:puerto).
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string servidor, string servicio)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
