/*
 * Wraps a WCF session channel in a COM-visible class and turns each call's failures into
 * COMException for COM callers. Set_Appserver has to run first: it stores the server and service
 * names and builds the channel in com, which every other member calls through. ProgramLogin keeps
 * its input in g_data_in. InicializaServer later replays Set_Appserver with the stored names and
 * that login, so some methods can reconnect and retry once after a CommunicationException or
 * TimeoutException. Methods without a retry report those failures instead, most of them with the
 * inactivity text in Message, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
//Nueva clase de cliente para WCF
namespace KNmRcmmaBD
{
    
    /// <summary>
    /// COM clients reach the class through this ProgId or class GUID. AutoDual exposes its public
    /// members through a generated dual interface, so their order and signatures are part of what
    /// COM callers depend on.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("116619A4-719F-4CB0-B1E5-35C1BDB23C94")]
    [ProgId("KNmRcmmaBD.KNmRcmma")]

    public class KNmRcmma : IAppServerProxy, IAppServer, IDisposable
    {
        //Variables globales
        private ServiceReference.IKNmRcmmaWCF com;
        /// <summary>
        /// Holds the input of the latest ProgramLogin call, which InicializaServer sends again
        /// after reconnecting. It is null until ProgramLogin has run once.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// Receives the outputs of the login that InicializaServer replays. g_Txterror becomes the
        /// COMException text when that login returns 1.
        /// </summary>
        Object  g_data_out;
        String g_Txterror ;
        /// <summary>
        /// g_servidor and g_servicio keep the Set_Appserver arguments so InicializaServer can rebuild
        /// the channel with the same values.
        /// </summary>
        string g_servidor;
        string g_servicio;
        /// <summary>
        /// Appended to the exception type name when a communication failure or timeout is reported
        /// rather than retried.
        /// </summary>
        string Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Leaves com null. Any service member called before Set_Appserver hits a
        /// NullReferenceException, which the catch-all clauses turn into a COMException.
        /// </summary>
        public KNmRcmma()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored names, then replays the stored login so the new
        /// session is logged in before the caller's operation is repeated. A login result of 1
        /// throws g_Txterror as a COMException. Any other value lets the retry go ahead, including
        /// the 0 that ProgramLogin returns on a communication failure or timeout.
        /// </summary>
        private void InicializaServer()
        {
            //Re-initialize the appserver connection
            Set_Appserver(g_servidor, g_servicio);
            //Re-login
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)== 1)
            {
                throw new COMException(g_Txterror);
            }

        }

        /// <summary>
        /// Every call goes through the channel created here, so this must be called before any
        /// other member. The channel this replaces is aborted, since a reconnect replaces a broken one.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;

            // On the first call com is still null, so there is nothing to abort.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)(com)).Abort();
            }
            // Dispose and this method cast com to IClientChannel, so the object that Channel
            // returns must implement that interface.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmRcmmaWCF>(pStServidor, pStServicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        //Para manejar aquí los dispose, nos aseguramos que la conexión aun exista, y si existe, procedemos
        //a revisar cual es el estado, para hacer lo que corrresponda.
        public void Dispose()
        {


            if (com != null)
            {
                // A faulted channel can only be aborted, because Close on it throws.
                if (((System.ServiceModel.IClientChannel)(com)).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                }
                else
                {
                    try
                    {
                        ((System.ServiceModel.IClientChannel)(com)).Close();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        // A session the server dropped can leave the channel Opened, and then Close throws.
                        ((System.ServiceModel.IClientChannel)(com)).Abort();
                    }
                }
            }


        }

        #region Funciones generadas automaticamente para Idispatch

        /// <summary>
        /// Actualiza un paquete delta en el servidor de aplicaciones.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturn;

            // FaultException derives from CommunicationException, so its catch must come first. A
            // fault reported by the service becomes a COMException with the service's message and
            // does not trigger a reconnect.
            try
            {

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result goes back as DBNull.Value, so the COM caller gets a Null variant
                // rather than an empty reference.
                if (objReturn == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (System.ServiceModel.FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {   
                // Reconnects, logs in again and repeats the call once. If the retry fails, its
                // exception leaves the method unwrapped, because an exception thrown inside a
                // catch block is not handled by the catch clauses beside it.
                InicializaServer();
                object objReturn2;
                
                objReturn2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                if (objReturn2 == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return objReturn2;
                }
            }
            catch (System.TimeoutException)
            {
                // A timeout gets the same single reconnect and retry as a communication failure.
                InicializaServer();
                object objReturn2;

                objReturn2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn2 == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return objReturn2;
                }
            }
            catch (Exception Ex)
            {
                // Other errors carry the exception type's full name followed directly by its
                // message, with no separator.
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Obtiene paquetes delta desde el servidor de aplicaciones.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
            {
                // Se inicializa para que no salga error del webservices
                CommandText = "";
            }

            if (Params is DBNull)
            {
                // Se inicializa para que no salga error del webservices
                Params = "";
            }

            //Revisamos si el paquete a llegar es arreglo o no
            object[] pack;
            // The contract's Params is object[]. An array passes through unchanged and any other
            // value is wrapped in a one-element array. For example, DBNull becomes "" and then
            // [""], 5 becomes [5], and {1, 2} stays {1, 2}.
            if (Params is object[] && !(Params is DBNull))
            {
                pack = (object[])Params;
            }
            else
            {
                pack = new object[1];
                pack[0] = Params;
            }

            object objReturn;
            try
            {

                // pack goes by ref, but nothing copies it back into Params, so values the service
                // puts there never reach the caller.
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pack, ref OwnerData);
                // On every successful path, including the retries, the caller's Params comes back
                // as an empty string.
                Params = "";

                // Unlike AS_ApplyUpdates, a null result is returned as null, not as DBNull.Value.
                return objReturn;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Repeats the call with the same normalized CommandText and pack after
                // reconnecting and logging in.
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pack, ref OwnerData);
                Params = "";

                return objReturn;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pack, ref OwnerData);
                Params = "";

                return objReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Envía una solicitud especial al servidor de aplicaciones.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // The cast runs before the try, so a Data that is neither DBNull nor an object array
            // raises InvalidCastException straight to the caller instead of a COMException. A
            // DBNull becomes [""].
            object[] data;

            //Revisamos si el paquete a llegar es arreglo o no
            if (!(Data is DBNull))
            {
                //Si el paquete es distino de DBNull de la base de datos se toma
                data = (object[])Data;
            }
            else
            {
                //De lo contrario se crea el paquete
                data = new object[1];
                data[0] = "";
            }

            // A communication failure is retried once after reconnecting. A timeout is not retried
            // and is reported as the type name plus Message.
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);

            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Obtiene los nombres de los proveedores desde el servidor de aplicaciones.
        /// </summary>
        public object AS_GetProviderNames()
        {

            // Same handling as AS_DataRequest: one reconnect and retry after a communication
            // failure, and a timeout reported with the inactivity text.
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
                
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Retorna información de parámetros desde el servidor de aplicaciones.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            // OwnerData goes by ref, so the retry after a reconnect sends whatever the channel
            // left in it, which is the caller's value unless the failed call changed it.
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
                
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Enviar un mensaje de "request" a un registerDelta.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            // Row and RequestType are forwarded unchanged. The error handling matches
            // AS_GetProviderNames.
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Ejecuta un comando en el servidor de aplicaciones.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            // No reconnect happens here. Communication failures and timeouts both become a
            // COMException, and the channel stays as it is until another method reconnects or
            // Set_Appserver is called again.
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                // Unlike the other methods that don't retry, this reports the communication
                // exception's own message rather than the inactivity text.
                throw new COMException(inactividad.Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Funciones generadas automaticamente para IAppServerProxy


        public int ProgramLogin(Object  p_data_in, out object  p_data_out, out String  p_txtError)
        {
            
            try
            {
                // Saved before the call, so InicializaServer can replay this login even when the
                // call itself fails.
                g_data_in = p_data_in;
                object [] pack_out;

                // The cast is inside the try, so a non-array input ends in the catch-all, whose
                // COMException carries only the message without the type name.
                int returnVal = com.ProgramLogin((object[])p_data_in, out pack_out, out p_txtError);

                p_data_out = pack_out;
              
                return returnVal;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad )
            {   
                // Communication failures and timeouts don't throw. The method returns 0, with a
                // boxed 0 in p_data_out and the exception text in p_txtError, so callers must
                // check p_txtError as well as the return value.
                p_data_out = 0;              
                p_txtError = inactividad.Message;
                return 0;
            }
            catch (System.TimeoutException inactividad2 )
            {
                p_data_out = 0;
                p_txtError = inactividad2.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }


        public int Generic(Object  pDataIN, out Object  pDataOUT)
        {

            //Revisamos si el paquete a llegar es arreglo o no
            object[] pack;
            // DBNull becomes the one-element array [""]. Any other value is cast before the try,
            // so a non-array raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                //Si el paquete es vació número se inicializa
                pack = new object[1];
                pack[0] = "";
            }
            else
            {
                //De lo contrario se toma
                pack = (object[])pDataIN;
            }
                       
            object[] data;

            // There is no retry. A communication failure or timeout becomes a COMException with
            // the type name followed directly by the inactivity text.
            try
            {
                int returnVal = com.Generic(pack, out data);               
                pDataOUT = data;


                return returnVal;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                throw new COMException(inactividad.GetType().FullName + Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {

            // The service's DateTime is returned as it arrives. From here on, failure texts put
            // two spaces between the type name and the message.
            try
            {
                return com.BuscarFechaServidor();



            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                throw new COMException(inactividad.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {

            // Failures are never retried. Communication failures and timeouts carry the inactivity
            // text rather than the exception's own message.
            try
            {
                com.ActualizarSalidas(pStCodProg);

               
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                throw new COMException(inactividad.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(Object  pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object  pDataOUT)
        {

           
            try
            {
                object [] data;

                // The cast is inside the try, so a non-array pArrPrograma ends as a COMException
                // naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data);
                
                // pDataOUT is set only after a successful call. Every failure path throws, so an
                // unassigned output never reaches the caller.
                pDataOUT = data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                throw new COMException(inactividad.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }

        public int GenerarRMT(Object  pDataIN)
        {
            try
            {
                // The service's int result is returned unchanged. The cast failure and the
                // communication errors are handled as in BuscarPathProgramaArreglo.
                return com.GenerarRMT((object[])pDataIN);


            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                throw new COMException(inactividad.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }

        }

        public void AsignaEmpresa(Object  pDataIN)
        {

            try
            {
                 // A successful call returns nothing. Only failures are visible to the caller, as
                 // a COMException.
                 com.AsignaEmpresa((object[])pDataIN);
                
                
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException inactividad)
            {
                throw new COMException(inactividad.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException inactividad2)
            {
                throw new COMException(inactividad2.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
                
            }

        }

        /// <summary>
        /// Of the IAppServerProxy methods, only this one reconnects and retries, once, after a
        /// communication failure or a timeout.
        /// </summary>
        public int EjecutarSQL(Object  pDataIN, out Object  pDataOUT , out String pStError)
        {
            object[] pack, data;

            try
            {
                // Casting inside the try sends a non-array input to the catch-all, which names
                // InvalidCastException.
                pack = (object[])pDataIN;

                int returnVal =  com.EjecutarSQL(pack , out data, out pStError);

                pDataOUT = data;

                return returnVal;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Under the definite-assignment rules pack isn't assigned inside a catch block, so
                // it is set again before the retry. A retry that fails escapes unwrapped, as in
                // AS_ApplyUpdates.
                pack = (object[])pDataIN;
                int returnVal2 =  com.EjecutarSQL(pack, out data, out pStError);
                
                pDataOUT = data;
                return returnVal2;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                pack = (object[])pDataIN;
                int returnVal3 = com.EjecutarSQL(pack, out data, out pStError);

                pDataOUT = data;
                return returnVal3;
            }
            catch (Exception Ex)
            {
                // pStError is not assigned on this path. An out parameter may stay unset when the
                // method throws.
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }


        }


        #endregion    
        
    }


}
