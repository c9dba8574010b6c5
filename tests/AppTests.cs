/*
 * Drives the running app at localhost:8080 through sign-in and donation submission, checking each
 * redirect's status and target. Redirect asserts a 302 and returns the absolute next URL, Page
 * asserts a 200 and returns the HTML, and CallBackUrl chains two redirects through the sign-in
 * server on port 8081 to get a callback URL with a code and a state. The tests alter, replay or
 * reuse that URL and check whether the app lands on Submission, Success or Error.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace IRASAPIAPP.Tests
{
    /// <summary>
    /// Each test is one user with its own cookies; redirects are followed by hand so that each
    /// step can be checked.
    /// </summary>
    public class AppTests
    {
        private static readonly Uri App = new Uri("http://localhost:8080/");

        private readonly HttpClient client = new HttpClient(
            new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });

        private Uri Redirect(Uri url)
        {
            var response = client.GetAsync(url).Result;
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return new Uri(url, response.Headers.Location);
        }

        private string Page(Uri url)
        {
            var response = client.GetAsync(url).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        // Logs in through the stand-in and returns the callback URL that it sends the browser to.
        private Uri CallBackUrl()
        {
            Uri login = Redirect(new Uri(App, "IRAS/CorpPassLogin"));
            Assert.Equal(8081, login.Port);
            // The state must be exactly 64 uppercase hex characters and must end the query; the
            // login redirect also puts it last in the callback URL, which the wrong-state test
            // relies on.
            Assert.Matches("[?&]state=[0-9A-F]{64}$", login.Query);
            return Redirect(login);
        }

        [Fact]
        public void LandingAndIrasPagesLinkOnToTheLogin()
        {
            Assert.Contains("href=\"/IRAS\"", Page(App));
            Assert.Contains("href=\"/IRAS/CorpPassLogin\"", Page(new Uri(App, "IRAS/")));
        }

        [Fact]
        public void RoundTripShowsTheAcknowledgementCodeAndUsesTheTokenOnce()
        {
            Uri submission = Redirect(CallBackUrl());
            Assert.Equal("/IRAS/Submission", submission.AbsolutePath);
            Assert.Contains("href=\"/IRAS/SubmitDonations\"", Page(submission));

            Uri success = Redirect(new Uri(App, "IRAS/SubmitDonations"));
            Assert.Equal("/IRAS/Success", success.AbsolutePath);
            Assert.Matches("id=\"ack\">[0-9A-F]+<", Page(success));

            Assert.Equal("/IRAS/Error", Redirect(new Uri(App, "IRAS/SubmitDonations")).AbsolutePath);
        }

        [Fact]
        public void CallBackWithWrongStateMissingCodeOrReplayGoesToError()
        {
            Uri callBack = CallBackUrl();
            // The replacement has the same form as a valid state, so only its value differs from
            // the one the app issued.
            string wrongState = Regex.Replace(callBack.AbsoluteUri, "state=.*", "state=" + new string('0', 64));
            Assert.Equal("/IRAS/Error", Redirect(new Uri(wrongState)).AbsolutePath);

            callBack = CallBackUrl();
            // The code comes before the state in the callback, so removing it together with its
            // trailing ampersand leaves only the state.
            string noCode = Regex.Replace(callBack.AbsoluteUri, "code=[^&]*&", "");
            Assert.Equal("/IRAS/Error", Redirect(new Uri(noCode)).AbsolutePath);

            callBack = CallBackUrl();
            Assert.Equal("/IRAS/Submission", Redirect(callBack).AbsolutePath);
            Assert.Equal("/IRAS/Error", Redirect(callBack).AbsolutePath);
            Assert.Contains("href=\"/IRAS\"", Page(new Uri(App, "IRAS/Error")));
        }

        [Fact]
        public void CodeTheStandInNeverIssuedGivesNoTokenAndSubmitGoesToError()
        {
            // The server on port 8081 exchanges only codes it issued. The callback is still
            // expected to reach Submission, so the failure first shows at submit.
            string forged = Regex.Replace(CallBackUrl().AbsoluteUri, "code=[^&]*", "code=NEVERISSUED");
            Assert.Equal("/IRAS/Submission", Redirect(new Uri(forged)).AbsolutePath);
            Assert.Equal("/IRAS/Error", Redirect(new Uri(App, "IRAS/SubmitDonations")).AbsolutePath);
        }
    }
}
