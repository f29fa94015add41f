/*
 * Serves the tools landing page, which allows anonymous access. Two actions redirect to the
 * security group grid and the event types view.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using SelviLix.Models;
using SelviLix.Utilities;
using SelviLix.DataAccessLayer;

namespace SelviLix.Controllers
{
    public class ToolsController : Controller
    {
        [AllowAnonymous]
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult LaunchSecUserGroup()
        {
            return RedirectToAction("SecUserGroupView", "SecUserGroup");
        }


        public ActionResult LaunchEventTypeTool()
        {
            return RedirectToAction("EventTypesView", "EventTypes");
        }


    }
}
