using Alpha.ProcesoGO.Lib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

namespace Alpha.ProcesoGO
{
    /// <summary>
    /// Goal: Ventana de BackupsServers: backup de las bases de la instancia y pase a ServerGO
    /// </summary>
    public partial class frmMain : Form
    {
        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            BackupServidores();
        }

        /// <summary>
        /// Un ciclo de backup: lista las bases, hace el backup de cada una y pasa los archivos a ServerGO
        /// </summary>
        private void BackupServidores()
        {
            Sistema sistema = new Sistema();
            Parametros p = sistema.GetParametrosFijos();
            List<string> extensiones = sistema.GetExtensiones_a_transferir(false);
            Server server = new Server();

            List<string> bases = server.DevuelveBasesInstancia("SELECT NAME FROM sys.databases WHERE NAME <> 'tempdb'");
            if (bases == null)
            {
                NotificarError("No se pudo obtener la lista de bases de la instancia", null);
                return;
            }
            Directory.CreateDirectory(p.PathBackupBases);
            Directory.CreateDirectory(p.PathBackupBasesServerGO);

            foreach (string nombreBase in bases)
            {
                string archivo = Path.GetFullPath(Path.Combine(p.PathBackupBases, nombreBase + ".bak"));
                if (server.ejecutarScript("BACKUP DATABASE @base TO DISK = @archivo WITH INIT", new SqlParameter("@base", nombreBase), new SqlParameter("@archivo", archivo)))
                {
                    Mostrar(string.Format("Backup de la base {0} en {1}", nombreBase, archivo));
                }
                else
                {
                    NotificarError(string.Format("No se pudo hacer el backup de la base {0}", nombreBase), null);
                }
            }

            try
            {
                foreach (string archivo in Directory.GetFiles(p.PathBackupBases))
                {
                    if (extensiones.Contains(Path.GetExtension(archivo).TrimStart('.').ToUpper()))
                    {
                        File.Copy(archivo, Path.Combine(p.PathBackupBasesServerGO, Path.GetFileName(archivo)), true);
                        Mostrar(string.Format("Pasado a ServerGO: {0}", Path.GetFileName(archivo)));
                    }
                }
            }
            catch (Exception ex)
            {
                NotificarError("No se pudieron pasar los backups a ServerGO", ex);
            }
            Mostrar("Fin del backup de los servidores");
        }

        /// <summary>
        /// Muestra el paso en la lista y lo registra en el log
        /// </summary>
        private void Mostrar(string mensaje)
        {
            lstPasos.Items.Add(mensaje);
            Log.Add(mensaje);
        }

        /// <summary>
        /// Muestra el error y lo notifica por email
        /// </summary>
        private void NotificarError(string mensaje, Exception ex)
        {
            Mostrar("ERROR - " + mensaje);
            Email.NotificarPorEmail(MetodosExtension.ObtenerConfiguracion("Email_Destinatario"), mensaje, ex);
        }
    }
}
