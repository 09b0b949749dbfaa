/*
 * These tests check what KNmRcmma does after the server aborts an idle session, using a fixture
 * whose server aborts sessions after two seconds without calls. Each test logs in two clients and
 * waits past that limit. Some calls are then expected to reconnect and repeat the login, while
 * others surface the drop as a COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;
using static KNmRcmmaBD.Tests.ServidorSustituto;

namespace KNmRcmmaBD.Tests
{
    /// <summary>Lo que hace KNmRcmma cuando el servidor aborta una sesión inactiva.</summary>
    public class PruebasReconexion : IClassFixture<ServidorConInactividad>
    {
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly string login = "ProgramLogin({" + Usuario + ", " + Clave + "})";
        readonly ServidorConInactividad servidor;

        public PruebasReconexion(ServidorConInactividad servidor)
        {
            this.servidor = servidor;
        }

        void EsperarLaCaida()
        {
            // 3.5 seconds exceeds the two-second idle limit, leaving 1.5 seconds for the server's
            // timer to fire.
            Thread.Sleep(3500);
        }

        [Fact]
        public void AS_ApplyUpdates_Y_EjecutarSQL_ReconectanYRepitenElLogin()
        {
            using KNmRcmma proveedores = servidor.Conectar(), sql = servidor.Conectar();
            EsperarLaCaida();

            object dueno = null, parametros = DBNull.Value;
            Assert.Equal(DBNull.Value, proveedores.AS_ApplyUpdates("Turnos", new object[] { "noche" }, 0, out _, ref dueno));
            // Reading Turnos back proves that the repeated AS_ApplyUpdates really stored its data.
            Assert.Equal(new object[] { "noche" }, (object[])proveedores.AS_GetRecords("Turnos", -1, out _, 0, "", ref parametros, ref dueno));

            Assert.Equal(1, sql.EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);

            // Cada llamada repetida llegó tras el login repetido.
            Assert.Equal(login, servidor.Anterior("AS_ApplyUpdates(Turnos, {noche}, 0, )"));
            Assert.Equal(login, servidor.Anterior("EjecutarSQL({SELECT 1})"));
        }

        [Fact]
        public void Generic_Y_AS_Execute_InformanLaCaidaSinReintentar()
        {
            using KNmRcmma generico = servidor.Conectar(), ejecutar = servidor.Conectar();
            EsperarLaCaida();

            COMException caida = Assert.Throws<COMException>(() => generico.Generic(new object[] { "x" }, out _));
            // The message is expected to be a System.ServiceModel exception type name followed
            // directly by the idle-timeout text, with no retry made.
            Assert.Matches(@"^System\.ServiceModel\.\w+Exception" + Inactividad + "$", caida.Message);

            object parametros = null, dueno = null;
            caida = Assert.Throws<COMException>(() => ejecutar.AS_Execute("Turnos", "CERRAR", ref parametros, ref dueno));
            // AS_Execute instead gives a message that neither starts with a System type name nor
            // mentions the idle timeout.
            Assert.DoesNotMatch(@"^System\.|" + Inactividad, caida.Message);
            Assert.NotEmpty(caida.Message);
        }
    }
}
