/*
 * Runs the bridge from the command line with four arguments: server, service, user and password.
 * It logs in, and only when ProgramLogin returns 0 with an empty error does it ask for the server
 * date, make one Generic call with the user name and list the provider names.
 */
using System;
using ComBridge;

namespace Client
{
    /*
     * Hace lo que hace el host COM: Client.exe servidor servicio usuario clave
     * */
    class Program
    {
        static void Main(string[] args)
        {
            ComAppServer server = new ComAppServer();
            server.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int valor = server.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + valor + " " + Texto(datos) + " error: " + error);
            if (valor != 0 || !string.IsNullOrEmpty(error))
                return;
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            valor = server.Generic(new object[] { "Generic", args[2] }, out datos);
            Console.WriteLine("Generic: " + valor + " " + Texto(datos));
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            server.Dispose();
        }

        static string Texto(object datos)
        {
            object[] arreglo = datos as object[];
            // An array prints as its elements joined by commas, and any other value goes through
            // Convert.ToString.
            return arreglo == null ? Convert.ToString(datos) : string.Join(", ", arreglo);
        }
    }
}
