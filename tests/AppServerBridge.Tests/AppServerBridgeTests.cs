using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Calls AppServerBridge as a COM caller does, against the stand-in application server hosted in
    /// this process. The tests share one port, so they stay in this one class and run one at a time.
    /// </summary>
    public class AppServerBridgeTests : IDisposable
    {
        private const int Port = 8741;
        /// <summary>
        /// The real console is kept here so that Dispose can restore it; otherwise output after the
        /// tests would keep going to this instance's discarded writer.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter serverLog = new StringWriter();
        /// <summary>
        /// Not readonly because RestartServer replaces it with a newly opened host.
        /// </summary>
        private ServiceHost host;

        public AppServerBridgeTests()
        {
            Console.SetOut(serverLog);
            host = AppServer.Program.Start(Port, "Empleados", "Nomina");
        }

        public void Dispose()
        {
            // The host is closed before the console is restored, so late log lines from the
            // service still land in this test's writer.
            host.Close();
            Console.SetOut(console);
        }

        /// <summary>
        /// The login result is ignored, so a refused login still yields a bridge;
        /// AReplayedLoginThatTheServerRefusesFailsTheRetriedCall relies on this when it passes an
        /// empty user.
        /// </summary>
        private AppServerBridge Connect(string user = "ana")
        {
            var bridge = new AppServerBridge();
            bridge.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            bridge.ProgramLogin(new object[] { user }, out dataOut, out error);
            return bridge;
        }

        /// <summary>Loses every session: the host closes and opens again on the same port.</summary>
        private void RestartServer()
        {
            host.Close();
            host = AppServer.Program.Start(Port, "Empleados", "Nomina");
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersCodeAndData()
        {
            var bridge = new AppServerBridge();
            bridge.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheProviders()
        {
            Assert.Equal("Empleados;Nomina", Connect().AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_FetchesTheRecords()
        {
            int recsOut;
            object parameters = new object[] { "01", "1001" };
            object ownerData = null;
            object records = Connect().AS_GetRecords("Empleados", -1, out recsOut, 0, "SELECT * FROM empleados", ref parameters, ref ownerData);
            Assert.Equal("Empleados|SELECT * FROM empleados|01,1001", records);
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsANullResultAsDBNull()
        {
            int errorCount;
            object ownerData = null;
            Assert.Equal(DBNull.Value, Connect().AS_ApplyUpdates("Empleados", new byte[] { 1, 2 }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void AS_DataRequest_ReturnsTheServersData()
        {
            Assert.Equal("a,b", Connect().AS_DataRequest("Empleados", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_GetParams_ReturnsTheProvidersParams()
        {
            object ownerData = null;
            Assert.Equal("Nomina", Connect().AS_GetParams("Nomina", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRow()
        {
            object ownerData = null;
            Assert.Equal("fila", Connect().AS_RowRequest("Empleados", "fila", 1, ref ownerData));
        }

        [Fact]
        public void AS_Execute_HandsBackTheParams()
        {
            object parameters = "";
            object ownerData = null;
            Connect().AS_Execute("Empleados", "DELETE FROM empleados", ref parameters, ref ownerData);
            Assert.Equal("DELETE FROM empleados", parameters);
        }

        [Fact]
        public void Generic_ReturnsTheServersCodeAndData()
        {
            object dataOut;
            Assert.Equal(3, Connect().Generic(new object[] { "uno", "dos", "tres" }, out dataOut));
            Assert.Equal(new object[] { "uno", "dos", "tres" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            // Server and test share one clock, so a one-minute margin either side is enough.
            Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            Connect().ActualizarSalidas("P001");
            Assert.Contains("ActualizarSalidas(\"P001\")", serverLog.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheServersPaths()
        {
            object dataOut;
            Connect().BuscarPathProgramaArreglo(new object[] { "P001", "P002" }, "params", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P001", "P002", "params", "A", "ana" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersCode()
        {
            Assert.Equal(2, Connect().GenerarRMT(new object[] { "2026", "12" }));
        }

        [Fact]
        public void AsignaEmpresa_ReachesTheServer()
        {
            Connect().AsignaEmpresa(new object[] { "01" });
            // Show writes arrays in braces, so the one-element array is logged as {"01"}.
            Assert.Contains("AsignaEmpresa({\"01\"})", serverLog.ToString());
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersCodeDataAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(2, Connect().EjecutarSQL(new object[] { "SELECT nom_empl FROM empleados WHERE cod_empl = :cod_empl", "1001" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT nom_empl FROM empleados WHERE cod_empl = :cod_empl", "1001" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void EnviaCorreo_ReturnsTheServersCodeDataAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Connect().EnviaCorreo(new object[] { "ana@example.com" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana@example.com" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var bridge = Connect();
            bridge.Dispose();
            object dataOut;
            // After Dispose, the test expects any further call to fail as a COMException.
            Assert.Throws<COMException>(() => bridge.Generic(new object[] { "x" }, out dataOut));
        }

        [Fact]
        public void TheBridgeSendsDBNullNullAndScalarsInTheServersForm()
        {
            var bridge = Connect();
            int recsOut;
            object ownerData = null;
            object parameters = DBNull.Value;
            // The test expects DBNull Params to reach the server as {""} and a null CommandText as
            // "". It also expects Params to read "" after the call, both here and for the scalar
            // below.
            bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            // A scalar is expected to arrive wrapped in a one-element array, logged as {5}.
            parameters = 5;
            bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "c", ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            bridge.AS_DataRequest("Empleados", DBNull.Value);
            object dataOut;
            bridge.Generic(DBNull.Value, out dataOut);

            string received = serverLog.ToString();
            Assert.Contains("AS_GetRecords(\"Empleados\", -1, 0, \"\", {\"\"}, null)", received);
            Assert.Contains("AS_GetRecords(\"Empleados\", -1, 0, \"c\", {5}, null)", received);
            Assert.Contains("AS_DataRequest(\"Empleados\", {\"\"})", received);
            Assert.Contains("Generic({\"\"})", received);
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsCOMExceptionWithTheServersText()
        {
            var bridge = new AppServerBridge();
            bridge.Set_Appserver("localhost", Port.ToString());
            var fault = Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
            Assert.Equal("Sesion no iniciada", fault.Message);
        }

        [Fact]
        public void AfterALostSessionTheRetryingCallsReconnectAndLogInAgain()
        {
            var bridge = Connect();
            int recsOut;
            object parameters = new object[] { "01" };
            object ownerData = null;
            // After this restart the test expects AS_GetRecords to succeed, which requires the
            // bridge to reconnect and log in again with the stored user.
            RestartServer();
            Assert.Equal("Empleados|c|01", bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "c", ref parameters, ref ownerData));

            object dataOut;
            // After the second restart the test expects Generic to fail, with a message ending in
            // "por favor ingrese nuevamente", rather than to be retried.
            RestartServer();
            var lost = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith("por favor ingrese nuevamente", lost.Message);
        }

        /// <summary>Holds the stand-in's updates and statements for 2 s after it logs them.</summary>
        private class SlowServerLog : StringWriter
        {
            /// <summary>
            /// The sleep runs on the service thread after the log line is written, so the reply
            /// comes back about 2 s late. That exceeds the 1 s timeout set by
            /// ConnectWithShortTimeout.
            /// </summary>
            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                if (value.StartsWith("AS_ApplyUpdates") || value.StartsWith("EjecutarSQL"))
                    System.Threading.Thread.Sleep(2000);
            }
        }

        /// <summary>A logged-in bridge whose calls time out after 1 s.</summary>
        private AppServerBridge ConnectWithShortTimeout()
        {
            var bridge = Connect();
            // Reads the bridge's private field "com" by reflection and casts it to
            // IContextChannel, as WCF channels implement it. Renaming that field breaks this
            // helper.
            var channel = (IContextChannel)typeof(AppServerBridge).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bridge);
            channel.OperationTimeout = TimeSpan.FromSeconds(1);
            return bridge;
        }

        [Fact]
        public void AnUpdateOrStatementThatTimesOutIsNotSentAgain()
        {
            var log = new SlowServerLog();
            // Replaces serverLog for this test only; Dispose still restores the console saved at
            // construction.
            Console.SetOut(log);
            int errorCount;
            object ownerData = null;
            var timedOut = Assert.Throws<COMException>(() => ConnectWithShortTimeout().AS_ApplyUpdates("Empleados", new byte[] { 1 }, -1, out errorCount, ref ownerData));
            Assert.EndsWith("por favor ingrese nuevamente", timedOut.Message);

            object dataOut;
            string error;
            timedOut = Assert.Throws<COMException>(() => ConnectWithShortTimeout().EjecutarSQL(new object[] { "UPDATE empleados SET activo = 0" }, out dataOut, out error));
            Assert.EndsWith("por favor ingrese nuevamente", timedOut.Message);
            // Filtering on the operation prefix leaves out Connect's ProgramLogin lines. Exactly
            // one line per operation shows that neither timed-out call was sent a second time.
            Assert.Single(log.ToString().Split('\n'), line => line.StartsWith("AS_ApplyUpdates("));
            Assert.Single(log.ToString().Split('\n'), line => line.StartsWith("EjecutarSQL("));
        }

        [Fact]
        public void AReplayedLoginThatTheServerRefusesFailsTheRetriedCall()
        {
            var bridge = Connect("");
            int recsOut;
            object parameters = new object[] { "01" };
            object ownerData = null;
            // After the restart, the bridge's replayed login with the empty user is refused, and
            // the test expects that refusal text as the failure of the retried call.
            RestartServer();
            var refused = Assert.Throws<COMException>(() => bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "c", ref parameters, ref ownerData));
            Assert.Equal("Usuario requerido", refused.Message);
        }

        [Fact]
        public void WithTheServerGoneProgramLoginReturnsTheFailureAndDisposeDoesNotThrow()
        {
            var bridge = Connect();
            host.Close();
            object dataOut;
            string error;
            // With no server, the test expects a return code of 0 and the failure reported only in
            // the error text. It then expects Dispose to return without throwing.
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
            bridge.Dispose();
        }
    }
}
