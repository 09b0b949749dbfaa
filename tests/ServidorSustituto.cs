/*
 * The fixture runs the test server under mono, collects its standard output lines from a
 * background event, and lets tests wait for a printed line to know a call reached it. The
 * constructor blocks until the listening line appears, Conectar returns a logged-in client, and
 * Dispose kills the process. The idle limit passed in decides when the server aborts quiet
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace KNmRcmmaBD.Tests
{
    /// <summary>
    /// Inicia el servidor sustituto (stubs/AppServer) con mono en 127.0.0.1 y un puerto libre, y lo termina al final.
    /// </summary>
    public class ServidorSustituto : IDisposable
    {
        public const string Usuario = "prueba";
        public const string Clave = "clave-prueba";
        public const string Servicio = "KNmRcmma";

        /// <summary>
        /// Each instance takes its own port from PuertoLibre when the field is initialised, so
        /// every fixture runs a separate server.
        /// </summary>
        public readonly string Direccion = "127.0.0.1:" + PuertoLibre();
        /// <summary>
        /// The server path comes from an assembly metadata entry keyed AppServer, and First throws
        /// if that entry is absent.
        /// </summary>
        static readonly string Programa = Path.GetFullPath(typeof(ServidorSustituto).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "AppServer").Value);
        public readonly string Carpeta = Path.GetDirectoryName(Programa);
        readonly Process proceso;
        readonly List<string> lineas = new List<string>();

        public ServidorSustituto() : this(600)
        {
        }

        protected ServidorSustituto(int inactividad)
        {
            ProcessStartInfo inicio = new ProcessStartInfo("mono", new[] { Programa, Direccion, Servicio, Usuario, Clave, inactividad.ToString() })
            {
                // The working directory matters because the server resolves the names given to
                // BuscarPathProgramaArreglo against it.
                WorkingDirectory = Carpeta,
                RedirectStandardOutput = true,
            };
            proceso = new Process { StartInfo = inicio };
            // Output arrives on another thread, so the list is locked here and in every reader; a
            // null Data marks the end of the stream.
            proceso.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lineas) lineas.Add(e.Data); };
            proceso.Start();
            proceso.BeginOutputReadLine();
            Assert.True(Imprimio("Escuchando en net.tcp://" + Direccion + "/" + Servicio), "El servidor sustituto no inició");
        }

        public static int PuertoLibre()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped at
            // once so the server can bind that port.
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        /// <summary>Crea KNmRcmma como lo hace un cliente COM: Set_Appserver y ProgramLogin.</summary>
        public KNmRcmma Conectar()
        {
            KNmRcmma cliente = new KNmRcmma();
            cliente.Set_Appserver(Direccion, Servicio);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { Usuario, Clave }, out _, out string error));
            Assert.Equal("", error);
            return cliente;
        }

        /// <summary>Espera a que el servidor imprima la línea dada.</summary>
        public bool Imprimio(string linea)
        {
            // This polls every 100 ms for up to 150 tries, about 15 seconds, and stops early if
            // the server has exited. The match is on a whole line.
            for (int intento = 0; intento < 150 && !proceso.HasExited; intento++)
            {
                lock (lineas) if (lineas.Contains(linea)) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>Espera la línea dada y devuelve la que el servidor imprimió justo antes.</summary>
        public string Anterior(string linea)
        {
            Assert.True(Imprimio(linea), "El servidor no imprimió " + linea);
            // LastIndexOf picks the most recent occurrence, and the line printed just before it is
            // returned.
            lock (lineas) return lineas[lineas.LastIndexOf(linea) - 1];
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }
    }

    /// <summary>Servidor que aborta las sesiones tras dos segundos sin llamadas.</summary>
    public class ServidorConInactividad : ServidorSustituto
    {
        public ServidorConInactividad() : base(2)
        {
        }
    }
}
