/*
 * Connects a KEd3pcop to the application server named by the first two arguments and logs in with
 * the next two. It then prints the server's date, runs one SQL statement with its values, and
 * prints each returned row and the error text.
 */
using System;
using KEd3pcopBD;

namespace Example
{
    /// <summary>
    /// Does a COM caller's part: Example host port user password sql [values...]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KEd3pcop server = new KEd3pcop();
            server.Set_Appserver(args[0], args[1]);
            object login;
            string error;
            Console.WriteLine("ProgramLogin: " + server.ProgramLogin(new object[] { args[2], args[3] }, out login, out error) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            // The statement and its values go in one array, statement first: for arguments "h 9000
            // u pw select @1 5", sql becomes {"select @1", "5"}, with every value still a string.
            object[] sql = new object[args.Length - 4];
            Array.Copy(args, 4, sql, 0, sql.Length);
            object rows;
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(sql, out rows, out error));
            foreach (object row in (object[])rows)
                Console.WriteLine(row);
            Console.WriteLine(error);
            server.Dispose();
        }
    }
}
