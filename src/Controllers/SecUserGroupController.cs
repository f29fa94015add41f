/*
 * Serves a grid of security groups and its insert, update and delete calls. Every database call
 * goes to one stored procedure, sysRaltaZoUtilities, and the @paramAction value picks the
 * operation. Each action reads the connection string and the LoginModel from session, and the
 * logged-in user's SecUserID is sent with every call. Reads return a DataResult of the rows and
 * their count. A write echoes the model back as JSON, or returns 400 with the exception message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SelviLix.Models;
using Syncfusion.JavaScript;
using System.Net;

namespace SelviLix.Controllers
{
    public class SecUserGroupController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult SecUserGroupView()
        {
            string sDBConnection = HttpContext.Session["ConnectionString"].ToString();

            return View();
        }

        /// <summary>
        /// If the session holds no login, login is null and reading SecUserID throws, because this
        /// action has no catch.
        /// </summary>
        public ActionResult DataSource(DataManager dm)
        {
            string sDBConnection = HttpContext.Session["ConnectionString"].ToString();
            var login = (LoginModel)HttpContext.Session["login"];
            DataResult result = new DataResult();
            result.result = GetSecGroupData(sDBConnection, login.SecUserID);
            // The count is the full row count, since the whole list is loaded with no paging.
            result.count = result.result.Count();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The connection is never opened here because SqlDataAdapter.Fill opens a closed
        /// connection and closes it again afterwards.
        /// </summary>
        private List<SecGroupModel> GetSecGroupData(string sConnection, int nSecUserID)
        {
            SqlConnection myConn = new SqlConnection(sConnection);
            SqlCommand sSQL = new SqlCommand("sysRaltaZoUtilities", myConn);
            sSQL.CommandType = CommandType.StoredProcedure;
            sSQL.Parameters.AddWithValue("@paramAction", "SecGroupReadGroupList");
            sSQL.Parameters.AddWithValue("@paramUserID", nSecUserID);
            DataSet myDataSet = new DataSet();
            SqlDataAdapter myDataAdapter = new SqlDataAdapter(sSQL);
            myDataAdapter.Fill(myDataSet);
            // Only the first result table is read. The direct casts throw InvalidCastException if
            // a column holds DBNull, so a group with a NULL description fails the whole list.
            List<SecGroupModel> lSG = myDataSet.Tables[0].AsEnumerable().Select(row =>
            new SecGroupModel
            {
                SecGroupID = (int)row["SecGroupID"],
                SecGroupDescription = (string)row["SecGroupDesc"],
                SecGroupName = (string)row["SecGroupName"]
            }).ToList();
                    
            return lSG;
        }
        /// <summary>
        /// Takes the model the client posts and returns it with the new ID filled in, so the grid
        /// can show the row with its key.
        /// </summary>
        [HttpPost]
        public ActionResult jdPerformInsert(SecGroupModel value)
        {
            try
            {
                string sDBConnection = HttpContext.Session["ConnectionString"].ToString();
                var login = (LoginModel)HttpContext.Session["login"];
                using SqlConnection myConn = new SqlConnection(sDBConnection);
                myConn.Open();
                SqlCommand sSQL = new SqlCommand("sysRaltaZoUtilities", myConn);
                sSQL.CommandType = CommandType.StoredProcedure;
                sSQL.Parameters.AddWithValue("@paramAction", "SecGroupPerformInsert");
                sSQL.Parameters.AddWithValue("@paramUserID", login.SecUserID);
                sSQL.Parameters.AddWithValue("@paramSecGroupDesc", value.SecGroupDescription);
                sSQL.Parameters.AddWithValue("@paramSecGroupName", value.SecGroupName);
                // ExecuteScalar returns the first column of the first row. The cast throws if the
                // procedure returns no row or a non-int value, and the catch turns that into a 400
                // response.
                var nSecGroupID = (int)sSQL.ExecuteScalar();
                value.SecGroupID = nSecGroupID;

                return Json(value, JsonRequestBehavior.AllowGet);
            }
            catch (System.Exception ex)
            {
                // The exception text goes back to the client in the status description.
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, string.Format("error in Insert. {0}", ex.Message));
            }
        }
        [HttpPost]
        public ActionResult jdPerformUpdate(SecGroupModel value)
        {
            try
            {
                string sDBConnection = HttpContext.Session["ConnectionString"].ToString();
                var login = (LoginModel)HttpContext.Session["login"];
                using SqlConnection myConn = new SqlConnection(sDBConnection);
                myConn.Open();                
                
                SqlCommand sSQL = new SqlCommand("sysRaltaZoUtilities", myConn);
                sSQL.CommandType = CommandType.StoredProcedure;
                sSQL.Parameters.AddWithValue("@paramAction", "SecGroupPerformUpdate");
                sSQL.Parameters.AddWithValue("@paramUserID", login.SecUserID);
                // The row to change is picked by SecGroupID, so the posted model must carry its
                // existing key.
                sSQL.Parameters.AddWithValue("@paramSecGroupID", value.SecGroupID);
                sSQL.Parameters.AddWithValue("@paramSecGroupDesc", value.SecGroupDescription);
                sSQL.Parameters.AddWithValue("@paramSecGroupName", value.SecGroupName);
                sSQL.ExecuteNonQuery();
                return Json(value, JsonRequestBehavior.AllowGet);
            }
            catch (System.Exception ex)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, string.Format("error in Update. {0}", ex.Message));
            }
        }
        /// <summary>
        /// The grid posts only the key of the row to delete, not a full model.
        /// </summary>
        [HttpPost]
        public ActionResult jdPerformDelete(int key)
        {
            try
            {
                string sDBConnection = HttpContext.Session["ConnectionString"].ToString();
                var login = (LoginModel)HttpContext.Session["login"];
                using SqlConnection myConn = new SqlConnection(sDBConnection);
                myConn.Open();

                SqlCommand sSQL = new SqlCommand("sysRaltaZoUtilities", myConn);
                sSQL.CommandType = CommandType.StoredProcedure;
                sSQL.Parameters.AddWithValue("@paramAction", "SecGroupPerformDelete");
                sSQL.Parameters.AddWithValue("@paramUserID", login.SecUserID);
                sSQL.Parameters.AddWithValue("@paramSecGroupID", key);
                sSQL.ExecuteNonQuery();
                // Success returns a JSON null body, since the client only needs to know the call
                // did not fail.
                return Json(null, JsonRequestBehavior.AllowGet);
            }
            catch (System.Exception ex)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, string.Format("error in Delete. {0}", ex.Message));
            }
        }
        /// <summary>
        /// Holds the result and count that DataSource fills in. Aggregate and groupDs are never set
        /// here, so they serialize as null.
        /// </summary>
        public class DataResult
        {
            public IEnumerable<SecGroupModel> result { get; set; }
            public int count { get; set; }
            public IEnumerable aggregate { get; set; }
            public IEnumerable groupDs { get; set; }
        }
    }
}
