/*
 * Builds the settings object from configuration keys, prepares the local folders the transfer
 * uses, and reads the list of file extensions to handle. GetParametrosFijos copies raw values,
 * derives network and local paths from them, and creates Procesados and Error folders under each
 * origin folder. Missing origin or destination paths are only logged, and only when the
 * server-backup mode is off. GetExtensiones_a_transferir picks one of two keys and turns a comma
 * list into upper-case entries, ending the process when the value has no comma.
 */
using System;
using System.Collections.Generic;

namespace Alpha.ProcesoGO
{
    /// <summary>
    /// Goal: Metodos del sistema 
    /// </summary>
    public class Sistema
    {
        /// <summary>
        /// Carga la configuracion a la clase parametros
        /// </summary>
        /// <returns>devuelve los parametros configurados</returns>
        public Parametros GetParametrosFijos()
        {
            // Every key must exist: a missing key makes ObtenerConfiguracion call Trim on null and
            // throw. Server_Puerto and Life_Spam must be whole numbers, or Convert.ToInt32 throws
            // FormatException.
            Parametros p = new Parametros
            {
                Archivo_OrigenRets = MetodosExtension.ObtenerConfiguracion("Archivo_OrigenRets"),
                Archivo_OrigenPdfs = MetodosExtension.ObtenerConfiguracion("Archivo_OrigenPdfs"),
                Archivo_Destino_RETS = MetodosExtension.ObtenerConfiguracion("Archivo_Destino_Subcarpeta_rets"),
                Archivo_Destino_PDFS = MetodosExtension.ObtenerConfiguracion("Archivo_Destino_Subcarpeta_pdfs"),
                ServerGO_IP = MetodosExtension.ObtenerConfiguracion("ServerGO_IP"),
                Server_Puerto = Convert.ToInt32(MetodosExtension.ObtenerConfiguracion("Server_Puerto")),
                Life_Spam = Convert.ToInt32(MetodosExtension.ObtenerConfiguracion("Life_Spam")),
                ServerConnectionString = MetodosExtension.ObtenerConfiguracion("ServerConnectionString"),
                PathBackupBases = MetodosExtension.ObtenerConfiguracion("PathBackupBases"),
                Nombre_Cliente = MetodosExtension.ObtenerConfiguracion("Nombre_Cliente"),
                PathBackupBasesServerGO = MetodosExtension.ObtenerConfiguracion("PathBackupBasesServerGO")
            };

            // The client name becomes a subfolder, e.g. D:\Backups with Cliente1 gives
            // D:\Backups\Cliente1.
            p.PathBackupBases = System.IO.Path.Combine(p.PathBackupBases, p.Nombre_Cliente);
            p.PathBackupBasesServerGO = System.IO.Path.Combine(p.PathBackupBasesServerGO, p.Nombre_Cliente);
            p.PathDestinoRets = System.IO.Path.Combine(string.Format(@"\\{0}", p.ServerGO_IP), p.Archivo_Destino_RETS);
            p.PathBackupLocalRets = System.IO.Path.Combine(p.Archivo_OrigenRets, "Procesados");
            p.PathErrorRets = System.IO.Path.Combine(p.Archivo_OrigenRets, "Error");

            p.PathDestinoPdfs = System.IO.Path.Combine(string.Format(@"\\{0}", p.ServerGO_IP), p.Archivo_Destino_PDFS);
            p.PathBackupLocalPdfs = System.IO.Path.Combine(p.Archivo_OrigenPdfs, "Procesados");
            p.PathErrorPDFs = System.IO.Path.Combine(p.Archivo_OrigenPdfs, "Error");

            // CreateDirectory also creates missing parent folders, so these calls create the
            // origin folder itself when it is absent, and throw if the path cannot be created.
            if (!System.IO.Directory.Exists(p.PathBackupLocalPdfs))
            {
                System.IO.Directory.CreateDirectory(p.PathBackupLocalPdfs);
            }
            if (!System.IO.Directory.Exists(p.PathErrorPDFs))
            {
                System.IO.Directory.CreateDirectory(p.PathErrorPDFs);
            }
            //Por si las carpetas no existen... las creamos igual
            if (!System.IO.Directory.Exists(p.PathBackupLocalRets))
            {
                System.IO.Directory.CreateDirectory(p.PathBackupLocalRets);
            }
            if (!System.IO.Directory.Exists(p.PathErrorRets))
            {
                System.IO.Directory.CreateDirectory(p.PathErrorRets);
            }

            // Any value other than "1", after trimming, runs these checks. They cover only the RET
            // origin and destination, and they only log, so the parameters are returned either
            // way.
            if (!(MetodosExtension.ObtenerConfiguracion("MODO_BACKUP_SERVIDORES") == "1"))
            {
                if (!System.IO.Directory.Exists(p.Archivo_OrigenRets))
                {
                    Alpha.ProcesoGO.Lib.Log.Add(string.Format("No existe, o no puedo acceder a la ruta de RET origen: {0}", p.Archivo_OrigenRets));
                }
                //Chequeamos que existan las rutas destino a acceder
                //RETs
                if (!System.IO.Directory.Exists(p.PathDestinoRets))
                {
                    Alpha.ProcesoGO.Lib.Log.Add(string.Format("No existe, o no puedo acceder a la ruta de destino de RETS: {0}", p.PathDestinoRets));
                }
            }

            // Logged even when the checks above reported a missing path.
            Alpha.ProcesoGO.Lib.Log.Add("Se han cargado correctamente los parametros de transferencia");
            return p;
        }

        /// <summary>
        /// Carga la configuracion de las extensiones de los archivos en Configuracion, y devuelve una lista de esto
        /// </summary>
        /// <param name="todas">si queremos filtrar por todas las extensiones o no</param>
        /// <returns>lista de extensiones configurada</returns>
        public List<string> GetExtensiones_a_transferir(bool todas)
        {
            List<string> Extensions_list = new List<string>();

            string Extensions;
            // True reads the Extensiones key; false reads Extensiones_a_transferir.
            if (todas)
            {
                Extensions = MetodosExtension.ObtenerConfiguracion("Extensiones");
            }
            else
            {
                Extensions = MetodosExtension.ObtenerConfiguracion("Extensiones_a_transferir");
            }
            // A value with no comma is rejected even if it names one extension, while a trailing
            // comma makes one entry valid: "RET," yields RET.
            if (Extensions.Contains(","))
            {
                string[] array = Extensions.Split(new char[] { ',' });
                foreach (string extension in array)
                {
                    // Empty entries from a trailing or doubled comma, and entries of spaces
                    // only, are dropped.
                    if (!string.IsNullOrWhiteSpace(extension))
                    {
                        // For example, " ret, simup,," splits into " ret", " simup", "", "" and
                        // gives RET and SIMUP.
                        string ext = extension.Trim().ToUpper();
                        Lib.Log.Add(ext);
                        Extensions_list.Add(ext);
                    }
                }
            }
            else
            {
                // Writes setup guidance to the log before the process ends.
                Lib.Log.Add("No se pueden determinar las extensiones de archivo a procesar. Por favor, indique las mismas separadas por una coma en la propiedad -Extensiones- del archivo de configuracion (RET, SIMUP).");
                // Ends the whole process with exit code 1, so the caller never receives a list.
                System.Environment.Exit(1);
            }
            // Can be empty when the value holds only commas, e.g. ",", since every piece is
            // dropped.
            return Extensions_list;
        }
    }
}
