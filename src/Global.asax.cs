using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace SelviLix
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            // Web API routes must be added before the MVC default route, whose
            // {controller}/{action}/{id} pattern would otherwise catch their URLs.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            AuthConfig.RegisterAuth();
        }

        // Mono's SqlException repeats its message on a second line, and Mono's FastCGI server writes the
        // status description into the response's headers as it is, which nginx refuses: keep it on one line.
        protected void Application_EndRequest()
        {
            if (Response.StatusDescription.Contains("\n"))
                Response.StatusDescription = Response.StatusDescription.Replace("\n", " ");
        }
    }
}
