// Does the COM client's part: Example.exe HOST PORT USER
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmIccacBD;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// An object[] result prints as its elements joined by commas, so { "ana" } shows as ana;
        /// anything else goes through Convert.ToString, which turns null into an empty string.
        /// </summary>
        static string Mostrar(object valor)
        {
            return valor is object[] ? string.Join(", ", (object[])valor) : Convert.ToString(valor);
        }

        static void Main(string[] args)
        {
            var servidor = new KNmIccac();
            try
            {
                // args[0] is the host and args[1] the port, both passed on as text; the user in
                // args[2] is sent only at login.
                servidor.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                // A nonzero result means the login was refused, with the reason in error; the
                // early return still runs the finally block, so the client is disposed.
                if (servidor.ProgramLogin(new object[] { args[2] }, out salida, out error) != 0)
                {
                    Console.WriteLine("ProgramLogin rechazado: " + error);
                    return;
                }
                Console.WriteLine("ProgramLogin: " + Mostrar(salida));
                servidor.AsignaEmpresa(new object[] { "EMPRESA1" });
                Console.WriteLine("AsignaEmpresa: EMPRESA1");
                object dueno = null, parametros = DBNull.Value;
                int errores, registros;
                // The UTF-8 packet is stored under provider Clientes; against ServidorKactus the
                // AS_GetRecords call below reads the same bytes back, with registros set to 1.
                servidor.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("<DATAPACKET/>"), 0, out errores, ref dueno);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
                var paquete = (byte[])servidor.AS_GetRecords("Clientes", -1, out registros, 0, null, ref parametros, ref dueno);
                Console.WriteLine("AS_GetRecords: " + registros + " " + Encoding.UTF8.GetString(paquete));
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
                int resultado = servidor.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + Mostrar(salida) + error);
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                servidor.ActualizarSalidas("EXAMPLE");
                Console.WriteLine("ActualizarSalidas: EXAMPLE");
            }
            catch (COMException ex)
            {
                // Server faults come back as COMException carrying the server's own message.
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                servidor.Dispose();
            }
        }
    }
}
