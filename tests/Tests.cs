/*
 * Tests the library and the main window end to end against files in a stubs folder beside the
 * build output, covering parameters and configuration, the text log, SQL calls, email and the full
 * backup cycle. All tests share the log next to the executable and the stub folders, and some
 * delete or read that log, so the assembly attribute turns off parallel runs. The expected
 * database names come from the .mdf file names under stubs/bases.
 */
using Alpha.ProcesoGO.Lib;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alpha.ProcesoGO.Tests
{
    static class Ayuda
    {
        public static readonly string ArchivoLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alpha.ProcesoGO.log");
        /// <summary>
        /// Stubs climbs four folders up from the output folder, and Bases is a property, so each
        /// read lists the folder again.
        /// </summary>
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        public static string[] Bases => Directory.GetFiles(Path.Combine(Stubs, "bases"), "*.mdf");
    }

    public class SistemaTests
    {
        [Fact]
        public void GetParametrosFijos_CombinaRutasPorClienteYCreaCarpetas()
        {
            // Removes any earlier datos/Rets and datos/Pdfs folders, relative to the current
            // directory, before the parameters are read.
            foreach (string origen in new[] { "datos/Rets", "datos/Pdfs" })
            {
                if (Directory.Exists(origen)) Directory.Delete(origen, true);
            }
            Parametros p = new Sistema().GetParametrosFijos();
            Assert.Equal(Path.Combine("datos/Backups", "cliente1"), p.PathBackupBases);
            Assert.Equal(Path.Combine("datos/ServerGO", "cliente1"), p.PathBackupBasesServerGO);
            foreach (string carpeta in new[] { p.PathBackupLocalRets, p.PathErrorRets, p.PathBackupLocalPdfs, p.PathErrorPDFs })
            {
                Assert.True(Directory.Exists(carpeta), carpeta);
            }
        }

        [Fact]
        public void GetExtensiones_a_transferir_LeeCadaClaveSinEntradasVacias()
        {
            // With true the RET and PDF keys come before BAK; with false only BAK is returned,
            // which is the list BackupServidores uses to pick the files it copies.
            Assert.Equal(new[] { "RET", "PDF", "BAK" }, new Sistema().GetExtensiones_a_transferir(true));
            Assert.Equal(new[] { "BAK" }, new Sistema().GetExtensiones_a_transferir(false));
        }

        [Fact]
        public void GuardarConfiguracion_GrabaElValorEnElArchivoDeConfiguracion()
        {
            // Mono no refresca AppSettings ya leidos con RefreshSection: se lee el archivo grabado.
            string anterior = MetodosExtension.ObtenerConfiguracion("Life_Spam");
            // The previous value is restored in finally, so the config file is left as it was even
            // if the assert fails.
            MetodosExtension.GuardarConfiguracion("Life_Spam", "7");
            try
            {
                var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                Assert.Equal("7", config.AppSettings.Settings["Life_Spam"].Value);
            }
            finally
            {
                MetodosExtension.GuardarConfiguracion("Life_Spam", anterior);
            }
        }

        [Fact]
        public void LogAdd_EscribeLaLineaConFechaYHora()
        {
            // A new GUID makes the line unique, since the log only grows across runs.
            string marca = Guid.NewGuid().ToString();
            Log.Add(marca);
            Assert.Matches(@"\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} " + marca, File.ReadAllText(Ayuda.ArchivoLog));
        }
    }

    public class ServerTests
    {
        [Fact]
        public void DevuelveBasesInstancia_ListaLasBasesDelServidor()
        {
            var bases = new Server().DevuelveBasesInstancia("SELECT NAME FROM sys.databases");
            Assert.Equal(Ayuda.Bases.Select(Path.GetFileNameWithoutExtension).OrderBy(b => b), bases.OrderBy(b => b));
        }

        [Fact]
        public void DevuelveBasesInstancia_ComandoFallido_DevuelveNullYLoRegistra()
        {
            // A random table name makes the command fail and lets the log check find this exact
            // call.
            string comando = "SELECT NAME FROM tabla_" + Guid.NewGuid().ToString("N");
            Assert.Null(new Server().DevuelveBasesInstancia(comando));
            Assert.Contains("ERROR - al ejecutar comando SQL: " + comando, File.ReadAllText(Ayuda.ArchivoLog));
        }

        [Fact]
        public void ejecutarScript_BackupConParametros_EscribeElArchivoOFallaSinLaBase()
        {
            string archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "prueba.bak");
            // Deletes any earlier copy so the byte comparison reads only this run's backup.
            File.Delete(archivo);
            const string backup = "BACKUP DATABASE @base TO DISK = @archivo";
            Assert.True(new Server().ejecutarScript(backup, new SqlParameter("@base", "ventas"), new SqlParameter("@archivo", archivo)));
            // The backup must equal the stub ventas.mdf byte for byte, and the same call with an
            // unknown base must return false.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Ayuda.Stubs, "bases/ventas.mdf")), File.ReadAllBytes(archivo));
            Assert.False(new Server().ejecutarScript(backup, new SqlParameter("@base", "inexistente"), new SqlParameter("@archivo", archivo)));
        }
    }

    public class EmailTests
    {
        static readonly string Correo = Path.Combine(Ayuda.Stubs, "correo");

        [Fact]
        public void NotificarPorEmail_LlegaConClienteMensajeYExcepcion()
        {
            string marca = Guid.NewGuid().ToString("N");
            Email.NotificarPorEmail("soporte@cliente.example", "Fallo " + marca, new InvalidOperationException("detalle"));
            // Single requires exactly one saved message in the stub mail folder that carries the
            // marker.
            string mensaje = Directory.GetFiles(Correo).Select(File.ReadAllText).Single(m => m.Contains(marca));
            Assert.Contains("To: soporte@cliente.example", mensaje);
            Assert.Contains("Subject: Alpha.ProcesoGO", mensaje);
            Assert.Contains("EN EL CLIENTE: cliente1", mensaje);
            // The message and the exception text are expected joined with no separator between
            // them.
            Assert.Contains("Fallo " + marca + "System.InvalidOperationException: detalle", mensaje);
        }

        [Fact]
        public void NotificarPorEmail_DestinatarioInvalido_NoEnviaYLoRegistra()
        {
            // The log is deleted so the assert sees only this call, and comparing the mail count
            // before and after shows nothing was sent.
            File.Delete(Ayuda.ArchivoLog);
            int antes = Directory.GetFiles(Correo).Length;
            Email.NotificarPorEmail("no es una direccion", "Fallo", null);
            Assert.Equal(antes, Directory.GetFiles(Correo).Length);
            Assert.Contains("No se pudo enviar un email para notificar.", File.ReadAllText(Ayuda.ArchivoLog));
        }
    }

    public class frmMainTests
    {
        [Fact]
        public void AlMostrarse_HaceElBackupDeCadaBaseYLoPasaAServerGO()
        {
            Parametros p = new Sistema().GetParametrosFijos();
            // Clears the ServerGO folder so every .bak checked below has to be copied by this run.
            if (Directory.Exists(p.PathBackupBasesServerGO)) Directory.Delete(p.PathBackupBasesServerGO, true);
            using (var ventana = new frmMain())
            {
                ventana.Show();
                // DoEvents pumps pending messages so Shown, and with it the backup cycle, runs
                // before the window is disposed.
                Application.DoEvents();
            }
            foreach (string mdf in Ayuda.Bases)
            {
                string bak = Path.Combine(p.PathBackupBasesServerGO, Path.GetFileNameWithoutExtension(mdf) + ".bak");
                // Each copy in ServerGO must match its .mdf byte for byte.
                Assert.Equal(File.ReadAllBytes(mdf), File.ReadAllBytes(bak));
            }
        }
    }
}
