/*
 * Runs a CorpPass sign-in followed by four donation declarations, one step per action.
 * CorpPassLogin stores a random state in the session and redirects to the login URL with that
 * state attached. CallBackPage checks the returned state, exchanges the code through Helper for a
 * token and puts the token in TempData for SubmitDonations. SubmitDonations sends declarations A1,
 * A2, B and C in that order. The steps must run in this order within one session, because each one
 * consumes what the previous one stored.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using IRASAPIAPP.Utils;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
namespace IRASAPIAPP.Controllers
{
    public class IRASController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public RedirectResult CorpPassLogin()
        {
            var helper = new Helper();
            string corppasslogin = helper.GetCorpPassLoginUrl();
            string state = CreateState();
            Session["CorpPassState"] = state;
            var builder = new UriBuilder(corppasslogin);
            var query = HttpUtility.ParseQueryString(builder.Query);
            // Setting state replaces any state already in the login URL's query and keeps its
            // other parameters.
            query["state"] = state;
            builder.Query = query.ToString();
            return Redirect(builder.Uri.AbsoluteUri);
        }

        private static string CreateState()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // 32 bytes become 64 uppercase hex characters once the dashes BitConverter puts
            // between bytes are removed.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public ActionResult CallBackPage()
        {
            string expectedState = Session["CorpPassState"] as string;
            // The state is removed before it is checked, so each state is accepted only once, even
            // when this callback fails.
            Session.Remove("CorpPassState");
            // Without a login in this session the expected state is empty and the request goes to
            // Error; the returned state must match exactly, case included.
            if(this.Request.QueryString.Count > 0&& this.Request.QueryString.AllKeys.Contains("code")&& this.Request.QueryString.AllKeys.Contains("state")
                && !string.IsNullOrEmpty(expectedState) && string.Equals(this.Request.QueryString.Get("state"), expectedState, StringComparison.Ordinal))
            {
                var code = this.Request.QueryString.Get("code");
                var helper = new Helper();
                string corpPassToken= helper.GetCorpPassToken(code);
                // TempData holds the token until SubmitDonations reads and removes it, so it is
                // sent once.
                TempData["mydata"] = corpPassToken;
               return RedirectToAction("Submission","IRAS");
            }
            else
            {
                return RedirectToAction("Error", "IRAS");
            }
           
        }

        public ActionResult Submission()
        {
         
            return View();
        }

        public ActionResult Error()
        {
            return View();
        }

        public ActionResult Success()
        {
            return View();
        }



        public ActionResult SubmitDonations()
        {
            string token = TempData["mydata"] as string;
            // Removing the token right after reading it means a repeated request finds no token
            // and is sent to Error.
            TempData.Remove("mydata");
           
            if (!string.IsNullOrEmpty(token))
            {
                var helper = new Helper();
               //Declaration A1
                string responseDeclarationA1 = helper.SubmitDonations(token, "A1");


                //Declaration A2
                string responseDeclarationA2 = helper.SubmitDonations(token, "A2");

                //Declaration B
                
                string responseDeclarationB = helper.SubmitDonations(token, "B");

                //Declaration C
                string responseDeclarationC = helper.SubmitDonations(token, "C");
                // Only the C response is kept for the Success page; the A1, A2 and B responses are
                // not stored. Without C's acknowledgement code the user goes to Error.
                if (string.IsNullOrEmpty(responseDeclarationC))
                {
                    return RedirectToAction("Error", "IRAS");
                }
                TempData["result"] = responseDeclarationC;
                return RedirectToAction("Success", "IRAS");

            }
            else
            {
                return RedirectToAction("Error", "IRAS");
            }
          
        }


    }
}
