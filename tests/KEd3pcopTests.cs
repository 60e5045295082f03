/*
 * Starts an AppServer host on a fresh loopback port for each test; xUnit builds a new class
 * instance per test and calls Dispose after it. Each test points a KEd3pcop at that host and
 * checks what each call returns or throws. AppServer refuses every call but ProgramLogin until the
 * session has logged in, so most tests begin with Login. DropSession restarts the host on the same
 * port, which ends the client's session, while AppServer's static in-memory database and
 * credentials carry over; that is why each test uses its own table names. Server faults, lost
 * sessions and calls after Dispose all reach the tests as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KEd3pcopBD;
using Xunit;

namespace KEd3pcopBD.Tests
{
    /// <summary>
    /// Drives KEd3pcop as a COM caller does, against the stand-in application server hosted in
    /// this process on a free loopback port, a new host for each test.
    /// </summary>
    public class KEd3pcopTests : IDisposable
    {
        /// <summary>
        /// Fixed for the test's lifetime, so a host restarted by DropSession is still at the
        /// address the KEd3pcop was given.
        /// </summary>
        readonly string port;

        /// <summary>
        /// Replaced by DropSession, so Dispose aborts whichever host is current.
        /// </summary>
        ServiceHost host;

        readonly KEd3pcop server = new KEd3pcop();

        public KEd3pcopTests()
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped before the
            // host binds that same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            // Login passes "secret" to succeed and any other password to get a failed login.
            host = AppServer.AppServer.Start("127.0.0.1", port, "user", "secret");
        }

        public void Dispose()
        {
            // Abort ends the host at once without waiting for open sessions to close.
            host.Abort();
        }

        int Login(string password, out object dataOut, out string error)
        {
            // Set_Appserver runs before every login. Calls made on a KEd3pcop that never had it
            // throw COMException, as the first test shows.
            server.Set_Appserver("127.0.0.1", port);
            return server.ProgramLogin(new object[] { "user", password }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secret", out dataOut, out error));
        }

        /// <summary>
        /// Result is 0 with the rows as an object[] of tab-joined strings, or nonzero with the SQL
        /// error text.
        /// </summary>
        object[] Sql(out int result, out string error, params object[] data)
        {
            object rows;
            result = server.EjecutarSQL(data, out rows, out error);
            return (object[])rows;
        }

        [Fact]
        public void CallBeforeSet_AppserverIsComException()
        {
            // A new KEd3pcop with no server address set.
            Assert.Throws<COMException>(() => new KEd3pcop().BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLogin()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secret", out dataOut, out error));
            // A good login returns the user name as the only element of dataOut and an empty
            // error.
            Assert.Equal(new object[] { "user" }, (object[])dataOut);
            Assert.Equal("", error);

            // A wrong password is reported through the result and error text, not as an exception.
            Assert.NotEqual(0, Login("wrong", out dataOut, out error));
            Assert.Equal("Wrong user or password", error);

            // On this runtime the first call on a channel whose server was restarted times out.
            DropSession();
            Assert.Throws<COMException>(() => server.ProgramLogin(new object[] { "user", "secret" }, out dataOut, out error));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            int result;
            string error;
            Sql(out result, out error, "create table sql_t (id integer, name text)");
            Assert.Equal(0, result);
            // 7 and "Ana" bind to @1 and @2, so the select's one row is "7\tAna".
            Sql(out result, out error, "insert into sql_t values (@1, @2)", 7, "Ana");
            Assert.Equal(new object[] { "7\tAna" }, Sql(out result, out error, "select * from sql_t"));
            Assert.Equal(0, result);

            // The SQLite error comes back as a nonzero result and a message naming the table, not
            // as an exception.
            Sql(out result, out error, "select * from missing_t");
            Assert.NotEqual(0, result);
            Assert.Contains("missing_t", error);
        }

        [Fact]
        public void ProgramCalls()
        {
            Login();
            // AppServer answers with its own DateTime.Now in this process, so a minute either side
            // covers the round trip.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            object dataOut;
            // DBNull.Value reaches the server as an array holding one empty string. AppServer
            // echoes it and returns its length, 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);

            // AppServer joins each name onto its working directory, which is this process's, so
            // the expected path is built the same way.
            server.BuscarPathProgramaArreglo(new object[] { "P01" }, "", "", "", out dataOut);
            Assert.Equal(new object[] { Path.Combine(Environment.CurrentDirectory, "P01") }, (object[])dataOut);

            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));

            string error;
            Assert.Equal(0, server.Procesar(new object[] { "a" }, out dataOut, out error));
            Assert.Equal(new object[] { "a" }, (object[])dataOut);
            Assert.Equal(0, server.Progreso(new object[] { "b" }, out dataOut, out error));
            Assert.Equal(new object[] { "b" }, (object[])dataOut);
            DropSession();
            // The first call after the restart fails, and the Login that follows succeeds, so the
            // same KEd3pcop is usable again.
            Assert.Throws<COMException>(() => server.Procesar(new object[] { "a" }, out dataOut, out error));
            Login();

            // AppServer prints these two calls to Console in this process, so swapping Console.Out
            // captures them; finally restores the writer even if a call throws.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                server.ActualizarSalidas("P02");
                server.AsignaEmpresa(new object[] { "E03" });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas P02", printed.ToString());
            Assert.Contains("AsignaEmpresa E03", printed.ToString());
        }

        [Fact]
        public void AppServerCalls()
        {
            Login();
            object owner = null;
            object param = null;
            // A null param sends no values.
            server.AS_Execute("as_t", "create table as_t (id integer, name text)", ref param, ref owner);
            param = "Ana";
            // A single non-array param is bound as @1, so the row is (1, "Ana").
            server.AS_Execute("as_t", "insert into as_t values (1, @1)", ref param, ref owner);
            int errors;
            // A successful update yields null on the server, which the caller receives as
            // DBNull.Value with errors 0.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("as_t", "insert into as_t values (2, 'Ben')", 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // A failing statement returns the SQLite message as the result and sets errors to 1.
            Assert.Contains("as_x", (string)server.AS_ApplyUpdates("as_t", "delete from as_x", 0, out errors, ref owner));
            Assert.Equal(1, errors);

            // The names cover every table in the shared database, including other tests' tables,
            // so only membership is checked.
            Assert.Contains("as_t", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal("id,name", server.AS_GetParams("as_t", ref owner));

            int recsOut;
            param = DBNull.Value;
            // With a null CommandText AppServer reads the whole provider table, and Count 1 stops
            // it after the first row.
            Assert.Equal("1\tAna", server.AS_GetRecords("as_t", 1, out recsOut, 0, null, ref param, ref owner));
            Assert.Equal(1, recsOut);
            // After the call param holds "", whatever was passed in.
            Assert.Equal("", param);
            param = 2;
            // 2 is bound as @1 and selects Ben; Count -1 sets no row limit.
            Assert.Equal("Ben", server.AS_GetRecords("as_t", -1, out recsOut, 0, "select name from as_t where id = @1", ref param, ref owner));
            Assert.Equal("", param);

            // DBNull becomes one empty string, which joins to "". An array's items join with
            // commas.
            Assert.Equal("", server.AS_DataRequest("as_t", DBNull.Value));
            Assert.Equal("a,b", server.AS_DataRequest("as_t", new object[] { "a", "b" }));
            Assert.Equal("row", server.AS_RowRequest("as_t", "row", 0, ref owner));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            // After Dispose, calls throw a COMException whose text contains "Disposed".
            server.Dispose();
            COMException error = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Contains("Disposed", error.Message);
        }

        [Fact]
        public void ServerFaultIsComExceptionWithItsText()
        {
            // Set_Appserver without ProgramLogin makes AppServer raise a fault. The client
            // rethrows it as a COMException carrying the fault's text unchanged.
            server.Set_Appserver("127.0.0.1", port);
            object rows;
            string error;
            COMException fault = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out rows, out error));
            Assert.Equal("The session has not logged in", fault.Message);
        }

        void DropSession()
        {
            // Aborting ends every session on the old host. The new host gives sessions that have
            // not logged in, while the database and credentials set by Start carry over.
            host.Abort();
            host = AppServer.AppServer.Start("127.0.0.1", port, "user", "secret");
        }

        [Fact]
        public void DroppedSessionReconnectsOrReportsInactivity()
        {
            Login();
            int result;
            string error;
            // drop_t is created before the restart and survives it because AppServer's database is
            // static.
            Sql(out result, out error, "create table drop_t (id integer)");
            // A statement that timed out may have run on the server, so it is not sent again, but
            // the session is rebuilt for the next call.
            DropSession();
            Assert.Throws<COMException>(() => Sql(out result, out error, "insert into drop_t values (1)"));
            DropSession();
            int errors;
            object owner = null;
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("", "insert into drop_t values (2)", 0, out errors, ref owner));
            // A count of "0" shows that neither statement sent after a drop ran. This select
            // succeeds without a new Login, so the rebuilt session is already logged in.
            Assert.Equal(new object[] { "0" }, Sql(out result, out error, "select count(*) from drop_t"));

            DropSession();
            int recsOut;
            object param = DBNull.Value;
            // A query sent right after a drop returns its row on this first call, where the two
            // statements above threw.
            Assert.Equal("2", server.AS_GetRecords("", -1, out recsOut, 0, "select 2", ref param, ref owner));

            DropSession();
            object dataOut;
            // Generic after a drop is not rebuilt the same way: it throws, and the message carries
            // this fixed text.
            COMException inactive = Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", inactive.Message);
        }
    }
}
