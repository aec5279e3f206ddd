/*
 * Drives the KNmIccac client against ServidorKactus, which the Servidor fixture hosts once for the
 * whole class on a loopback port. Every test builds its own client through Cliente or Conectar, so
 * sessions are separate, but stored packets live in the server's static dictionary and are seen by
 * all tests. The fixture routes console output into Salida, where tests look for the line the
 * server prints per call. Reiniciar drops all sessions while keeping the port, letting the last
 * test check which calls reconnect and log in again and which fail.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KactusServer;
using KNmIccacBD;
using Xunit;

namespace KNmIccacBD.Tests
{
    // Hosts the stand-in Kactus server on a loopback port and keeps what it prints.
    public class Servidor : IDisposable
    {
        public readonly int Puerto;
        public ServiceHost Host;
        public readonly StringWriter Salida = new StringWriter();

        public Servidor()
        {
            // Port 0 lets the system choose a free loopback port; the listener is stopped again so
            // the host can bind that port.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            Puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            // SetOut is process-wide, so everything the server prints lands in Salida; the
            // synchronized wrapper lets sessions on different threads write at once.
            Console.SetOut(TextWriter.Synchronized(Salida));
            Host = ServidorKactus.Hospedar(Puerto);
        }

        // Drops every session, as a lost connection does, and listens again on the same port.
        public void Reiniciar()
        {
            Host.Close();
            Host = ServidorKactus.Hospedar(Puerto);
        }

        public void Dispose()
        {
            // Abort ends the host without waiting for open sessions to close.
            Host.Abort();
        }
    }

    public class KNmIccacTests : IClassFixture<Servidor>
    {
        readonly Servidor servidor;

        public KNmIccacTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        KNmIccac Cliente()
        {
            var cliente = new KNmIccac();
            cliente.Set_Appserver("localhost", servidor.Puerto.ToString());
            return cliente;
        }

        /// <summary>
        /// Conectar fails the calling test at once if the login does not return 0.
        /// </summary>
        KNmIccac Conectar(string usuario = "ana")
        {
            var cliente = Cliente();
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario }, out salida, out error));
            return cliente;
        }

        [Fact]
        public void ProgramLoginAceptaUsuarioYRechazaVacio()
        {
            var cliente = Cliente();
            object salida;
            string error;
            // An empty user gets 1 and the server's message, and the same client can still log in
            // afterwards.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Falta el usuario", error);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, (object[])salida);
        }

        [Fact]
        public void ApplyUpdatesGuardaYGetRecordsDevuelveElPaquete()
        {
            var cliente = Conectar();
            byte[] paquete = Encoding.ASCII.GetBytes("paquete");
            object dueno = null, parametros = new object[] { "p" };
            int errores, registros;
            // The server returns null here and the client hands that back as DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Guardado", paquete, 0, out errores, ref dueno));
            Assert.Equal(0, errores);
            Assert.Equal(paquete, cliente.AS_GetRecords("Guardado", -1, out registros, 0, "", ref parametros, ref dueno));
            Assert.Equal(1, registros);
            // Contains rather than Equal, because other tests add their own providers to the
            // shared list.
            Assert.Contains("Guardado", ((string)cliente.AS_GetProviderNames()).Split('\n'));
        }

        [Fact]
        public void LasOtrasLlamadasDelProveedorCruzanSusArgumentos()
        {
            var cliente = Conectar();
            object dueno = "dueno", parametros = "x";
            Assert.Equal("Prov", cliente.AS_GetParams("Prov", ref dueno));
            Assert.Equal("dueno", dueno);
            // Strings come back quoted and arrays bracketed, as the server's Texto renders them;
            // AS_Execute returns its rendering through Params.
            Assert.Equal("['Prov', 'fila', 3]", cliente.AS_RowRequest("Prov", "fila", 3, ref dueno));
            Assert.Equal("['Prov', ['a', 2]]", cliente.AS_DataRequest("Prov", new object[] { "a", 2 }));
            cliente.AS_Execute("Prov", "UPDATE", ref parametros, ref dueno);
            Assert.Equal("['Prov', 'UPDATE', 'x']", parametros);
        }

        [Fact]
        public void GenericDevuelveLoEnviado()
        {
            object salida;
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", 1 }, (object[])salida);
        }

        [Fact]
        public void EjecutarSQLEjecutaYRechazaTextoVacio()
        {
            var cliente = Conectar();
            object salida;
            string error;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("El texto SQL esta vacio", error);
        }

        [Fact]
        public void GenerarRMTEnviaLosDatos()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveLoEnviado()
        {
            object salida;
            Conectar().BuscarPathProgramaArreglo(new object[] { "PRG" }, "par", "T", "U", out salida);
            Assert.Equal(new object[] { "PRG", "par", "T", "U" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidorDevuelveElReloj()
        {
            // A one-minute margin each way allows for the call's round trip.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaYActualizarSalidasLlegan()
        {
            var cliente = Conectar("luis");
            cliente.AsignaEmpresa(new object[] { "EMP7" });
            cliente.ActualizarSalidas("PROG9");
            // The log line carries this session's user and company, showing both calls reached the
            // server in that order.
            Assert.Contains("[luis@EMP7] ActualizarSalidas ['PROG9']", servidor.Salida.ToString());
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            var cliente = Conectar();
            cliente.Dispose();
            // After Dispose, a call fails with COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }

        [Fact]
        public void DBNullYCommandTextNuloSeEnvianComoDiceElCodigo()
        {
            var cliente = Conectar("nulos");
            object dueno = null, parametros = DBNull.Value, salida;
            int registros;
            Assert.Null(cliente.AS_GetRecords("SinDatos", -1, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(0, registros);
            // With no packet under SinDatos the result is null with 0 records, and Params comes
            // back as an empty string.
            Assert.Equal("", parametros);
            // The logged line shows how nulls travel: null CommandText as '', DBNull Params as
            // [''], null OwnerData as null, and no company since this session set none.
            Assert.Contains("[nulos@] AS_GetRecords ['SinDatos', -1, 0, '', [''], null]", servidor.Salida.ToString());
            Assert.Equal("['Prov', ['']]", cliente.AS_DataRequest("Prov", DBNull.Value));
            // DBNull sent as pDataIN arrives as a one-element array, so Generic counts 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void LlamadaSinLoginDaElTextoDelServidor()
        {
            var cliente = Cliente();
            var ex = Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
            // The FaultException text from the server becomes the COMException message unchanged.
            Assert.Equal("La sesion no ha iniciado con ProgramLogin", ex.Message);
        }

        [Fact]
        public void TrasPerderLaConexionVuelveAEntrarDondeElCodigoLoHace()
        {
            var cliente = Conectar();
            object dueno = null, parametros = "", salida;
            string error;
            int registros;
            cliente.AS_ApplyUpdates("Reconectado", new byte[] { 1, 2 }, 0, out registros, ref dueno);
            servidor.Reiniciar();
            // The stored bytes survive the restart because the dictionary is static; the call
            // succeeding on a fresh session, which has no login yet, shows the client logged in
            // again.
            Assert.Equal(new byte[] { 1, 2 }, cliente.AS_GetRecords("Reconectado", -1, out registros, 0, "", ref parametros, ref dueno));
            servidor.Reiniciar();
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 2" }, out salida, out error));
            servidor.Reiniciar();
            // Generic after a restart fails instead, with a message containing the inactivity
            // text.
            var ex = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out salida));
            Assert.Contains("El tiempo de inactividad", ex.Message);
        }
    }
}
