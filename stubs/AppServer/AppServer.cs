// Stand-in for the remote application server, which can't be had here. It hosts the library's
// contract ServiceReference.IKEd3pcopWCF over net.tcp, one instance per session, and answers each
// call from what it was sent, with one SQLite database in memory shared by all sessions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KEd3pcopBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKEd3pcopWCF
    {
        static SqliteConnection db;

        static string g_user;

        static string g_password;

        bool logged;

        object company;

        public static void Main(string[] args)
        {
            ServiceHost host = Start(args[0], args[1], args[2], args[3]);
            Console.WriteLine("Listening at " + host.BaseAddresses[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at net.tcp://host:port/IKEd3pcopWCF for the given credentials.
        /// </summary>
        public static ServiceHost Start(string host, string port, string user, string password)
        {
            lock (typeof(AppServer))
            {
                if (db == null)
                {
                    db = new SqliteConnection("Data Source=:memory:");
                    db.Open();
                }
                g_user = user;
                g_password = password;
            }
            ServiceHost service = new ServiceHost(typeof(AppServer), new Uri("net.tcp://" + host + ":" + port + "/"));
            service.AddServiceEndpoint(typeof(IKEd3pcopWCF), new NetTcpBinding(SecurityMode.None), "IKEd3pcopWCF");
            service.Open();
            return service;
        }

        void CheckLogin()
        {
            if (!logged)
                throw new FaultException("The session has not logged in");
        }

        static string Text(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return String.Join(",", Array.ConvertAll(items, Text));
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs sql with values bound as @1, @2... and returns at most count rows (all when count
        /// is -1), each row's values joined by tabs.
        /// </summary>
        static List<object> Run(string sql, IList<object> values, int count)
        {
            List<object> rows = new List<object>();
            lock (db)
            {
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    for (int i = 0; values != null && i < values.Count; i++)
                        command.Parameters.AddWithValue("@" + (i + 1), values[i]);
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while ((count == -1 || rows.Count < count) && reader.Read())
                        {
                            string[] fields = new string[reader.FieldCount];
                            for (int i = 0; i < fields.Length; i++)
                                fields[i] = Text(reader.GetValue(i));
                            rows.Add(String.Join("\t", fields));
                        }
                    }
                }
            }
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            try
            {
                Run(Text(Delta), null, -1);
                ErrorCount = 0;
                return null;
            }
            catch (SqliteException ex)
            {
                ErrorCount = 1;
                return ex.Message;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            string sql = CommandText == "" ? "select * from " + ProviderName : CommandText;
            List<object> rows = Run(sql, Params, Count);
            RecsOut = rows.Count;
            return String.Join("\n", rows);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Text(Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return String.Join(",", Run("select name from sqlite_master where type = 'table' order by name", null, -1));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return String.Join(",", Run("select name from pragma_table_info(@1)", new object[] { ProviderName }, -1));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Text(Row);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Run(CommandText, Params == null ? null : new object[] { Params }, -1);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            logged = pDataIN != null && pDataIN.Length == 2 && g_user.Equals(pDataIN[0]) && g_password.Equals(pDataIN[1]);
            pDataOUT = logged ? new object[] { g_user } : new object[0];
            pStError = logged ? "" : "Wrong user or password";
            return logged ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = Path.Combine(Environment.CurrentDirectory, Text(pArrPrograma[i]));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
            Console.WriteLine("AsignaEmpresa " + Text(company));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            try
            {
                pDataOUT = Run(Text(pDataIN[0]), new ArraySegment<object>(pDataIN, 1, pDataIN.Length - 1), -1).ToArray();
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            CheckLogin();
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Procesar(pDataIn, out pDataOut, out pStError);
        }
    }
}
