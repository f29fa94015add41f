/*
 * Serves the event type reference data to a grid as JSON and applies the grid's inserts, updates
 * and deletes. Every action reads the connection string from the session key that
 * JDConfig.GetConnectionString fills, so that call must have run in the current session first.
 * Each action calls the same stored procedure through DataAccess.CallSP and picks the operation
 * with the @paramAction value. Returned rows are mapped into EventTypesModel objects and wrapped
 * in a DataResult holding the rows and their count. The write actions turn any exception into an
 * HTTP 400 response carrying the exception message.
 */
using Syncfusion.JavaScript;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using System.Data;
using System.ComponentModel.DataAnnotations;

using Syncfusion.JavaScript.DataSources;
using SelviLix.Models;
using SelviLix.DataAccessLayer;
using System.Net;
using System;
using System.Web;

namespace SelviLix.Controllers
{
    public class EventTypesController : Controller
    {

        /// <summary>
        /// Returns the default view for this controller with no model; the rows reach the client
        /// later through DataSource.
        /// </summary>
        public ActionResult EventTypesView()
        {
            return View();
        }
        /// <summary>
        /// Loads the event types in one call, then pages the list in memory with the grid's Skip
        /// and Take values rather than in the database.
        /// </summary>
        public ActionResult DataSource(DataManager dm)
        {
            // A missing session value throws here, and this action has no catch, so the exception
            // propagates out of the action instead of becoming a 400 as in the write actions.
            String ConnectionString = System.Web.HttpContext.Current.Session["ConnectionString"].ToString();

            List<EventTypesModel> _data = new List<EventTypesModel>();
            //    Get initial values from database
            Dictionary<String, String> parms = new Dictionary<String, string>();
            // Only the action code is sent, so the procedure receives no filter or paging values;
            // paging happens after all rows are loaded.
            parms.Add("@paramAction", "SelectEventTypes");

            DataTable dt = DataAccessLayer.DataAccess.CallSP(ConnectionString, "sysRaltaZoRefDataUtilities", parms);
            EventTypesModel eventTypes;
            // Each row becomes one model. The direct casts require non-null values of exactly the
            // cast type, so a DBNull or a differently typed column makes the cast throw
            // InvalidCastException.
            foreach (DataRow dr in dt.Rows)
            {
                eventTypes = new EventTypesModel();
                eventTypes.EventTypeID = (int)dr["EventTypeID"];
                eventTypes.EventTypeDesc = (string)dr["EventTypeDesc"];
                eventTypes.EventCode = (string)dr["EventCode"];
                // Flags are stored as text: only the exact value "Y" gives true, so "N",
                // lower-case "y" or any other text gives false.
                eventTypes.ProgressEvent = ((string)dr["ProgressEvent"] == "Y") ? true : false;
                eventTypes.LookupEvent = ((string)dr["LookupEvent"] == "Y") ? true : false;
                eventTypes.EventReportCode = (string)dr["EventReportCode"];
                eventTypes.TimeChoices = (string)dr["TimeChoices"];
                eventTypes.DefaultTime = (string)dr["DefaultTime"];
                eventTypes.MinuteDuration = (int)dr["MinuteDuration"];
                eventTypes.AllowEndTimeBlank = ((string)dr["AllowEndTimeBlank"] == "Y") ? true : false;
                eventTypes.ShowCourt = ((string)dr["ShowCourt"] == "Y") ? true : false;
                eventTypes.ShowCourtRoom = ((string)dr["ShowCourtRoom"] == "Y") ? true : false;
                eventTypes.ShowEndDate = ((string)dr["ShowEndDate"] == "Y") ? true : false;
                eventTypes.ShowAmount = ((string)dr["ShowAmount"] == "Y") ? true : false;
                eventTypes.MDECCode = (string)dr["MDECCode"];
                // InsertedDate uses ToString rather than a cast, so any column type is accepted
                // and a DBNull becomes an empty string. It is mapped only in this action, not in
                // the insert and update results.
                eventTypes.InsertedDate = dr["InsertedDate"].ToString();
                eventTypes.LookupFlagTab2 = ((string)dr["LookupFlagTab2"] == "Y") ? true : false;
                eventTypes.LookupFlagTab3 = ((string)dr["LookupFlagTab3"] == "Y") ? true : false;

                _data.Add(eventTypes);
            }

            DataResult result = new DataResult();
            DataOperations operation = new DataOperations();
            // count is the total before paging, not the page size: with 25 rows, Skip 10 and Take
            // 5, the response has count 25 and holds rows 11 to 15.
            result.count = _data.Count();
            IEnumerable DataSource = _data;
                DataSource = operation.PerformSkip(DataSource, dm.Skip);
                DataSource = operation.PerformTake(DataSource, dm.Take);
 
            result.result = (IEnumerable<EventTypesModel>)DataSource;
 
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Sends every model field except EventTypeID, which the model marks as database-generated,
        /// to the EventTypesInsert action. It returns whatever rows the procedure sends back,
        /// unpaged, in a DataResult. The read-back maps the same columns as DataSource except
        /// InsertedDate, which stays null, and CaseTypeID is sent but never read back.
        /// </summary>
        [HttpPost]
        public ActionResult jdPerformInsert(EventTypesModel value)
        {
            // Any failure, whether a missing session value, a procedure error or a bad column cast
            // while reading rows, becomes a 400 response whose status description carries the
            // exception message.
            try
            {
                String ConnectionString = System.Web.HttpContext.Current.Session["ConnectionString"].ToString();

                Dictionary<String, String> parms = new Dictionary<String, string>();
                parms.Add("@paramAction", "EventTypesInsert");
                parms.Add("@paramEventTypeDesc", value.EventTypeDesc);
                parms.Add("@paramCaseTypeID", value.CaseTypeID.ToString());
                parms.Add("@paramEventCode", value.EventCode);
                // Booleans go to the procedure as "Y" or "N", the same encoding the row mapping
                // below reads back.
                parms.Add("@paramProgressEvent", (value.ProgressEvent == true) ? "Y" : "N");
                parms.Add("@paramLookupEvent", (value.LookupEvent == true) ? "Y" : "N");
                parms.Add("@paramEventReportCode", value.EventReportCode);
                // Numbers are sent as text, because CallSP takes every parameter value as a
                // string.
                parms.Add("@paramMinuteDuration", value.MinuteDuration.ToString());
                parms.Add("@paramTimeChoices", value.TimeChoices);
                parms.Add("@paramDefaultTime", value.DefaultTime);
                parms.Add("@paramShowCourt",(value.ShowCourt == true)? "Y": "N");
                parms.Add("@paramShowCourtRoom",(value.ShowCourtRoom == true)? "Y" : "N");
                parms.Add("@paramShowEndDate",(value.ShowEndDate == true)? "Y" : "N");
                parms.Add("@paramShowAmount", (value.ShowAmount == true) ? "Y" : "N");
                parms.Add("@paramMDECCode", value.MDECCode);
                parms.Add("@paramAllowEndTimeBlank", (value.AllowEndTimeBlank == true) ? "Y" : "N");
                parms.Add("@paramLookupFlagTab2", (value.LookupFlagTab2 == true) ? "Y" : "N");
                parms.Add("@paramLookupFlagTab3", (value.LookupFlagTab3 == true) ? "Y" : "N");

                EventTypesModel eventTypes;
                List<EventTypesModel> _data = new List<EventTypesModel>();
                // The rows in the response are whatever the procedure selects after inserting; if
                // it returns none, the response has count 0 and an empty list.
                DataTable dt = DataAccessLayer.DataAccess.CallSP(ConnectionString, "sysRaltaZoRefDataUtilities", parms);
                foreach (DataRow dr in dt.Rows)
                {
                    eventTypes = new EventTypesModel();
                    eventTypes.EventTypeID = (int)dr["EventTypeID"];
                    eventTypes.EventTypeDesc = (string)dr["EventTypeDesc"];
                    eventTypes.EventCode = (string)dr["EventCode"];
                    eventTypes.ProgressEvent = ((string)dr["ProgressEvent"] == "Y") ? true : false;
                    eventTypes.LookupEvent = ((string)dr["LookupEvent"] == "Y") ? true : false;
                    eventTypes.EventReportCode = (string)dr["EventReportCode"];
                    eventTypes.TimeChoices = (string)dr["TimeChoices"];
                    eventTypes.DefaultTime = (string)dr["DefaultTime"];
                    eventTypes.MinuteDuration = (int)dr["MinuteDuration"];
                    eventTypes.AllowEndTimeBlank = ((string)dr["AllowEndTimeBlank"] == "Y") ? true : false;
                    eventTypes.ShowCourt = ((string)dr["ShowCourt"] == "Y") ? true : false;
                    eventTypes.ShowCourtRoom = ((string)dr["ShowCourtRoom"] == "Y") ? true : false;
                    eventTypes.ShowEndDate = ((string)dr["ShowEndDate"] == "Y") ? true : false;
                    eventTypes.ShowAmount = ((string)dr["ShowAmount"] == "Y") ? true : false;
                    eventTypes.MDECCode = (string)dr["MDECCode"];
                    eventTypes.LookupFlagTab2 = ((string)dr["LookupFlagTab2"] == "Y") ? true : false;
                    eventTypes.LookupFlagTab3 = ((string)dr["LookupFlagTab3"] == "Y") ? true : false;
                    _data.Add(eventTypes);
                }
                DataResult result = new DataResult();
                result.count = _data.Count();
                // No paging is applied here; every returned row is sent in one response.
                result.result = _data;
                return Json(result, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, string.Format("error in Insert. {0}", ex.Message));
            }
        }
        /// <summary>
        /// Follows the same flow as jdPerformInsert but uses the EventTypesUpdate action and also
        /// sends EventTypeID. If the posted value carries no EventTypeID, model binding leaves it
        /// at 0 and 0 is sent.
        /// </summary>
        [HttpPost]
        public ActionResult jdPerformUpdate(EventTypesModel value)
        {
            // Failures become a 400 response prefixed "error in Update.", so a client can tell
            // which operation failed from the status text.
            try
            {
                String ConnectionString = System.Web.HttpContext.Current.Session["ConnectionString"].ToString();

                Dictionary<String, String> parms = new Dictionary<String, string>();
                parms.Add("@paramAction", "EventTypesUpdate");
                parms.Add("@paramEventTypeID", value.EventTypeID.ToString());
                parms.Add("@paramEventTypeDesc", value.EventTypeDesc);
                parms.Add("@paramCaseTypeID", value.CaseTypeID.ToString());
                parms.Add("@paramEventCode", value.EventCode);
                parms.Add("@paramProgressEvent", (value.ProgressEvent == true) ? "Y" : "N");
                parms.Add("@paramLookupEvent", (value.LookupEvent == true) ? "Y" : "N");
                parms.Add("@paramEventReportCode", value.EventReportCode);
                parms.Add("@paramMinuteDuration", value.MinuteDuration.ToString());
                parms.Add("@paramTimeChoices", value.TimeChoices);
                parms.Add("@paramDefaultTime", value.DefaultTime);
                parms.Add("@paramShowCourt", (value.ShowCourt == true) ? "Y" : "N");
                parms.Add("@paramShowCourtRoom", (value.ShowCourtRoom == true) ? "Y" : "N");
                parms.Add("@paramShowEndDate", (value.ShowEndDate == true) ? "Y" : "N");
                parms.Add("@paramShowAmount", (value.ShowAmount == true) ? "Y" : "N");
                parms.Add("@paramMDECCode", value.MDECCode);
                parms.Add("@paramAllowEndTimeBlank", (value.AllowEndTimeBlank == true) ? "Y" : "N");
                parms.Add("@paramLookupFlagTab2", (value.LookupFlagTab2 == true) ? "Y" : "N");
                parms.Add("@paramLookupFlagTab3", (value.LookupFlagTab3 == true) ? "Y" : "N");

                EventTypesModel eventTypes;
                List<EventTypesModel> _data = new List<EventTypesModel>();
                DataTable dt = DataAccessLayer.DataAccess.CallSP(ConnectionString, "sysRaltaZoRefDataUtilities", parms);
                foreach (DataRow dr in dt.Rows)
                {
                    eventTypes = new EventTypesModel();
                    eventTypes.EventTypeID = (int)dr["EventTypeID"];
                    eventTypes.EventTypeDesc = (string)dr["EventTypeDesc"];
                    eventTypes.EventCode = (string)dr["EventCode"];
                    eventTypes.ProgressEvent = ((string)dr["ProgressEvent"] == "Y") ? true : false;
                    eventTypes.LookupEvent = ((string)dr["LookupEvent"] == "Y") ? true : false;
                    eventTypes.EventReportCode = (string)dr["EventReportCode"];
                    eventTypes.TimeChoices = (string)dr["TimeChoices"];
                    eventTypes.DefaultTime = (string)dr["DefaultTime"];
                    eventTypes.MinuteDuration = (int)dr["MinuteDuration"];
                    eventTypes.AllowEndTimeBlank = ((string)dr["AllowEndTimeBlank"] == "Y") ? true : false;
                    eventTypes.ShowCourt = ((string)dr["ShowCourt"] == "Y") ? true : false;
                    eventTypes.ShowCourtRoom = ((string)dr["ShowCourtRoom"] == "Y") ? true : false;
                    eventTypes.ShowEndDate = ((string)dr["ShowEndDate"] == "Y") ? true : false;
                    eventTypes.ShowAmount = ((string)dr["ShowAmount"] == "Y") ? true : false;
                    eventTypes.MDECCode = (string)dr["MDECCode"];
                    eventTypes.LookupFlagTab2 = ((string)dr["LookupFlagTab2"] == "Y") ? true : false;
                    eventTypes.LookupFlagTab3 = ((string)dr["LookupFlagTab3"] == "Y") ? true : false;
                    _data.Add(eventTypes);

                }
                DataResult result = new DataResult();
                result.count = _data.Count();
                result.result = _data;
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, string.Format("error in Update. {0}", ex.Message));
            }
        }
        /// <summary>
        /// Deletes by key alone: the procedure receives only the action code and EventTypeID taken
        /// from the posted key.
        /// </summary>
        [HttpPost]
        public ActionResult jdPerformDelete(int key)
        {
            try
            {
                String ConnectionString = System.Web.HttpContext.Current.Session["ConnectionString"].ToString();

                Dictionary<String, String> parms = new Dictionary<String, string>();
                parms.Add("@paramAction", "EventTypesDelete");
                parms.Add("@paramEventTypeID", key.ToString());
                // The returned DataTable is discarded; success only means the call did not throw,
                // and the client then receives a JSON null.
                DataAccessLayer.DataAccess.CallSP(ConnectionString, "sysRaltaZoRefDataUtilities", parms);
                return Json(null, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, string.Format("error in Delete. {0}", ex.Message));
            }
        }
        /// <summary>
        /// The JSON shape the read and write actions return: result holds the rows and count holds
        /// their total. The lower-case property names become the JSON field names unchanged.
        /// </summary>
        public class DataResult
        {
            public IEnumerable<EventTypesModel> result { get; set; }
            public int count { get; set; }
            public IEnumerable aggregate { get; set; }
            public IEnumerable groupDs { get; set; }
        }
     }
}
