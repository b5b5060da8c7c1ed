/*
 * Checks KGnCiapi end to end: each test instance hosts AppServerService on a free loopback port
 * and makes KGnCiapi objects pointed at it. Each test then compares the answers with the text the
 * service builds from the values it received and from its session fields. The expected strings
 * therefore pin down how KGnCiapi converts arguments such as DBNull, null and single values on the
 * way out and results on the way back, and that service faults reach the caller as COMException.
 * xUnit builds a new instance for every test and calls Dispose after it, so no host outlives its
 * test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KGnCiapiBD.Tests
{
    /// <summary>
    /// Each test goes through KGnCiapi as a COM client does, against the stand-in service that the
    /// test hosts on a free loopback port.
    /// </summary>
    public class KGnCiapiTests : IDisposable
    {
        /// <summary>
        /// The session suffix after a login as ana with no AsignaEmpresa or ActualizarSalidas call,
        /// so company and program are still empty.
        /// </summary>
        const string Session = " user=ana empresa= programa=";
        readonly int port;
        ServiceHost host;

        public KGnCiapiTests()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so that
            // the service can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = AppServerService.Open(this.port);
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for the sessions the test left
            // open.
            this.host.Abort();
        }

        KGnCiapi Connect()
        {
            KGnCiapi ciapi = new KGnCiapi();
            ciapi.Set_Appserver("127.0.0.1", this.port.ToString());
            return ciapi;
        }

        KGnCiapi LoggedIn()
        {
            KGnCiapi ciapi = this.Connect();
            object dataOut;
            string error;
            Assert.Equal(0, ciapi.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            return ciapi;
        }

        [Fact]
        public void ProgramLogin_RefusesAnEmptyPasswordAndAcceptsAUser()
        {
            KGnCiapi ciapi = this.Connect();
            object dataOut;
            string error;
            // An empty password is refused with 1 and the service's text, and the same object can
            // still log in afterwards.
            Assert.Equal(1, ciapi.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Login refused: user and password are required", error);
            Assert.Equal(0, ciapi.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void ACallBeforeTheLogin_GivesTheFaultTextAsCOMException()
        {
            // The service's fault text, which it sends because IncludeExceptionDetailInFaults is
            // on, is expected unchanged as the COMException message.
            COMException e = Assert.Throws<COMException>(() => this.Connect().AS_GetProviderNames());
            Assert.Equal("AS_GetProviderNames: a login is needed first", e.Message);
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsInAnArrayAndSendsANullCommandTextAsEmpty()
        {
            KGnCiapi ciapi = this.LoggedIn();
            int recsOut;
            object ownerData = "od";
            object parameters = DBNull.Value;
            // A null CommandText is expected to arrive as "" and DBNull Params as [""], and the
            // ref Params comes back as that one-element array.
            Assert.Equal("AS_GetRecords(\"dsp\", 5, 0, \"\", [\"\"], \"od\")" + Session, ciapi.AS_GetRecords("dsp", 5, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(new object[] { "" }, parameters);
            parameters = 7;
            // A single value such as 7 is expected to reach the server wrapped as [7].
            Assert.Equal("AS_GetRecords(\"dsp\", 5, 0, \"SELECT 1\", [7], \"od\")" + Session, ciapi.AS_GetRecords("dsp", 5, out recsOut, 0, "SELECT 1", ref parameters, ref ownerData));
            parameters = new object[] { "a", 2 };
            Assert.Equal("AS_GetRecords(\"dsp\", 5, 0, \"\", [\"a\", 2], \"od\")" + Session, ciapi.AS_GetRecords("dsp", 5, out recsOut, 0, "", ref parameters, ref ownerData));
            // RecsOut is 2 because the service sets it to Params.Length, and the two-element array
            // passes through without being wrapped.
            Assert.Equal(2, recsOut);
            Assert.Equal(new object[] { "a", 2 }, parameters);
        }

        [Fact]
        public void ReadThroughAProvider_SendsADataRequestOfDBNullAsOneEmptyString()
        {
            KGnCiapi ciapi = this.LoggedIn();
            object ownerData = "od";
            // DBNull Data is expected to arrive as [""], while an array arrives as it is.
            Assert.Equal("AS_DataRequest(\"dsp\", [\"\"])" + Session, ciapi.AS_DataRequest("dsp", DBNull.Value));
            Assert.Equal("AS_DataRequest(\"dsp\", [\"a\"])" + Session, ciapi.AS_DataRequest("dsp", new object[] { "a" }));
            Assert.Equal("AS_GetParams(\"dsp\", \"od\")" + Session, ciapi.AS_GetParams("dsp", ref ownerData));
            Assert.Equal("AS_RowRequest(\"dsp\", \"row\", 4, \"od\")" + Session, ciapi.AS_RowRequest("dsp", "row", 4, ref ownerData));
            Assert.Equal("AS_GetProviderNames()" + Session, ciapi.AS_GetProviderNames());
        }

        [Fact]
        public void WriteThroughAProvider_GivesDBNullForANullApplyUpdatesResult()
        {
            KGnCiapi ciapi = this.LoggedIn();
            int errorCount;
            object ownerData = "od";
            // The service returns null and puts its answer in OwnerData; KGnCiapi is expected to
            // turn the null into DBNull.Value.
            Assert.Same(DBNull.Value, ciapi.AS_ApplyUpdates("dsp", "delta", 3, out errorCount, ref ownerData));
            Assert.Equal("AS_ApplyUpdates(\"dsp\", \"delta\", 3, \"od\")" + Session, ownerData);
            object parameters = "p";
            ciapi.AS_Execute("dsp", "DELETE", ref parameters, ref ownerData);
            // OwnerData going in still holds the AS_ApplyUpdates answer, so the new answer embeds
            // it, and StartsWith checks only the leading part.
            Assert.StartsWith("AS_Execute(\"dsp\", \"DELETE\", \"p\", \"AS_ApplyUpdates(", (string)ownerData);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyString()
        {
            object dataOut;
            // The result is 1 because the service returns pDataIN.Length, and the DBNull became a
            // one-element array.
            Assert.Equal(1, this.LoggedIn().Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "Generic([\"\"])" + Session }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_GivesTheServerTime()
        {
            Assert.InRange(this.LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCalls_ReachTheSession()
        {
            KGnCiapi ciapi = this.LoggedIn();
            object dataOut;
            string error;
            // ActualizarSalidas sets the program to P01, and AsignaEmpresa sets the company to the
            // shown array ["E1"], so the later answers carry both.
            ciapi.ActualizarSalidas("P01");
            ciapi.AsignaEmpresa(new object[] { "E1" });
            ciapi.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "par", "A", "U1", out dataOut);
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo([\"P01\", \"P02\"], \"par\", \"A\", \"U1\") user=ana empresa=[\"E1\"] programa=P01" }, dataOut);
            Assert.Equal(3, ciapi.GenerarRMT(new object[] { "a", "b", "c" }));
            Assert.Equal(1, ciapi.EjecutarSQL(new object[] { "UPDATE T" }, out dataOut, out error));
            Assert.Equal(new object[] { "EjecutarSQL([\"UPDATE T\"]) user=ana empresa=[\"E1\"] programa=P01" }, dataOut);
        }

        [Fact]
        public void ALostSession_IsRetriedAfterTheSavedLoginOrReportedAsInactivity()
        {
            KGnCiapi retries = this.LoggedIn();
            KGnCiapi reports = this.LoggedIn();
            // Reopening the host on the same port drops both sessions, and a new service instance
            // has no user until someone logs in again.
            this.host.Close();
            this.host = AppServerService.Open(this.port);
            int recsOut;
            object parameters = "x";
            object ownerData = "";
            // Success with the ana suffix means KGnCiapi logged in again with the saved
            // credentials before retrying the call.
            Assert.Equal("AS_GetRecords(\"dsp\", 1, 0, \"\", [\"x\"], \"\")" + Session, retries.AS_GetRecords("dsp", 1, out recsOut, 0, "", ref parameters, ref ownerData));
            object dataOut;
            // The same loss on a Generic call is expected to end in a COMException that reports
            // inactivity.
            COMException e = Assert.Throws<COMException>(() => reports.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KGnCiapi ciapi = this.LoggedIn();
            ciapi.Dispose();
            // After Dispose, a call is expected to fail with a COMException whose message starts
            // with the ObjectDisposedException type name.
            COMException e = Assert.Throws<COMException>(() => ciapi.GenerarRMT(new object[] { "a" }));
            Assert.StartsWith("System.ObjectDisposedException", e.Message);
        }
    }
}
