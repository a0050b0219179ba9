// Plays the part of the COM client (the Delphi MIDAS program): mono Cliente.exe HOST PORT USER
using System;
using KNmPcalaBD;

namespace Cliente
{
    /// <summary>
    /// Calls Set_Appserver first and ProgramLogin next, because calls made before a login come back
    /// as a fault; the using block disposes the client at the end.
    /// </summary>
    static class Cliente
    {
        static void Main(string[] args)
        {
            using (var kactus = new KNmPcala())
            {
                kactus.Set_Appserver(args[0], args[1]);
                object datos, propietario = null;
                string error;
                int codigo = kactus.ProgramLogin(new object[] { args[2] }, out datos, out error);
                Console.WriteLine("Login: {0} {1} {2}", codigo, Texto(datos), error);

                int errores, registros;
                kactus.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, 0, out errores, ref propietario);
                object parametros = DBNull.Value;
                // Count 0 asks for every record, so leidos holds each delta applied to Empleados,
                // and its last element is the one just sent.
                var leidos = (object[])kactus.AS_GetRecords("Empleados", 0, out registros, 0, null, ref parametros, ref propietario);
                Console.WriteLine("Registros: {0}, el último: {1}", registros, Texto(leidos[leidos.Length - 1]));

                codigo = kactus.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out error);
                Console.WriteLine("SQL: {0} {1}", codigo, Texto(datos));
                Console.WriteLine("Fecha del servidor: {0}", kactus.BuscarFechaServidor());
            }
        }

        /// <summary>
        /// Renders nested object[] values recursively: {1, {2, "x"}} prints as {1, {2, x}}, and
        /// anything else goes through Convert.ToString, which gives an empty string for null.
        /// </summary>
        static string Texto(object valor)
        {
            var lista = valor as object[];
            return lista == null ? Convert.ToString(valor) : "{" + string.Join(", ", Array.ConvertAll(lista, Texto)) + "}";
        }
    }
}
