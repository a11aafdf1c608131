/*
 * Calls ComAppServer against a live WCF host of the KGnLgtraWCF stub on a free loopback port, then
 * checks the results the stub builds from its inputs. xUnit creates a new instance for each test,
 * so each test gets its own host and bridge, opened in the constructor and torn down in Dispose.
 * The stub keeps state per session and rejects every call but ProgramLogin until that session has
 * logged in, so most tests call Login first. The tests that close or reopen the host check how the
 * bridge handles a lost session or a server that is down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace ComBridge.Tests
{
    /*
     * Llama a ComAppServer como el host COM, contra el servidor de reemplazo abierto en un puerto local
     * */
    public class ComAppServerTests : IDisposable
    {
        private ServiceHost host;
        private readonly string direccion;
        private readonly ComAppServer server = new ComAppServer();

        public ComAppServerTests()
        {
            // Binding to port 0 lets the operating system choose a free port, which is read and
            // then released so the stub can listen on it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            string servidor = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // The host gets the full net.tcp address, while Set_Appserver gets host:port and the
            // service name as separate values for the same endpoint.
            direccion = "net.tcp://" + servidor + "/KGnLgtraWCF";
            host = KGnLgtraWCF.Abrir(direccion);
            server.Set_Appserver(servidor, "KGnLgtraWCF");
        }

        public void Dispose()
        {
            server.Dispose();
            // Abort shuts the host down without a graceful close, and it also runs after tests
            // that have already closed the host.
            host.Abort();
        }

        private int Login(string usuario, out object datos, out string error)
        {
            // The stub reads only the first element, so the password is never checked, and only an
            // empty user name makes it refuse the login.
            return server.ProgramLogin(new object[] { usuario, "secreto" }, out datos, out error);
        }

        private void Login()
        {
            object datos;
            string error;
            // Asserting 0 here makes any test that needs a session fail at setup if login breaks.
            Assert.Equal(0, Login("ana", out datos, out error));
        }

        [Fact]
        public void ProgramLogin_RechazaUsuarioVacioYAceptaUsuario()
        {
            object datos;
            string error;
            // The stub answers 1 with an error for an empty user, and otherwise answers 0 with the
            // user name echoed back in pDataOUT.
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Contains("Usuario vacio", error);
            Assert.Equal(0, Login("ana", out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
        }

        [Fact]
        public void Generic_DevuelveLosDatosYDBNullVaComoVacio()
        {
            Login();
            object datos;
            Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out datos));
            Assert.Equal(new object[] { "a", 7 }, datos);
            // The stub returns the array's length and echoes the array, so a result of 1 and {""}
            // shows that the bridge sent DBNull as a one-element array holding an empty string.
            Assert.Equal(1, server.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Login();
            // The stub returns its own DateTime.Now on the same machine, so one minute either way
            // covers the time the call takes.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            Login();
            object datos;
            // The stub builds one entry per program as type/user/program?params, which gives
            // A/ana/KNmPrgra?p=1.
            server.BuscarPathProgramaArreglo(new object[] { "KNmPrgra" }, "p=1", "A", "ana", out datos);
            Assert.Equal(new object[] { "A/ana/KNmPrgra?p=1" }, datos);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaCuenta()
        {
            Login();
            Assert.Equal(3, server.GenerarRMT(new object[] { "x", "y", "z" }));
        }

        [Fact]
        public void AsignaEmpresa_LaEmpresaVuelveEnEjecutarSQL()
        {
            Login();
            // The stub keeps the company in the session, and EjecutarSQL puts it in front of the
            // echoed input and returns the input's length, 1.
            server.AsignaEmpresa(new object[] { "EMP01" });
            object datos;
            string error;
            Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "EMP01", "select 1" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Login();
            // There is no assertion, so the test passes as long as the call does not throw,
            // including the stub's session check.
            server.ActualizarSalidas("KNmPrgra");
        }

        [Fact]
        public void AS_GetRecords_EnviaParamsComoArregloYLosLimpia()
        {
            Login();
            int recs;
            object owner = "dueno";
            object parametros = "p1";
            // The scalar "p1" reaches the stub as a one-element array, so RecsOut is 1 and Eco
            // prints [p1]. After the call, the bridge has set the caller's Params to "".
            Assert.Equal("dsp:select:[p1]", server.AS_GetRecords("dsp", -1, out recs, 0, "select", ref parametros, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // A null CommandText prints as an empty middle segment, and DBNull params print as an
            // empty array, [].
            Assert.Equal("dsp::[]", server.AS_GetRecords("dsp", -1, out recs, 0, null, ref parametros, ref owner));
            parametros = new object[] { "a", "b" };
            Assert.Equal("dsp:select:[a, b]", server.AS_GetRecords("dsp", -1, out recs, 0, "select", ref parametros, ref owner));
            Assert.Equal(2, recs);
        }

        [Fact]
        public void AS_GetProviderNames_DevuelveLosProveedoresUsados()
        {
            Login();
            object owner = "dueno";
            // The stub collects provider names in a sorted set, so they come back in alphabetical
            // order, dspA before dspB, whatever order they were called in.
            server.AS_GetParams("dspB", ref owner);
            server.AS_GetParams("dspA", ref owner);
            Assert.Equal("dspA,dspB", server.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_DevuelveProveedorYOwnerData()
        {
            Login();
            object owner = "dueno";
            Assert.Equal("dsp:dueno", server.AS_GetParams("dsp", ref owner));
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaFila()
        {
            Login();
            object owner = "dueno";
            // Eco joins the provider, the row and the request type with colons.
            Assert.Equal("dsp:fila:3", server.AS_RowRequest("dsp", "fila", 3, ref owner));
        }

        [Fact]
        public void AS_DataRequest_EnviaDatosYDBNullComoVacio()
        {
            Login();
            // Eco prints the provider, Data.Length and Data. DBNull arrives as a one-element array
            // holding "", so the length is 1 and the data prints as [].
            Assert.Equal("dsp:2:[a, 2]", server.AS_DataRequest("dsp", new object[] { "a", 2 }));
            Assert.Equal("dsp:1:[]", server.AS_DataRequest("dsp", DBNull.Value));
        }

        [Fact]
        public void AS_ApplyUpdates_NullDelServidorVuelveComoDBNull()
        {
            Login();
            int errores;
            object owner = "dueno";
            // The stub returns null, and the test expects the bridge to hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dsp", "delta", 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void AS_Execute_DevuelveParams()
        {
            Login();
            object parametros = "p1";
            object owner = "dueno";
            // Unlike in AS_GetRecords, Params reaches the stub as a plain string, so Eco prints p1
            // without brackets, and the stub's reply replaces the caller's Params.
            server.AS_Execute("dsp", "exec", ref parametros, ref owner);
            Assert.Equal("dsp:exec:p1", parametros);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            server.Dispose();
            object datos;
            // After Dispose, the call fails with a COMException whose message names
            // ObjectDisposedException. The class's own Dispose then calls server.Dispose a second
            // time.
            COMException ex = Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out datos));
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void ConexionPerdida_ReconectaYVuelveAHacerLogin()
        {
            Login();
            // The reopened host is a fresh stub with no logged-in session, and the stub rejects
            // calls without a login. A correct AS_GetRecords result therefore shows that the
            // bridge reconnected and logged in again on its own.
            host.Close();
            host = KGnLgtraWCF.Abrir(direccion);
            int recs;
            object parametros = "p1";
            object owner = "dueno";
            Assert.Equal("dsp:select:[p1]", server.AS_GetRecords("dsp", -1, out recs, 0, "select", ref parametros, ref owner));
            host.Close();
            host = KGnLgtraWCF.Abrir(direccion);
            object datos;
            string error;
            Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            // In the new session the company starts as "", so only the SQL text follows it.
            Assert.Equal(new object[] { "", "select 1" }, datos);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            // No login is done here, so the stub's FaultException text arrives inside the
            // COMException message.
            COMException ex = Assert.Throws<COMException>(() => server.ActualizarSalidas("KNmPrgra"));
            Assert.Contains("ActualizarSalidas: la sesion no ha hecho ProgramLogin", ex.Message);
            int recs;
            object parametros = "p1";
            object owner = "dueno";
            ex = Assert.Throws<COMException>(() => server.AS_GetRecords("dsp", -1, out recs, 0, "select", ref parametros, ref owner));
            Assert.Contains("AS_GetRecords: la sesion no ha hecho ProgramLogin", ex.Message);
        }

        [Fact]
        public void ServidorCaido_LoginDevuelveElErrorYGenericLanza()
        {
            Login();
            host.Close();
            object datos;
            string error;
            // With the host closed, login still returns 0 and reports the failure only through
            // error, while Generic throws.
            Assert.Equal(0, Login("ana", out datos, out error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out datos));
        }
    }
}
