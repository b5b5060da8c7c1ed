/*
 * Runs as a console client of KGnCiapi: it points the object at the server given by the first two
 * arguments, logs in with the next two, and only when ProgramLogin returns 0 asks for the server
 * date, a record read, a Generic call and an SQL execution, printing each answer. A COMException
 * from any of these calls is printed as its message, and the object is disposed afterwards.
 */
using System;
using System.Runtime.InteropServices;
using KGnCiapiBD;

namespace Client
{
    /// <summary>
    /// Does the COM client's part: Client.exe HOST PORT USER PASSWORD logs in through KGnCiapi and,
    /// when the login is accepted, makes four calls and prints their answers.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KGnCiapi ciapi = new KGnCiapi();
            try
            {
                ciapi.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int login = ciapi.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + ciapi.BuscarFechaServidor());
                    int recsOut;
                    // AS_GetRecords takes Params and OwnerData by ref as object, so both are held
                    // in locals; Params is a single string here, not an array.
                    object parameters = "01";
                    object ownerData = "";
                    Console.WriteLine("AS_GetRecords: " + ciapi.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parameters, ref ownerData));
                    ciapi.Generic(new object[] { "CONSULTA", 7 }, out dataOut);
                    Console.WriteLine("Generic: " + ((object[])dataOut)[0]);
                    ciapi.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out dataOut, out error);
                    Console.WriteLine("EjecutarSQL: " + ((object[])dataOut)[0] + " " + error);
                }
            }
            catch (COMException e)
            {
                Console.WriteLine("COMException: " + e.Message);
            }
            ciapi.Dispose();
        }
    }
}
