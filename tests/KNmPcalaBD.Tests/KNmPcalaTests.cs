/*
 * Drives one KNmPcala through both of its interfaces, IKNmPcala and Midas.IAppServer, against a
 * ServidorKactus host on a free loopback port. xUnit builds a new class instance for each test, so
 * the constructor and Dispose open and close a separate host and client around every test. Most
 * tests log in first through Entrar, since the server faults any other call made without a
 * session. They then check that values go out and come back as expected, that server faults reach
 * the caller as COMException, and how the client behaves when the host is restarted, aborted or
 * the client disposed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using Xunit;

namespace KNmPcalaBD.Tests
{
    // Cada prueba hace lo que el cliente COM, contra su propio servidor stand-in: crea KNmPcala, Set_Appserver, ProgramLogin.
    public class KNmPcalaTests : IDisposable
    {
        readonly string puerto;
        ServiceHost servidor;
        readonly KNmPcala kactus = new KNmPcala();
        readonly IKNmPcala cliente;
        readonly Midas.IAppServer midas;
        /// <summary>
        /// A fresh GUID per test, because ServidorKactus keeps records and parameters in static
        /// dictionaries shared by every session, and a unique provider name keeps one test's data
        /// out of another's.
        /// </summary>
        readonly string proveedor = Guid.NewGuid().ToString();
        /// <summary>
        /// Starts as a known value so tests can check that OwnerData comes back unchanged through
        /// the ref parameters.
        /// </summary>
        object propietario = "dueño";
        object salida;
        string error;
        int cuenta;

        public KNmPcalaTests()
        {
            // Port 0 lets the system choose a free port; the listener is stopped again so the host
            // can bind that port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            servidor = ServidorKactus.Iniciar("127.0.0.1", puerto);
            // cliente and midas are the same KNmPcala seen through its two interfaces, so members
            // are called as a COM client would call them.
            cliente = kactus;
            midas = kactus;
            cliente.Set_Appserver("127.0.0.1", puerto);
        }

        public void Dispose()
        {
            kactus.Dispose();
            servidor.Abort();
        }

        void Entrar()
        {
            // Only the first element is read as the user; the second is sent just as a caller
            // would send it.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        }

        void Reiniciar()
        {
            // The new host listens on the same port, so the existing client can reach it, and
            // records survive the restart because the server keeps them in static fields.
            servidor.Abort();
            servidor = ServidorKactus.Iniciar("127.0.0.1", puerto);
        }

        [Fact]
        public void CadaClienteTieneSuPropiaSesion()
        {
            Entrar();
            using (var otro = new KNmPcala())
            {
                otro.Set_Appserver("127.0.0.1", puerto);
                // The second client has its own server session and has not logged in, so its call
                // fails even though the first client is logged in.
                Assert.Contains("Sesión no iniciada", Assert.Throws<COMException>(() => otro.GenerarRMT(new object[] { 1 })).Message);
            }
            // The first client's session is untouched, and GenerarRMT returns the length of its
            // input, here 1.
            Assert.Equal(1, cliente.GenerarRMT(new object[] { 1 }));
        }

        [Fact]
        public void ProgramLoginDevuelveCodigoDatosYError()
        {
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal("", error);
            // An empty user is refused with code 1 and the error text.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Usuario vacío", error);
        }

        [Fact]
        public void AS_GetRecordsLeeLoAplicadoYVaciaParams()
        {
            Entrar();
            midas.AS_ApplyUpdates(proveedor, new object[] { 1, "Ana" }, 0, out cuenta, ref propietario);
            midas.AS_ApplyUpdates(proveedor, new object[] { 2, "Luis" }, 0, out cuenta, ref propietario);
            object parametros = new object[] { "a", 1 };
            var registros = midas.AS_GetRecords(proveedor, 0, out cuenta, 0, "SELECT", ref parametros, ref propietario);
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, registros);
            Assert.Equal(2, cuenta);
            // Params comes back as an empty string, not the array that was sent, although the
            // server never assigns it.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdatesDevuelveDBNullErroresYOwnerData()
        {
            Entrar();
            // Set to -1 first so that the check for 0 proves ErrorCount was written by the call.
            cuenta = -1;
            // The server returns null, yet the caller receives DBNull.Value.
            Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates(proveedor, new object[] { 1, "Ana" }, 0, out cuenta, ref propietario));
            Assert.Equal(0, cuenta);
            Assert.Equal("dueño", propietario);
        }

        [Fact]
        public void ProveedoresFilasYDatos()
        {
            Entrar();
            // The delta can be a plain string; applying it is enough for the provider name to be
            // listed.
            midas.AS_ApplyUpdates(proveedor, "fila", 0, out cuenta, ref propietario);
            Assert.Contains(proveedor, (object[])midas.AS_GetProviderNames());
            Assert.Equal(new object[] { 7, "x" }, midas.AS_RowRequest(proveedor, new object[] { 7, "x" }, 1, ref propietario));
            Assert.Equal(new object[] { "d", 2 }, midas.AS_DataRequest(proveedor, new object[] { "d", 2 }));
        }

        [Fact]
        public void AS_ExecuteDevuelveParamsYLosGuardaParaAS_GetParams()
        {
            Entrar();
            object parametros = new object[] { "p", 3 };
            midas.AS_Execute(proveedor, "UPDATE", ref parametros, ref propietario);
            // Unlike AS_GetRecords, AS_Execute leaves Params as sent, and the server stores it by
            // provider so AS_GetParams can return it.
            Assert.Equal(new object[] { "p", 3 }, parametros);
            Assert.Equal("dueño", propietario);
            Assert.Equal(new object[] { "p", 3 }, midas.AS_GetParams(proveedor, ref propietario));
        }

        [Fact]
        public void GenericIdaYVuelta()
        {
            Entrar();
            Assert.Equal(2, cliente.Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", 1 }, salida);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresaLlegan()
        {
            Entrar();
            cliente.ActualizarSalidas("NM001");
            cliente.ActualizarSalidas("NM002");
            cliente.AsignaEmpresa(new object[] { "EMP1", "x" });
            // Ultima is the session instance created most recently, which is this test's, since
            // tests in one class run one after another.
            Assert.Equal(new[] { "NM001", "NM002" }, ServidorKactus.Ultima.Salidas);
            Assert.Equal("EMP1", ServidorKactus.Ultima.Empresa);
        }

        [Fact]
        public void BuscarPathProgramaArregloYGenerarRMT()
        {
            Entrar();
            cliente.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "U", "ana", out salida);
            Assert.Equal(new object[] { "NM001", "NM002" }, salida);
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void EjecutarSQLProcesarYProgreso()
        {
            Entrar();
            Assert.Equal(2, cliente.EjecutarSQL(new object[] { "SELECT", 1 }, out salida, out error));
            Assert.Equal(new object[] { "SELECT", 1 }, salida);
            Assert.Equal(2, cliente.Procesar(new object[] { "P", 2 }, out salida, out error));
            Assert.Equal(new object[] { "P", 2 }, salida);
            Assert.Equal(2, cliente.Progreso(new object[] { "G", 3 }, out salida, out error));
            Assert.Equal(new object[] { "G", 3 }, salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProcesarSinServidorDevuelveCeroYElTexto()
        {
            Entrar();
            // The host is gone, yet Procesar does not throw: it returns 0, sets the output to 0
            // and puts the failure text in error.
            servidor.Abort();
            Assert.Equal(0, cliente.Procesar(new object[] { "P" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void EntradasNulasSeReemplazan()
        {
            Entrar();
            midas.AS_ApplyUpdates(proveedor, "fila", 0, out cuenta, ref propietario);
            // DBNull.Value and the plain string "uno" are accepted as Params although the server's
            // parameter is an object array.
            object parametros = DBNull.Value;
            Assert.Equal(new object[] { "fila" }, midas.AS_GetRecords(proveedor, 0, out cuenta, 0, null, ref parametros, ref propietario));
            parametros = "uno";
            midas.AS_GetRecords(proveedor, 0, out cuenta, 0, null, ref parametros, ref propietario);
            // A DBNull input reaches the server as a one-element array holding an empty string,
            // which the echo operations send back: Generic returns its length, 1.
            Assert.Equal(new object[] { "" }, midas.AS_DataRequest(proveedor, DBNull.Value));
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void ReconectaConElMismoServidorYUsuario()
        {
            Entrar();
            midas.AS_ApplyUpdates(proveedor, "fila", 0, out cuenta, ref propietario);
            Reiniciar();
            object parametros = "x";
            // After the restart the record applied before it is still read back.
            Assert.Equal(new object[] { "fila" }, midas.AS_GetRecords(proveedor, 0, out cuenta, 0, "", ref parametros, ref propietario));
            Reiniciar();
            // EjecutarSQL also succeeds after a restart and returns the length of its input, 1.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Reiniciar();
            // After the third restart the call throws, and the test matches this text in the
            // COMException message.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out salida)).Message);
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            // Without a login the server's fault text becomes the whole COMException message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT" }, out salida, out error)).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Entrar();
            kactus.Dispose();
            // After Dispose the channel is unusable, and the failure reaches the caller as a
            // COMException whose message names ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 })).Message);
        }
    }
}
