/*
 * Starts the Windows Forms application at most once per process name. A named mutex, owned from
 * creation, tells whether another instance already holds the name; only the first instance enables
 * visual styles and runs the main form, while a later one leaves without showing anything. Any
 * startup exception is logged with its full text and then rethrown.
 */
using Alpha.ProcesoGO.Lib;
using System;
using System.Windows.Forms;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using System.DirectoryServices;           

namespace Alpha.ProcesoGO
{
    class Program
    {
        /// <summary>
        /// Metodo principal del Programa
        /// </summary>
        [STAThread()]
        static void Main()
        {
            #region Inicio App
            try
            {
                //Esto es para revisar que la aplicacion no esta abierta mas de una vez
                bool aplicacionCorriendo;
                // The mutex is named after the process, so two copies of the same executable share
                // it; the using scope keeps it held until Application.Run returns, when the form
                // closes.
                using (var unamutex = new System.Threading.Mutex(true, Process.GetCurrentProcess().ProcessName, out aplicacionCorriendo))
                {
                    if (aplicacionCorriendo)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new frmMain());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Add(string.Format("No se pudo iniciar el programa {0}", ex.ToString()));
                // A bare throw keeps the original stack trace after logging.
                throw;
            }



            #endregion
        }
    }
}
