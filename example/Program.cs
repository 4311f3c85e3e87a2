// Does a COM caller's part: Example.exe <host> <port> <user>
using System;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Arrays print as their elements inside braces, so { "uno", "dos" } gives "{ uno, dos }".
        /// Anything else goes through Convert.ToString, so a null out value prints as an empty
        /// string.
        /// </summary>
        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "{ " + string.Join(", ", items) + " }";
        }

        public static void Main(string[] args)
        {
            var bridge = new AppServerBridge.AppServerBridge();
            // Host and port come from the first two arguments and are passed as strings; with
            // fewer than two arguments the indexing throws before any connection is made.
            bridge.Set_Appserver(args[0], args[1]);

            object loginOut;
            string error;
            // The user is the third argument, or an empty string when it is missing; a nonzero
            // code ends the run after the bridge is disposed.
            int code = bridge.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out loginOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(loginOut) + " " + error);
            if (code != 0)
            {
                bridge.Dispose();
                return;
            }

            Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());

            int recsOut;
            // The values fill :cod_empr and :cod_empl in that order. Params and OwnerData go by
            // ref, so the call may hand back other values.
            object parameters = new object[] { "01", "1001" };
            object ownerData = null;
            object records = bridge.AS_GetRecords("Empleados", -1, out recsOut, 0,
                "SELECT * FROM empleados WHERE cod_empr = :cod_empr AND cod_empl = :cod_empl", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " RecsOut " + recsOut);

            object genericOut;
            int count = bridge.Generic(new object[] { "uno", "dos", "tres" }, out genericOut);
            Console.WriteLine("Generic: " + count + " " + Show(genericOut));

            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());

            object sqlOut;
            // The statement is the array's first element, and its parameter values follow it.
            int sqlResult = bridge.EjecutarSQL(new object[] { "SELECT nom_empl FROM empleados WHERE cod_empl = :cod_empl", "1001" }, out sqlOut, out error);
            Console.WriteLine("EjecutarSQL: " + sqlResult + " " + Show(sqlOut) + " " + error);

            bridge.Dispose();
        }
    }
}
