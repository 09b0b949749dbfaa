// Hace la parte de un cliente COM: crea KNmRcmma (ProgId KNmRcmmaBD.KNmRcmma) y lo llama.
// Uso: dotnet run --project example -- HOST:PORT SERVICE USER PASSWORD
using System;
using KNmRcmmaBD;

// Set_Appserver takes the HOST:PORT text and the service name from the command line, and it comes
// before ProgramLogin, which logs in with USER and PASSWORD.
KNmRcmma servidor = new KNmRcmma();
servidor.Set_Appserver(args[0], args[1]);

int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out object datos, out string error);
Console.WriteLine($"ProgramLogin: {resultado} {Texto(datos)} '{error}'");
// The check looks at both the code and the text because, per the tests, an unreachable server
// still makes ProgramLogin return 0 and report the reason only in error.
if (resultado != 0 || error != "")
{
    servidor.Dispose();
    return 1;
}

Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
servidor.AsignaEmpresa(new object[] { "01" });
Console.WriteLine("AsignaEmpresa: 01");

object dueno = null;
object respuesta = servidor.AS_ApplyUpdates("Clientes", new object[] { 1, "Ana" }, 0, out int errores, ref dueno);
Console.WriteLine($"AS_ApplyUpdates: {Texto(respuesta)} errores {errores}");
object parametros = DBNull.Value;
// This reads back the array that AS_ApplyUpdates just stored under Clientes, and registros
// receives its element count.
respuesta = servidor.AS_GetRecords("Clientes", -1, out int registros, 0, null, ref parametros, ref dueno);
Console.WriteLine($"AS_GetRecords: {Texto(respuesta)} registros {registros}");
Console.WriteLine("AS_GetProviderNames: " + Texto(servidor.AS_GetProviderNames()));

resultado = servidor.Generic(new object[] { "consulta", 7 }, out datos);
Console.WriteLine($"Generic: {resultado} {Texto(datos)}");
resultado = servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
Console.WriteLine($"EjecutarSQL: {resultado} {Texto(datos)} '{error}'");

servidor.Dispose();
return 0;

// Nested object arrays print as {a, b}, DBNull prints as the word DBNull, and any other value goes
// through Convert.ToString, so {1, "Ana"} shows as {1, Ana}.
static string Texto(object valor) =>
    valor is object[] arreglo ? "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}" : valor is DBNull ? "DBNull" : Convert.ToString(valor);
