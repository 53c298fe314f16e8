using System;
using System.IO;

namespace Alpha.ProcesoGO.Lib
{
    /// <summary>
    /// Goal: Log de texto del programa, junto al ejecutable
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Agrega el mensaje al log, en una linea con fecha y hora
        /// </summary>
        /// <param name="mensaje">texto a registrar</param>
        public static void Add(string mensaje)
        {
            string archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alpha.ProcesoGO.log");
            File.AppendAllText(archivo, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, mensaje, Environment.NewLine));
        }
    }
}
