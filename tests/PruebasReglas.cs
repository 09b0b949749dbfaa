/*
 * These tests check how KNmRcmma reports failures to a COM client: server faults, an unreachable
 * server, and arguments of the wrong type.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static KNmRcmmaBD.Tests.ServidorSustituto;

namespace KNmRcmmaBD.Tests
{
    /// <summary>Los errores que KNmRcmma entrega al cliente COM.</summary>
    public class PruebasReglas : IClassFixture<ServidorSustituto>
    {
        readonly ServidorSustituto servidor;

        public PruebasReglas(ServidorSustituto servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void UnaFallaDelServidorLlegaComoCOMExceptionConSuTexto()
        {
            using KNmRcmma cliente = servidor.Conectar();
            object parametros = DBNull.Value, dueno = null;

            // The server throws a FaultException for a provider with no stored data, and its text
            // is expected to arrive unchanged, without a type-name prefix.
            COMException falla = Assert.Throws<COMException>(() => cliente.AS_GetRecords("Vacio", -1, out _, 0, "", ref parametros, ref dueno));
            Assert.Equal("El proveedor Vacio no tiene datos", falla.Message);
        }

        [Fact]
        public void ProgramLogin_SinServidor_DevuelveCeroConElTextoDelError()
        {
            using KNmRcmma cliente = new KNmRcmma();
            // PuertoLibre returns a port that was just released, so nothing is expected to be
            // listening there.
            cliente.Set_Appserver("127.0.0.1:" + PuertoLibre(), Servicio);

            // The failure shows up only in error: the return code is 0 and datos is 0.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { Usuario, Clave }, out object datos, out string error));
            Assert.Equal(0, datos);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void UnPaqueteDeOtroTipo()
        {
            using KNmRcmma cliente = servidor.Conectar();

            InvalidCastException conversion = Assert.Throws<InvalidCastException>(() => cliente.Generic("KNm001.exe", out _));
            Assert.Throws<InvalidCastException>(() => cliente.AS_DataRequest("Cargos", "KNm001.exe"));

            // A string where an array is expected makes Generic and AS_DataRequest throw
            // InvalidCastException themselves. BuscarPathProgramaArreglo instead wraps it in a
            // COMException that puts the type name and two spaces before the same message.
            COMException falla = Assert.Throws<COMException>(() => cliente.BuscarPathProgramaArreglo("KNm001.exe", "", "U", Usuario, out _));
            Assert.Equal(typeof(InvalidCastException).FullName + "  " + conversion.Message, falla.Message);
        }
    }
}
