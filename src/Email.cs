using Alpha.ProcesoGO.Lib;
using System;
using System.Data.SqlClient;
using System.Net.Mail;

namespace Alpha.ProcesoGO
{
    /// <summary>
    /// Goal: Send emails through the GMail SMTP
    /// </summary>
    public static class Email
    {

        /// <summary>
        /// Envio de las notificaciones de error por email
        /// </summary>
        /// <param name="destinatario">Destinatario del mensaje de error</param>
        /// <param name="mensaje">Mensaje del error</param>
        /// <param name="ex">Excepcion provocada</param>
        public static void NotificarPorEmail(string destinatario, string mensaje, Exception ex)
        {

            // Starts empty so a null exception adds nothing to the body; otherwise the full
            // exception text is appended after the message.
            string detalleExcepcion = "";
            if (ex != null)
            {
                detalleExcepcion = ex.ToString();
            }

            // Read before the try, so a missing Nombre_Cliente key throws out of this method
            // instead of being logged as a failed send.
            string Nombre_Cliente = Alpha.ProcesoGO.MetodosExtension.ObtenerConfiguracion("Nombre_Cliente");

            // Any failure while building the addresses or sending is swallowed and only logged, so
            // an error notice never raises a second error in the caller.
            try
            {
                var to = new MailAddress(destinatario);
                // The display name carries the client name so the recipient can tell which
                // installation failed.
                var from = new MailAddress("envios.smtp@sender.example", "ERROR EN Alpha.ProcesoGO - (BackupsServers) EN EL CLIENTE: " + Nombre_Cliente);

                // Port 587 with EnableSsl uses STARTTLS; default credentials are turned off so the
                // explicit account is used. The client is disposed after the send, which closes its
                // connection.
                using (var smtp = new SmtpClient
                {
                    Host = Alpha.ProcesoGO.MetodosExtension.ObtenerConfiguracion("SMTP_Host"),
                    Port = 587,
                    EnableSsl = true, 
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(from.Address, "<SMTP_PASSWORD>")
                })
                using (var message = new MailMessage(from, to)
                {
                    Subject = "Alpha.ProcesoGO",
                    IsBodyHtml = true,                     
                })
                {
                    // The body is HTML, so line breaks inside the exception text are not rendered
                    // as breaks.
                    message.Body += mensaje + detalleExcepcion;
                    smtp.Send(message);
                }
            }
            catch (Exception)
            {
                // The send exception itself is not logged, only the fact that the notice could not
                // be sent.
                Log.Add("No se pudo enviar un email para notificar.");
            }
        }
    }

    /// <summary>
    /// Goal: Application parameters
    /// </summary>
    public class Parametros
    {
        public string Archivo { get; set; }
        public string Archivo_Destino_RETS { get; set; }
        public string Archivo_Destino_PDFS { get; set; }
        public string Archivo_Extension { get; set; }
        public string ServerGO_IP { get; set; }
        public string ServerConnectionString { get; set; }       
        public string Archivo_OrigenRets { get; set; }
        public string Archivo_OrigenPdfs { get; set; }
        public int Server_Puerto { get; set; }
        public int Life_Spam { get; set; }
        public string PathDestinoRets { get; set; }
        public string PathBackupLocalRets { get; set; }
        public string PathDestinoPdfs { get; set; }
        public string PathBackupLocalPdfs { get; set; }
        public string PathErrorRets { get; set; }
        public string PathErrorPDFs { get; set; }
        public string PathBackupBases { get; set; }
        public string PathBackupBasesServerGO { get; set; }
        public string Nombre_Cliente { get; set; }
    }

    /// <summary>
    /// Goal: Additional methods for certain objects
    /// </summary>
    public static class MetodosExtension
    {
        /// <summary>
        /// Carga la configuracion de la aplicacion (app.config) y le devuelve el valor a la clave especificada
        /// </summary>
        /// <param name="Clave">la clave a buscar en la configuracion</param>
        /// <returns>el valor de la clave</returns>
        public static string ObtenerConfiguracion(string Clave)
        {
            // Throws if the key is absent from appSettings, because the indexer returns null;
            // present values come back trimmed.
            return System.Configuration.ConfigurationManager.AppSettings[Clave].Trim();
        }
        /// <summary>
        /// Guarda la configuracion que le indiquemos (la clave y el valor)
        /// </summary>
        /// <param name="Clave">la clave donde guardar el parametro</param>
        /// <param name="Valor">el valor de la clave a grabar</param>
         public static void GuardarConfiguracion(string Clave, string Valor)
         {
             var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
             var settings = config.AppSettings.Settings;

             // Only updates an existing key; a key missing from the file makes the indexer return
             // null and this line throw.
             settings[Clave].Value = Valor;
             // Modified writes back only the changed entries to the exe's config file.
             config.Save(System.Configuration.ConfigurationSaveMode.Modified);
             // Without the refresh, later ObtenerConfiguracion calls would keep returning the
             // cached old value.
             System.Configuration.ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
         }        

    }
}
