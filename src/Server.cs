/*
 * Runs SQL text against the server named by the ServerConnectionString setting, which is read once
 * when an instance is built. One method reads the NAME column of each row into a list; the other
 * runs a statement with parameters and reports success as a bool. Both open a fresh connection per
 * call, turn off the command timeout, and log failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Alpha.ProcesoGO
{
    /// <summary>
    /// Goal: Metodos traer datos del SQl Server
    /// </summary>
    public class Server
    {
        private readonly string stringConnection;
        /// <summary>
        /// Constructor para cargar la cadena de conexion
        /// </summary>
        public Server()
        {
            stringConnection = Alpha.ProcesoGO.MetodosExtension.ObtenerConfiguracion("ServerConnectionString");
        }
        /// <summary>
        /// Devuelve los nombres de las bases de la instancia
        /// </summary>
        /// <returns>lista de bases</returns>
        public List<String> DevuelveBasesInstancia(string comando)
        {
            // Ends with the filled list, an empty list when the query returns no rows, or null on
            // any failure, so callers must tell null apart from empty.
            List<string> listaBases = new List<string>();

            try
            {
            
                using (SqlConnection sqlConn = new SqlConnection(stringConnection))
                {
                    using (SqlCommand sqlCom = new SqlCommand())
                    {
                        sqlConn.Open();
                        sqlCom.Connection = sqlConn;
                        sqlCom.CommandType = System.Data.CommandType.Text;
                        // A timeout of 0 lets the command wait with no limit, so long statements
                        // are not cut off.
                        sqlCom.CommandTimeout = 0;
                        sqlCom.CommandText = comando;
                        SqlDataReader reader = sqlCom.ExecuteReader();
                        while (reader.Read())
                        {
                           // The column is looked up by the name NAME, so a result without it
                           // fails into the catch; a DBNull value becomes an empty string.
                           listaBases.Add(reader["NAME"].ToString());                            
                        }

                        return listaBases;
                    }
                }
            }
            catch (Exception ex)
            {
                Alpha.ProcesoGO.Lib.Log.Add(string.Format("ERROR - al ejecutar comando SQL: {0} - {1}", comando, ex));
                // Null signals failure, including a bad connection string, a SQL error or a
                // missing NAME column.
                return null ;
            }

           
        }

        /// <summary>
        /// Ejecuta la consulta
        /// </summary>
        /// <param name="comando">recibe consulta sql</param>
        /// <param name="parametros">valores de los parametros de la consulta</param>
        /// <returns>devuelve bool</returns>
        public bool ejecutarScript(string comando, params SqlParameter[] parametros)
        {
            try
            {
                using (SqlConnection sqlConn = new SqlConnection(stringConnection))
                {
                    using (SqlCommand sqlCom = new SqlCommand())
                    {
                        sqlConn.Open();
                        sqlCom.Connection = sqlConn;
                        sqlCom.CommandType = System.Data.CommandType.Text;
                        sqlCom.CommandTimeout = 0;
                        sqlCom.CommandText = comando;
                        // With no parameters passed, the params array is empty and nothing is
                        // added.
                        sqlCom.Parameters.AddRange(parametros);
                        sqlCom.ExecuteNonQuery();
                        // True only means ExecuteNonQuery returned; the affected row count is
                        // ignored.
                        return true;

                    }
                }
            }
            catch (Exception ex)
            {
                // The statement text is logged alongside the exception, and false tells the caller
                // it failed.
                Alpha.ProcesoGO.Lib.Log.Add(string.Format("ERROR - al ejecutar comando SQL: {0} - {1}", comando, ex));
                return false;
            }
        }

 
    }
}
