/*
 * Serves the site's start page by rendering the default Index view.
 */
using System;

using System.Web.Mvc;
using IRASAPIAPP.Utils;
namespace IRASAPIAPP.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }

}
