// Stand-in for the application server that KNmRcmmaBD talks to (a separate program that is not here).
// It hosts the session contract IKNmRcmmaWCF with ServiceHost over net.tcp and computes each answer
// from the request. Run with Mono: mono AppServer.exe HOST:PORT SERVICE USER PASSWORD [IDLE_SECONDS]
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.Threading;
using KNmRcmmaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servidor : IKNmRcmmaWCF
    {
        public static string Usuario, Clave;
        public static int Inactividad = 600;
        // Un solo almacén de proveedores para todo el servidor.
        static readonly Dictionary<string, object> datos = new Dictionary<string, object>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        bool conectado;
        object empresa;
        Timer temporizador;

        // Imprime la llamada, reinicia el tiempo de inactividad de la sesión y exige un inicio de sesión.
        void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (temporizador == null)
            {
                IContextChannel canal = OperationContext.Current.Channel;
                temporizador = new Timer(_ => canal.Abort());
            }
            temporizador.Change(Inactividad * 1000, Timeout.Infinite);
            if (!conectado && operacion != "ProgramLogin")
            {
                throw new FaultException("No hay un inicio de sesión válido en esta sesión");
            }
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length != 2 || !Equals(pDataIN[0], Usuario) || !Equals(pDataIN[1], Clave))
            {
                pStError = "Usuario o contraseña no válidos";
                return 1;
            }
            conectado = true;
            pDataOUT = new object[] { Usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)Path.GetFullPath(Convert.ToString(programa))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", (object)pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (datos)
            {
                datos[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object paquete;
            lock (datos)
            {
                if (!datos.TryGetValue(ProviderName, out paquete))
                {
                    throw new FaultException("El proveedor " + ProviderName + " no tiene datos");
                }
            }
            object[] arreglo = paquete as object[];
            RecsOut = arreglo == null ? 1 : arreglo.Length;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (datos)
            {
                return string.Join(",", datos.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            object valor;
            lock (parametros)
            {
                parametros.TryGetValue(ProviderName, out valor);
            }
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (parametros)
            {
                parametros[ProviderName] = Params;
            }
        }
    }

    class SerializadorConArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorConArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, new[] { typeof(object[]) });
        }
    }

    // Mono responde a una FaultException con un mensaje sin RelatesTo, que el cliente nunca recibe:
    // aquí la falla lleva su propio texto y la respuesta se relaciona con la solicitud.
    class ManejadorDeFallas : IServiceBehavior, IErrorHandler
    {
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            MessageFault falla = MessageFault.CreateFault(new FaultCode("Receiver"), error.Message);
            fault = Message.CreateMessage(version, falla, "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher despachador in serviceHostBase.ChannelDispatchers)
            {
                despachador.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    // El TcpChannelListener de Mono recorre sus canales aceptados sin cuidarse de uno que se está cerrando,
    // y entonces pierde la conexión nueva: esta colección no guarda ninguno.
    class CanalesSinGuardar : SynchronizedCollection<IDuplexSessionChannel>
    {
        protected override void InsertItem(int index, IDuplexSessionChannel item)
        {
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Uso: mono AppServer.exe HOST:PORT SERVICE USER PASSWORD [IDLE_SECONDS]");
                Environment.Exit(2);
            }
            Servidor.Usuario = args[2];
            Servidor.Clave = args[3];
            if (args.Length > 4)
            {
                Servidor.Inactividad = int.Parse(args[4]);
            }
            string direccion = "net.tcp://" + args[0] + "/" + args[1];
            ServiceHost host = new ServiceHost(typeof(Servidor));
            ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKNmRcmmaWCF), new NetTcpBinding(SecurityMode.None), direccion);
            // El ServiceHost de Mono no pasa los ServiceKnownType de las operaciones al serializador.
            foreach (OperationDescription operacion in punto.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorConArreglos(operacion));
            }
            host.Description.Behaviors.Add(new ManejadorDeFallas());
            host.Open();
            const BindingFlags privado = BindingFlags.NonPublic | BindingFlags.Instance;
            object escucha = host.ChannelDispatchers[0].Listener;
            escucha = escucha.GetType().GetField("inner_listener", privado).GetValue(escucha);
            escucha.GetType().GetField("accepted_channels", privado).SetValue(escucha, new CanalesSinGuardar());
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
