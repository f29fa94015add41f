/*
 * Runs stored procedures on SQL Server and maps the login result. CallSP is the general path the
 * controller uses: it sends each dictionary entry as a parameter and returns the procedure's first
 * result set as a DataTable. SecUserLogin calls one fixed login procedure and turns its first row
 * into a LoginModel. VerifyDBConnection only checks that a connection can be opened.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations.Schema;
using SelviLix.Models;

namespace SelviLix.DataAccessLayer
{
    public class DataAccess
    {

        /// <summary>
        /// Every value is sent as a string parameter, so numbers arrive as text. The adapter opens
        /// and closes the connection itself during Fill, and a procedure that returns no result set
        /// leaves the table with no rows and no columns.
        /// </summary>
        public static DataTable CallSP(
            string ConnectionString, 
            string SPName, 
            Dictionary<string, string> Parms)
        {
        DataTable dt = new DataTable();

            using(SqlConnection con = new SqlConnection(ConnectionString))
            {
                // create sqlCommand
                using (SqlCommand cmd = new SqlCommand(SPName, con))
                {
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Add Parameters
                        foreach(KeyValuePair<String, string> keyValue in Parms)
                        {

                            cmd.Parameters.AddWithValue(keyValue.Key, keyValue.Value);
                        }
                        // Fill the DataTable
                        da.Fill(dt);
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Returns true when the connection opens; any failure is rethrown, so the method never
        /// returns false.
        /// </summary>
        public static Boolean VerifyDBConnection(string ConnectionString)
        {
            try
            {
                SqlConnection connection = new SqlConnection(ConnectionString);

                // open the connection, if the connection is valid will no exceptions thrown
                connection.Open();
                connection.Close();
 
                return true;
            }
            catch(Exception e)
            { 
                throw e;
            }
        }
        /// <summary>
        /// Returns null when the procedure returns no row. Otherwise only the first row is read,
        /// and its four columns must be non-null and of the cast types, or the cast throws.
        /// </summary>
        internal static LoginModel SecUserLogin(string ConnectionString, string SecUserLogin, string SecUserPassword)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("_SecUserLogin", con))
                {
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@paramAction", "login");
                        cmd.Parameters.AddWithValue("@paramSecUserLogin", SecUserLogin);
                        cmd.Parameters.AddWithValue("@paramSecUserPassword", SecUserPassword);
                        da.Fill(dt);

                    }
                }
            }
            if (dt.Rows.Count == 0)
                return null;

            LoginModel lm = new LoginModel();

            lm.SecUserID = (Int32)dt.Rows[0]["SecUserID"];
            lm.SecGroupID = (Int32)dt.Rows[0]["SecGroupID"];
            lm.SecUserName = (String)dt.Rows[0]["SecUserName"];
            lm.SecGroupDesc = (String)dt.Rows[0]["SecGroupDesc"];
            return lm;
 
        }


 
    }
}
