/*
 * Handles sign-in. A GET with a config name resolves a connection string, verifies it and stores
 * the server and database names in session, while a GET without one shows a how-to page. The POST
 * hashes the password and validates it against the connection string held in session. On success
 * it sets the forms cookie, stores the login model in session and redirects to the tools page.
 * ListConfig lists the .jdconfig files in the site's jdConfig folder.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using SelviLix.Models;
using SelviLix.DataAccessLayer;
using SelviLix.Utilities;
using System.Web.UI;
using System.IO;
using System.Data.SqlClient;
namespace SelviLix.Controllers
{
    [HandleError(View="Error")]
    public class LoginController : Controller
    {
        [HttpGet]
        public ActionResult Index(String config)
        {
            if (config == null)
            {
                return View("HowToOpenView");
            }
            
            else
            {
                
                ViewBag.UID = "";
                string sDBConnection = JDConfig.GetConnectionString(config);
                DataAccess.VerifyDBConnection(sDBConnection);
                // The builder parses the connection string so DataSource (server) and
                // InitialCatalog (database) can be read into session as "ss" and "db".
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(sDBConnection);
                HttpContext.Session["ss"] = builder.DataSource;
                HttpContext.Session["db"] = builder.InitialCatalog;
                return View();
            }
        }
        [HttpPost]
        public ActionResult Index(string SecUserLogin, string Password)
        {
            var sPassword = HashPwd.GetHashedPwd(Password);
            try
            {
                // A missing "ConnectionString" session entry makes ToString throw a
                // NullReferenceException, which the catch rethrows unchanged.
                var sConnection = HttpContext.Session["ConnectionString"].ToString();
                var login = MyMembership.ValidateUser(sConnection, SecUserLogin, sPassword);
                if (login != null)
                {
                    // Passing false makes the auth cookie non-persistent, so it ends with the
                    // browser session.
                    FormsAuthentication.SetAuthCookie(SecUserLogin, false);
                    HttpContext.Session["login"] = login;
                    return RedirectToAction("Index", "Tools");

                }
                else
                {
                    // The entered login name is handed back so the form can show it again with the
                    // error.
                    ViewBag.UID = SecUserLogin;
                    ViewBag.ErrMsg = "Invalid User Name or Password";
                    return View();
                }
            }
            catch
            { throw; }
        }

        [HttpGet]
        public ActionResult ListConfig()
        {
            string sPath = ControllerContext.HttpContext.Server.MapPath("~/");
            string sConfigDir = Path.Combine(sPath, "jdConfig"); 
            ViewBag.jdConfig = sConfigDir;
            if (Directory.Exists(sConfigDir))
            {
                ViewBag.ListConfigMessage = "found";

            }
            else
            {
                ViewBag.ListConfigMessage = "not found";
            }
            // "*" replaces any server and database names stored by a previous config selection.
            HttpContext.Session["ss"] = "*";
            HttpContext.Session["db"] = "*";
            // Falls back to an empty array when the folder is missing, so the view always gets a
            // list.
            ViewBag.ListOfJDCONFIG = Directory.Exists(sConfigDir) ? Directory.GetFiles(sConfigDir, "*.jdconfig") : new string[0];
            return View();
        }
    }
}
