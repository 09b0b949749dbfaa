/*
 * These tests exercise KNmRcmma's calls the way a COM client does, against the server that the
 * ServidorSustituto fixture starts once for this class. Most tests take a logged-in client from
 * Conectar and dispose it with using. The expected values follow from that server, which echoes or
 * counts the packages it receives and keeps provider data in memory shared by all sessions.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Xunit;
using static KNmRcmmaBD.Tests.ServidorSustituto;

namespace KNmRcmmaBD.Tests
{
    /// <summary>Una prueba por trabajo de KNmRcmma, llamado como lo hace un cliente COM.</summary>
    public class PruebasKNmRcmma : IClassFixture<ServidorSustituto>
    {
        readonly ServidorSustituto servidor;

        public PruebasKNmRcmma(ServidorSustituto servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ProgramLogin_AceptaElParYRechazaOtraClave()
        {
            using KNmRcmma cliente = new KNmRcmma();
            cliente.Set_Appserver(servidor.Direccion, Servicio);

            // The server answers a wrong password with 1 and this exact text, and the session
            // stays logged out.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { Usuario, "otra" }, out object datos, out string error));
            Assert.Equal("Usuario o contraseña no válidos", error);

            // Otro Set_Appserver reemplaza el canal sin dejar abierta la conexión anterior.
            cliente.Set_Appserver(servidor.Direccion, Servicio);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { Usuario, Clave }, out datos, out error));
            Assert.Equal(new object[] { Usuario }, (object[])datos);
            Assert.Equal("", error);
            // Exactly one established connection to the server must remain, which shows that the
            // second Set_Appserver closed the first channel. Any other open client to this address
            // would also fail this check.
            Assert.Single(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                conexion => conexion.State == TcpState.Established && conexion.RemoteEndPoint.ToString() == servidor.Direccion);
        }

        [Fact]
        public void Generic_EjecutarSQL_GenerarRMT_BuscarPathProgramaArreglo_LlevanElPaquete()
        {
            using KNmRcmma cliente = servidor.Conectar();

            Assert.Equal(2, cliente.Generic(new object[] { "consulta", 7 }, out object datos));
            Assert.Equal(new object[] { "consulta", 7 }, (object[])datos);
            // DBNull.Value is expected to reach the server as a one-element array holding an empty
            // string, so the server's Length gives 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);

            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            Assert.Equal("", error);

            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));

            cliente.BuscarPathProgramaArreglo(new object[] { "KNm001.exe" }, "", "U", Usuario, out datos);
            // The server resolves each name with Path.GetFullPath against its working directory,
            // which the fixture sets to Carpeta.
            Assert.Equal(new object[] { Path.Combine(servidor.Carpeta, "KNm001.exe") }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            using KNmRcmma cliente = servidor.Conectar();
            DateTime antes = DateTime.Now;

            Assert.InRange(cliente.BuscarFechaServidor(), antes.AddSeconds(-5), DateTime.Now.AddSeconds(5));
        }

        [Fact]
        public void ActualizarSalidas_Y_AsignaEmpresa_LleganAlServidor()
        {
            using KNmRcmma cliente = servidor.Conectar();

            cliente.ActualizarSalidas("KNm002");
            cliente.AsignaEmpresa(new object[] { "07" });

            // The server prints each call as name(arguments), with arrays in braces, so these
            // lines prove the calls arrived.
            Assert.True(servidor.Imprimio("ActualizarSalidas(KNm002)"));
            Assert.True(servidor.Imprimio("AsignaEmpresa({07})"));
        }

        [Fact]
        public void AS_ApplyUpdates_Y_AS_GetRecords_DevuelvenElPaqueteGuardado()
        {
            using KNmRcmma cliente = servidor.Conectar();
            object dueno = null;

            // The server returns null here, and the client is expected to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Nomina", new object[] { 1, "Ana" }, 0, out int errores, ref dueno));
            Assert.Equal(0, errores);

            object parametros = 5;
            // The single value 5 is expected to reach the server wrapped as {5}. The null
            // CommandText and OwnerData print as empty, and the server counts the two stored
            // elements into cuantos.
            object registros = cliente.AS_GetRecords("Nomina", -1, out int cuantos, 0, null, ref parametros, ref dueno);
            Assert.Equal(new object[] { 1, "Ana" }, (object[])registros);
            Assert.Equal(2, cuantos);
            Assert.Equal("", parametros);
            Assert.True(servidor.Imprimio("AS_GetRecords(Nomina, -1, 0, , {5}, )"));
        }

        [Fact]
        public void AS_GetProviderNames_AS_Execute_AS_GetParams_AS_DataRequest_AS_RowRequest()
        {
            using KNmRcmma cliente = servidor.Conectar();
            object dueno = null;
            cliente.AS_ApplyUpdates("Cargos", "gerente", 0, out _, ref dueno);

            // Provider names are shared by all sessions of the server, so the list may hold names
            // from other tests; Contains checks only this one.
            Assert.Contains("Cargos", ((string)cliente.AS_GetProviderNames()).Split(','));

            object parametros = new object[] { "fecha", 2026 };
            cliente.AS_Execute("Cargos", "ACTUALIZAR", ref parametros, ref dueno);
            // AS_Execute stores Params per provider and AS_GetParams returns them, so the array
            // makes a round trip through the server.
            Assert.Equal(new object[] { "fecha", 2026 }, (object[])cliente.AS_GetParams("Cargos", ref dueno));

            Assert.Equal(new object[] { "" }, (object[])cliente.AS_DataRequest("Cargos", DBNull.Value));
            Assert.Equal(new object[] { "fila" }, (object[])cliente.AS_RowRequest("Cargos", new object[] { "fila" }, 1, ref dueno));
        }

        [Fact]
        public void Dispose_CierraElCanalYNoHaceNadaAntesDeSet_Appserver()
        {
            new KNmRcmma().Dispose();

            KNmRcmma cliente = servidor.Conectar();
            cliente.Dispose();

            COMException cerrado = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
            // Errors other than server faults are expected as a COMException whose message is the
            // exception's full type name, two spaces, and then its message.
            Assert.StartsWith(typeof(ObjectDisposedException).FullName + "  ", cerrado.Message);
        }
    }
}
