/*
 * Sends three kinds of HTTP request: one to an auth endpoint, one to a token endpoint and one to a
 * donation endpoint. All three use HttpWebRequest, and DataContractJsonSerializer writes and reads
 * the JSON through the data-contract classes nested here. GetCorpPassLoginUrl does a GET and
 * returns the url member of the reply. GetCorpPassToken POSTs a code and returns the token member.
 * SubmitDonations POSTs a batch, built by a GenerateTestDataSet method chosen by its methodcall
 * string, with a token in the access_token header, and returns the acknowledgementCode member.
 * Endpoints, client id, secret, scope, callback and tax agent come from appSettings fields read at
 * construction, and each call turns a non-success reply or a WebException into an empty string
 * after logging it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using log4net;
using Microsoft.Xrm.Sdk;

namespace IRASAPIAPP.Utils
{
    public class Helper
    {
        /// <summary>
        /// Shared by every Helper instance. GetCurrentMethod().DeclaringType resolves to Helper
        /// during static initialisation, so entries are filed under that class's logger. Where they
        /// go depends on the log4net configuration that each request method loads on entry.
        /// </summary>
        public static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IOrganizationService service = null;

        /// <summary>
        /// Each initializer reads appSettings when a Helper is constructed. A missing key makes
        /// AppSettings return null and the ToString call throw NullReferenceException, so all
        /// eleven keys read here must exist before any Helper can be created.
        /// </summary>
        private string CRM_URL = ConfigurationManager.AppSettings["CRM_URL"].ToString();
        private string Azure_CRM_ClientId = ConfigurationManager.AppSettings["Azure_CRM_ClientId"].ToString();
        private string Azure_CRM_ClientSecret = ConfigurationManager.AppSettings["Azure_CRM_ClientSecret"].ToString();
        private string ClientId = ConfigurationManager.AppSettings["ClientId"].ToString();
        private string ClientSecret = ConfigurationManager.AppSettings["ClientSecret"].ToString();
        private string Scope = ConfigurationManager.AppSettings["Scope"].ToString();
        private string CallBackURL = ConfigurationManager.AppSettings["CallBackURL"].ToString();
        /// <summary>
        /// The query string, starting with '?', is appended straight after these two base URLs.
        /// They must therefore hold the URL without a query part of their own.
        /// </summary>
        private string CorpPassAuthAPIBaseURL = ConfigurationManager.AppSettings["CorpPassAuthAPIBaseURL"].ToString();
        private string CorpPassTokenAPIBaseURL = ConfigurationManager.AppSettings["CorpPassTokenAPIBaseURL"].ToString();
        private string TaxAgent = ConfigurationManager.AppSettings["TaxAgent"].ToString();
        /// <summary>
        /// Used as the complete POST target of SubmitDonations. Unlike the two base URLs above,
        /// nothing is appended to it.
        /// </summary>
        private string DonationAPIURL = ConfigurationManager.AppSettings["DonationAPIURL"].ToString();

        /// <summary>
        /// Top-level reply of the login-URL call. No DataMember sets a Name, so JSON keys must
        /// match the property names exactly, case included. A key absent from the reply leaves its
        /// property null, which is why callers check data for null before reading it.
        /// </summary>
        [DataContract]
        public class CorpPassAuthAPIResponse        //Total Response
        {
            [DataMember]
            public string returnCode { get; set; }

            [DataMember]
            public Data data { get; set; }

            [DataMember]
            public Info info { get; set; }
        }

        /// <summary>
        /// One shape shared by all three replies: the login call reads url, the token call reads
        /// token, and SubmitDonations reads acknowledgementCode. Members a given reply lacks stay
        /// null.
        /// </summary>
        [DataContract]
        public class Data
        {
            [DataMember]
            public string url { get; set; }

            [DataMember]
            public string token { get; set; }

            [DataMember]
            public string scope { get; set; }

            [DataMember]
            public string acknowledgementCode { get; set; }
        }

        /// <summary>
        /// Carried next to data in each reply. fieldInfoList is a single object holding one field,
        /// message and recordID triple, not a list.
        /// </summary>
        [DataContract]
        public class Info
        {
            [DataMember]
            public string message { get; set; }

            [DataMember]
            public string messageCode { get; set; }

            [DataMember]
            public FieldInfoList fieldInfoList { get; set; }
        }

        [DataContract]
        public class FieldInfoList
        {
            [DataMember]
            public string field { get; set; }

            [DataMember]
            public string message { get; set; }

            [DataMember]
            public string recordID { get; set; }
        }

        /// <summary>
        /// Body of the token POST. GetCorpPassToken fills all four members, sending the same scope,
        /// callback and state values it also places in the query string and headers.
        /// </summary>
        [DataContract]
        public class CorpPassTokenAPIRequest
        {
            [DataMember]
            public string scope { get; set; }

            [DataMember]
            public string callback_url { get; set; }

            [DataMember]
            public string code { get; set; }

            [DataMember]
            public string state { get; set; }
        }

        /// <summary>
        /// Same members as CorpPassAuthAPIResponse. GetCorpPassToken deserializes into it, and so
        /// does SubmitDonations, which reads the donation reply through the same returnCode, data
        /// and info shape.
        /// </summary>
        [DataContract]
        public class CorpPassTokenAPIResponse        //Total Response
        {
            [DataMember]
            public string returnCode { get; set; }

            [DataMember]
            public Data data { get; set; }

            [DataMember]
            public Info info { get; set; }
        }

        /// <summary>
        /// Root of the donation POST body: one header object plus the donor records. The generators
        /// call Add on donationDonorDtl, so the list must exist before they run; SubmitDonations
        /// sets it to an empty List first. The list serializes as a JSON array in insertion order.
        /// </summary>
        [DataContract]
        public class DonationAPIRequest
        {
            [DataMember]
            public OrgAndSubmissionInfo orgAndSubmissionInfo { get; set; }

            [DataMember]
            public IList<DonationDonorDtl> donationDonorDtl { get; set; }
        }

        /// <summary>
        /// Every member is a string, including flags, counts and amounts, so each serializes as a
        /// JSON string ("3", not 3). In every generator, numOfRecords equals the number of records
        /// added and totalDonationAmount equals the sum of their non-blank donationAmount values.
        /// </summary>
        [DataContract]
        public class OrgAndSubmissionInfo
        {
            [DataMember]
            public string validateOnly { get; set; }

            [DataMember]
            public string basisYear { get; set; }

            [DataMember]
            public string organisationIDType { get; set; }

            [DataMember]
            public string organisationIDNo { get; set; }

            [DataMember]
            public string organisationName { get; set; }

            [DataMember]
            public string batchIndicator { get; set; }

            [DataMember]
            public string authorisedPersonIDNo { get; set; }

            [DataMember]
            public string authorisedPersonName { get; set; }

            [DataMember]
            public string authorisedPersonDesignation { get; set; }

            [DataMember]
            public string telephone { get; set; }

            [DataMember]
            public string authorisedPersonEmail { get; set; }

            [DataMember]
            public string numOfRecords { get; set; }

            [DataMember]
            public string totalDonationAmount { get; set; }
        }

        /// <summary>
        /// One donor record, with all values as strings like the header. A member never assigned
        /// serializes as JSON null. The generators set unused address lines to "" explicitly, so
        /// the body carries empty strings there rather than nulls.
        /// </summary>
        [DataContract]
        public class DonationDonorDtl
        {
            [DataMember]
            public string recordID { get; set; }

            [DataMember]
            public string idType { get; set; }

            [DataMember]
            public string idNumber { get; set; }

            [DataMember]
            public string individualIndicator { get; set; }

            [DataMember]
            public string name { get; set; }
            
            [DataMember]
            public string addressLine1 { get; set; }

            [DataMember]
            public string addressLine2 { get; set; }

            [DataMember]
            public string postalCode { get; set; }

            [DataMember]
            public string donationAmount { get; set; }

            [DataMember]
            public string dateOfDonation { get; set; }

            [DataMember]
            public string receiptNum { get; set; }

            [DataMember]
            public string typeOfDonation { get; set; }

            [DataMember]
            public string namingDonation { get; set; }
        }

        /// <summary>
        /// Asks the auth endpoint for a login URL. It returns the URL only when the reply has
        /// returnCode "10" and a non-empty data.url, and returns "" otherwise or when a
        /// WebException occurs. Other exceptions are not caught and reach the caller, for example a
        /// SerializationException from a reply that is not JSON.
        /// </summary>
        public string GetCorpPassLoginUrl()
        {
            // The interpolation inserts the base URL once, and the doubled braces survive it as
            // the placeholders {0} to {4} for string.Format. A base URL B yields
            // "B?scope={0}&callback_url={1}&tax_agent={2}&state={3}&X-IBM-Client-Id={4}". Because
            // B becomes part of the format string, a brace in the configured URL makes
            // string.Format throw FormatException, and that happens before the try block.
            string url = $"{ CorpPassAuthAPIBaseURL }?scope={{0}}&callback_url={{1}}&tax_agent={{2}}&state={{3}}&X-IBM-Client-Id={{4}}";
            // Fills the placeholders in order: Scope, CallBackURL, TaxAgent, the fixed state
            // string, then ClientId. Values go in without URL encoding, so configured values
            // containing characters such as '&' or spaces must already be encoded.
            string OAuthUrl = string.Format(url, Scope, CallBackURL, TaxAgent, "7007d091-21b7-ed11-b596-6045bd57c81d", ClientId);

            // Starts empty, so every path that does not find a URL ends by returning "".
            var CorpPassAuthAPIResponseURL = string.Empty;

            try
            {
                // Loads log4net settings from the application configuration so the _log calls
                // below reach their appenders. It runs again on every call.
                log4net.Config.XmlConfigurator.Configure();    //for log4net dll

                // WebRequest.Create returns an HttpWebRequest for http and https URIs, so the cast
                // holds for those schemes. Any other configured scheme fails here with an
                // exception other than WebException, which the catch below does not handle.
                var request = (HttpWebRequest)WebRequest.Create(OAuthUrl);
                request.ContentType = "application/json;";
                request.Method = "GET";
                // The client id and secret travel only in headers. Scope, callback, tax agent and
                // state are sent both as headers and in the query string, so both places carry the
                // same values.
                request.Headers["X-IBM-Client-Id"] = ClientId;
                request.Headers["X-IBM-Client-Secret"] = ClientSecret;
                request.Headers["scope"] = Scope;
                request.Headers["callback_url"] = CallBackURL;
                request.Headers["tax_agent"] = TaxAgent;              
                request.Headers["state"] = "7007d091-21b7-ed11-b596-6045bd57c81d";

                // GetResponse throws WebException for a non-success HTTP status or a transport
                // failure. That skips all parsing below and goes to the catch block.
                var httpResponse = (HttpWebResponse)request.GetResponse();

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // The whole reply, including the returned URL, is written to the info log.
                    var result = streamReader.ReadToEnd();
                    _log.Info("Response inside GetCorpPassLoginUrl()-->" + result);

                    // The text is turned back into UTF-8 bytes because ReadObject reads from a
                    // stream, and the serializer decodes JSON in that encoding.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CorpPassAuthAPIResponse));
                    MemoryStream stream1 = new MemoryStream(Encoding.UTF8.GetBytes(result));

                    CorpPassAuthAPIResponse jsonResponse = serializer.ReadObject(stream1) as CorpPassAuthAPIResponse;

                    // Success needs all three conditions: returnCode exactly "10", a data object,
                    // and a non-empty url. A reply such as {"returnCode":"10","data":{}} fails the
                    // third test and yields "". A JSON body of null makes ReadObject return null,
                    // which this outer check catches.
                    if (jsonResponse != null)
                    {
                        //success
                        if (jsonResponse.returnCode == "10" && jsonResponse.data != null && !String.IsNullOrEmpty(jsonResponse.data.url))
                        {
                            // The URL is returned exactly as received, with no decoding or
                            // checking of its form.
                            CorpPassAuthAPIResponseURL = jsonResponse.data.url;
                        }
                        else
                        {
                            CorpPassAuthAPIResponseURL = "";
                        }
                    }
                    else
                    {
                        CorpPassAuthAPIResponseURL = "";
                    }
                }   //USING Ends
            }
            catch (WebException ex)
            {
                // The exception message and stack trace are logged first. The server's error body,
                // if there is one, is logged separately below.
                if (!String.IsNullOrEmpty(ex.Message))
                {
                    _log.Error("Error inside GetCorpPassLoginUrl()-->" + ex.Message + "stack trace:" + ex.StackTrace);
                }

                // Response is non-null when the server answered with an error status. It is null
                // when no reply arrived, as with DNS or connection failures, so the body is read
                // only when one exists.
                if (ex.Response != null)
                {
                    Stream stream = ex.Response.GetResponseStream();
                    // Disposing ex.Response after its body has been read into the log releases the
                    // connection behind the error stream.
                    using (ex.Response)
                    using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        _log.Error("Error inside GetCorpPassLoginUrl()-->" + sr.ReadToEnd());
                    }
                }
                // All WebException cases collapse to the same "". The log is the only place their
                // details survive.
                CorpPassAuthAPIResponseURL = "";
            }

            // Single exit point: every branch above has set the variable, so this returns either
            // the URL or "".
            return CorpPassAuthAPIResponseURL;
        }

        /// <summary>
        /// POSTs the given code to the token endpoint. It returns data.token when the reply's
        /// returnCode is "10" or "20" and the token is non-empty, and returns "" otherwise or on a
        /// WebException. The default empty code is still sent, as "code":"" in the body. The result
        /// fits the token parameter of SubmitDonations, which forwards it as the access_token
        /// header.
        /// </summary>
        public string GetCorpPassToken(string code = "")
        {
            // Same query template as the login call but on the token base URL, so the same brace
            // and encoding rules apply.
            string url = $"{ CorpPassTokenAPIBaseURL }?scope={{0}}&callback_url={{1}}&tax_agent={{2}}&state={{3}}&X-IBM-Client-Id={{4}}";
            string OAuthUrl = string.Format(url, Scope, CallBackURL, TaxAgent, "7007d091-21b7-ed11-b596-6045bd57c81d", ClientId);

            try
            {
                log4net.Config.XmlConfigurator.Configure();    //for log4net dll

                var request = (HttpWebRequest)WebRequest.Create(OAuthUrl);
                request.ContentType = "application/json;";
                // All headers must be set before GetRequestStream is called below, because
                // HttpWebRequest throws InvalidOperationException on header changes once the
                // request stream has been obtained.
                request.Method = "POST";
                request.Headers["X-IBM-Client-Id"] = ClientId;
                request.Headers["X-IBM-Client-Secret"] = ClientSecret;
                request.Headers["scope"] = Scope;
                request.Headers["callback_url"] = CallBackURL;
                request.Headers["tax_agent"] = TaxAgent;
                request.Headers["state"] = "7007d091-21b7-ed11-b596-6045bd57c81d";
                
                // The body repeats state, scope and callback_url from the query string. It adds
                // code, which is sent nowhere else.
                CorpPassTokenAPIRequest CorpPassTokenAPIRequest = new CorpPassTokenAPIRequest();
                CorpPassTokenAPIRequest.state = "7007d091-21b7-ed11-b596-6045bd57c81d";
                CorpPassTokenAPIRequest.code = code;
                CorpPassTokenAPIRequest.scope = Scope;
                CorpPassTokenAPIRequest.callback_url = CallBackURL;

                // DataContractJsonSerializer orders members alphabetically when no Order is given.
                // The body therefore reads {"callback_url":…,"code":…,"scope":…,"state":…} as
                // compact JSON.
                var strRequest = SerializeData(CorpPassTokenAPIRequest);

               
                // StreamWriter writes UTF-8 without a byte order mark by default. Closing it
                // completes the body, which must happen before GetResponse is called below.
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(strRequest);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse)request.GetResponse();

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();

                    // Only a fixed message is logged for this reply, so the token in the body
                    // never reaches the log. The other two calls log their full replies.
                    _log.Info("Response received inside GetCorpPassToken()");

                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CorpPassTokenAPIResponse));
                    MemoryStream stream1 = new MemoryStream(Encoding.UTF8.GetBytes(result));

                    CorpPassTokenAPIResponse jsonResponse = serializer.ReadObject(stream1) as CorpPassTokenAPIResponse;

                    // Both "10" and "20" count as success here, while the other two calls accept
                    // only "10". A token is still required, so a "20" reply without data.token
                    // returns "".
                    if (jsonResponse != null)
                    {
                        //success
                        if ((jsonResponse.returnCode == "10" || jsonResponse.returnCode == "20" ) && jsonResponse.data != null && !String.IsNullOrEmpty(jsonResponse.data.token) )
                        {
                            // Returning from inside the using block still disposes the reader and
                            // the response stream it wraps.
                            return jsonResponse.data.token;
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }   //USING Ends
            }
            catch (WebException ex)
            {
                if (!String.IsNullOrEmpty(ex.Message))
                {
                    _log.Error("Error inside GetCorpPassToken()-->" + ex.Message + "stack trace:" + ex.StackTrace);
                }

                // Same handling as the login call: the error body is logged when the server sent
                // one, and the method then returns "".
                if (ex.Response != null)
                {
                    Stream stream = ex.Response.GetResponseStream();
                    using (ex.Response)
                    using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        _log.Error("Error inside GetCorpPassToken()-->" + sr.ReadToEnd());
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// Fills req with a two-record batch whose header declares 2 records and a total of 3000,
        /// matching 500 + 2500. Unlike the later sets, the first record leaves individualIndicator
        /// as "" while the second uses "IND". req is only changed, never reassigned, so the caller
        /// sees the result through the same object.
        /// </summary>
        public void GenerateTestDataSetA1Old(ref DonationAPIRequest req)
        {
            OrgAndSubmissionInfo OrgAndSubmissionInfo = new OrgAndSubmissionInfo();

            OrgAndSubmissionInfo.validateOnly = "false";
            OrgAndSubmissionInfo.basisYear = "2022";
            OrgAndSubmissionInfo.organisationIDType = "6";
            OrgAndSubmissionInfo.organisationIDNo = "180011032C";
            OrgAndSubmissionInfo.organisationName = "Sample Charity Org";
            OrgAndSubmissionInfo.batchIndicator = "O";
            OrgAndSubmissionInfo.authorisedPersonIDNo = "S9991257Z";
            OrgAndSubmissionInfo.authorisedPersonName = "Sample Officer";
            OrgAndSubmissionInfo.authorisedPersonDesignation = "Manager";
            OrgAndSubmissionInfo.telephone = "80000000";
            OrgAndSubmissionInfo.authorisedPersonEmail = "officer@charity.example";
            OrgAndSubmissionInfo.numOfRecords = "2";
            OrgAndSubmissionInfo.totalDonationAmount = "3000";

            // Replaces whatever header req held, including the empty one SubmitDonations attaches
            // before calling a generator.
            req.orgAndSubmissionInfo = OrgAndSubmissionInfo;

            DonationDonorDtl DonationDonorDtl1 = new DonationDonorDtl();
            DonationDonorDtl DonationDonorDtl2 = new DonationDonorDtl();

            DonationDonorDtl1.recordID = "1";
            DonationDonorDtl1.idType = "1";
            DonationDonorDtl1.idNumber = "S9853254D";
            DonationDonorDtl1.individualIndicator = "";
            DonationDonorDtl1.name = "Donor Alpha";
            DonationDonorDtl1.addressLine1 = "";
            DonationDonorDtl1.addressLine2 = "";
            DonationDonorDtl1.postalCode = "640502";
            DonationDonorDtl1.donationAmount = "500";
            DonationDonorDtl1.dateOfDonation = "20220105";
            DonationDonorDtl1.receiptNum = "RECP123";
            DonationDonorDtl1.typeOfDonation = "O";
            DonationDonorDtl1.namingDonation = "Z";

            DonationDonorDtl2.recordID = "2";
            DonationDonorDtl2.idType = "1";
            DonationDonorDtl2.idNumber = "S3462191H";
            DonationDonorDtl2.individualIndicator = "IND";
            DonationDonorDtl2.name = "Donor Beta";
            DonationDonorDtl2.addressLine1 = "";
            DonationDonorDtl2.addressLine2 = "";
            DonationDonorDtl2.postalCode = "640501";
            DonationDonorDtl2.donationAmount = "2500";
            DonationDonorDtl2.dateOfDonation = "20220505";
            DonationDonorDtl2.receiptNum = "RECP128";
            DonationDonorDtl2.typeOfDonation = "O";
            DonationDonorDtl2.namingDonation = "Z";

            // Add appends to the caller's list, so any records already in it stay ahead of these.
            // Running a generator twice on one request doubles the records while the header still
            // states the count of a single run.
            req.donationDonorDtl.Add(DonationDonorDtl1);
            req.donationDonorDtl.Add(DonationDonorDtl2);
        }

        /// <summary>
        /// Original submission ("O") of three records for basis year 2023. The header count is 3
        /// and the total is 2599 = 100 + 1500 + 999. The records cover three idType values, "1",
        /// "6" and "I", each paired with the individualIndicator shown beside it. SubmitDonations
        /// builds this set for "A1" and also for any unmatched or empty methodcall.
        /// </summary>
        public void GenerateTestDataSetA1(ref DonationAPIRequest req)
        {
            OrgAndSubmissionInfo OrgAndSubmissionInfo = new OrgAndSubmissionInfo();
            
            // A string, so the body carries "false" in quotes rather than as a JSON boolean. The
            // same holds for every flag and number in these sets.
            OrgAndSubmissionInfo.validateOnly = "false";           
            OrgAndSubmissionInfo.basisYear = "2023";
            OrgAndSubmissionInfo.organisationIDType = "6";     //UEN
            OrgAndSubmissionInfo.organisationIDNo = "180011032C";
            OrgAndSubmissionInfo.organisationName = "TEST 1 CHARITY FUND";
            OrgAndSubmissionInfo.batchIndicator = "O";          // Original Submission
            OrgAndSubmissionInfo.authorisedPersonIDNo = "S9991257Z";
            OrgAndSubmissionInfo.authorisedPersonName = "TESTER";
            OrgAndSubmissionInfo.authorisedPersonDesignation = "MANAGER";
            OrgAndSubmissionInfo.telephone = "61234567";            //8-10 digits number
            OrgAndSubmissionInfo.authorisedPersonEmail = "TESTER@TEST1.COM";
            // Must match the Add calls at the end of the method, which add three records.
            OrgAndSubmissionInfo.numOfRecords = "3";
            OrgAndSubmissionInfo.totalDonationAmount = "2599";

            req.orgAndSubmissionInfo = OrgAndSubmissionInfo;

            DonationDonorDtl DonationDonorDtl1 = new DonationDonorDtl();
            DonationDonorDtl DonationDonorDtl2 = new DonationDonorDtl();
            DonationDonorDtl DonationDonorDtl3 = new DonationDonorDtl();

            DonationDonorDtl1.recordID = "1";
            DonationDonorDtl1.idType = "1";                 //NRIC
            DonationDonorDtl1.idNumber = "T8000002I";
            DonationDonorDtl1.individualIndicator = "IND";      //for NRIC
            DonationDonorDtl1.name = "Donor 1";             //Individual
            DonationDonorDtl1.addressLine1 = "Block 101 #01-10";
            DonationDonorDtl1.addressLine2 = "Address Avenue 2";
            DonationDonorDtl1.postalCode = "123456";
            DonationDonorDtl1.donationAmount = "100";
            DonationDonorDtl1.dateOfDonation = "20230228";
            DonationDonorDtl1.receiptNum = "DON000001";
            DonationDonorDtl1.typeOfDonation = "O";
            DonationDonorDtl1.namingDonation = "Z";

            DonationDonorDtl2.recordID = "2";
            DonationDonorDtl2.idType = "6";                 //UEN
            DonationDonorDtl2.idNumber = "200099994W";
            DonationDonorDtl2.individualIndicator = "NON";      //For UEN
            DonationDonorDtl2.name = "Donor 2";
            DonationDonorDtl2.addressLine1 = "Address Line3";
            DonationDonorDtl2.addressLine2 = "Address Line4 #01-02";
            DonationDonorDtl2.postalCode = "654321";
            DonationDonorDtl2.donationAmount = "1500";
            DonationDonorDtl2.dateOfDonation = "20230228";
            DonationDonorDtl2.receiptNum = "DON000002";
            DonationDonorDtl2.typeOfDonation = "O";
            DonationDonorDtl2.namingDonation = "Z";

            // Record 3 uses typeOfDonation "S" while the other two use "O". Its date is the last
            // day of the basis year.
            DonationDonorDtl3.recordID = "3";
            DonationDonorDtl3.idType = "I";                 //Individual Id - 10 digits hard code
            DonationDonorDtl3.idNumber = "499999999C";
            DonationDonorDtl3.individualIndicator = "IND";      //for Individual
            DonationDonorDtl3.name = "Donor 3";
            DonationDonorDtl3.addressLine1 = "Address Line3";
            DonationDonorDtl3.addressLine2 = "Address Line4 #01-02";
            DonationDonorDtl3.postalCode = "654321";
            DonationDonorDtl3.donationAmount = "999";
            DonationDonorDtl3.dateOfDonation = "20231231";
            DonationDonorDtl3.receiptNum = "DON000003";
            DonationDonorDtl3.typeOfDonation = "S";
            DonationDonorDtl3.namingDonation = "Z";

            // Records are appended in recordID order 1, 2, 3, which is also their order in the
            // JSON array.
            req.donationDonorDtl.Add(DonationDonorDtl1);
            req.donationDonorDtl.Add(DonationDonorDtl2);
            req.donationDonorDtl.Add(DonationDonorDtl3);
        }

        /// <summary>
        /// Amended submission ("A") for the same organisation and year as A1. Record 1 repeats A1's
        /// first donor, ID and receipt number with donationAmount "0". Record 2 is a further donor
        /// with its own receipt and typeOfDonation "A". The header total is 0 + 1000 = 1000 over 2
        /// records.
        /// </summary>
        public void GenerateTestDataSetA2(ref DonationAPIRequest req)
        {
            OrgAndSubmissionInfo OrgAndSubmissionInfo = new OrgAndSubmissionInfo();

            OrgAndSubmissionInfo.validateOnly = "false";           
            OrgAndSubmissionInfo.basisYear = "2023";
            OrgAndSubmissionInfo.organisationIDType = "6";     //UEN
            OrgAndSubmissionInfo.organisationIDNo = "180011032C";
            OrgAndSubmissionInfo.organisationName = "TEST 1 CHARITY FUND";
            OrgAndSubmissionInfo.batchIndicator = "A";          // A - Amended Submission
            OrgAndSubmissionInfo.authorisedPersonIDNo = "S9991257Z";
            OrgAndSubmissionInfo.authorisedPersonName = "TESTER";
            OrgAndSubmissionInfo.authorisedPersonDesignation = "MANAGER";
            OrgAndSubmissionInfo.telephone = "61234567";            //8-10 digits number
            OrgAndSubmissionInfo.authorisedPersonEmail = "TESTER@TEST1.COM";
            OrgAndSubmissionInfo.numOfRecords = "2";
            OrgAndSubmissionInfo.totalDonationAmount = "1000";

            req.orgAndSubmissionInfo = OrgAndSubmissionInfo;

            DonationDonorDtl DonationDonorDtl1 = new DonationDonorDtl();
            DonationDonorDtl DonationDonorDtl2 = new DonationDonorDtl();

            DonationDonorDtl1.recordID = "1";
            DonationDonorDtl1.idType = "1";                 //NRIC
            DonationDonorDtl1.idNumber = "T8000002I";
            DonationDonorDtl1.individualIndicator = "IND";      //for NRIC
            DonationDonorDtl1.name = "Donor 1";             //Individual
            DonationDonorDtl1.addressLine1 = "Block 101 #01-10";
            DonationDonorDtl1.addressLine2 = "Address Avenue 2";
            DonationDonorDtl1.postalCode = "123456";
            // Zero rather than blank: the amount is present and counts as 0 toward the header
            // total.
            DonationDonorDtl1.donationAmount = "0";
            DonationDonorDtl1.dateOfDonation = "20230228";
            DonationDonorDtl1.receiptNum = "DON000001";
            DonationDonorDtl1.typeOfDonation = "O";
            DonationDonorDtl1.namingDonation = "Z";

            DonationDonorDtl2.recordID = "2";
            DonationDonorDtl2.idType = "1";                 //NRIC
            DonationDonorDtl2.idNumber = "T8000001J";
            DonationDonorDtl2.individualIndicator = "IND";      //for NRIC
            DonationDonorDtl2.name = "Donor 4";             //Individual
            DonationDonorDtl2.addressLine1 = "Block 101 #01-10";
            DonationDonorDtl2.addressLine2 = "Address Avenue 2";
            DonationDonorDtl2.postalCode = "123456";
            DonationDonorDtl2.donationAmount = "1000";
            DonationDonorDtl2.dateOfDonation = "20230228";
            DonationDonorDtl2.receiptNum = "DON000010";
            DonationDonorDtl2.typeOfDonation = "A";
            DonationDonorDtl2.namingDonation = "Z";

            req.donationDonorDtl.Add(DonationDonorDtl1);
            req.donationDonorDtl.Add(DonationDonorDtl2);
        }       

        /// <summary>
        /// A validate-only request (validateOnly "true") for basis year 2022, marked as an amended
        /// batch. It holds two well-formed records and a third built with blank and invalid values.
        /// The header count is 3 and the total is 1099 = 100 + 999, with the blank third amount
        /// adding nothing.
        /// </summary>
        public void GenerateTestDataSetB(ref DonationAPIRequest req)
        {
            OrgAndSubmissionInfo OrgAndSubmissionInfo = new OrgAndSubmissionInfo();

            OrgAndSubmissionInfo.validateOnly = "true";
            OrgAndSubmissionInfo.basisYear = "2022";
            OrgAndSubmissionInfo.organisationIDType = "6";     //UEN
            OrgAndSubmissionInfo.organisationIDNo = "180011032C";
            OrgAndSubmissionInfo.organisationName = "TEST 1 CHARITY FUND";
            OrgAndSubmissionInfo.batchIndicator = "A";          // A - Amended Submission
            OrgAndSubmissionInfo.authorisedPersonIDNo = "S9991257Z";
            OrgAndSubmissionInfo.authorisedPersonName = "TESTER";
            OrgAndSubmissionInfo.authorisedPersonDesignation = "MANAGER";
            OrgAndSubmissionInfo.telephone = "61234567";            //8-10 digits number
            OrgAndSubmissionInfo.authorisedPersonEmail = "TESTER@TEST1.COM";
            OrgAndSubmissionInfo.numOfRecords = "3";
            OrgAndSubmissionInfo.totalDonationAmount = "1099";

            req.orgAndSubmissionInfo = OrgAndSubmissionInfo;

            DonationDonorDtl DonationDonorDtl1 = new DonationDonorDtl();
            DonationDonorDtl DonationDonorDtl2 = new DonationDonorDtl();
            DonationDonorDtl DonationDonorDtl3 = new DonationDonorDtl();

            DonationDonorDtl1.recordID = "1";
            DonationDonorDtl1.idType = "1";                 //NRIC
            DonationDonorDtl1.idNumber = "T8000002I";
            DonationDonorDtl1.individualIndicator = "IND";      //for NRIC
            DonationDonorDtl1.name = "Donor 1";             //Individual
            DonationDonorDtl1.addressLine1 = "Block 101 #01-10";
            DonationDonorDtl1.addressLine2 = "Address Avenue 2";
            DonationDonorDtl1.postalCode = "123456";
            DonationDonorDtl1.donationAmount = "100";
            DonationDonorDtl1.dateOfDonation = "20220228";
            DonationDonorDtl1.receiptNum = "DON000099";
            DonationDonorDtl1.typeOfDonation = "O";
            DonationDonorDtl1.namingDonation = "Z";

            DonationDonorDtl2.recordID = "2";
            DonationDonorDtl2.idType = "2";                 //FIN
            DonationDonorDtl2.idNumber = "M1234567K";
            DonationDonorDtl2.individualIndicator = "IND";
            DonationDonorDtl2.name = "Donor 5";             //Individual
            DonationDonorDtl2.addressLine1 = "Block 101 #01-10";
            DonationDonorDtl2.addressLine2 = "Address Avenue 2";
            DonationDonorDtl2.postalCode = "123456";
            DonationDonorDtl2.donationAmount = "999";
            DonationDonorDtl2.dateOfDonation = "20220228";
            // Same receipt number as record 1; the set keeps this duplicate as built.
            DonationDonorDtl2.receiptNum = "DON000099";
            DonationDonorDtl2.typeOfDonation = "O";
            DonationDonorDtl2.namingDonation = "Z";

            //Validate Error Messages to happen for these values for Corporate

            //recordID must contain 12 digits. The first 10 digits must be the record ID (right-aligned)
            //and the remaining 2 digits sequence number (right-aligned)
            DonationDonorDtl3.recordID = "3";            

            // Reuses the ID and name of the second record in the A2 set.
            DonationDonorDtl3.idType = "1";                 //NRIC
            DonationDonorDtl3.idNumber = "T8000001J";
            DonationDonorDtl3.individualIndicator = "IND";      //for NRIC
            DonationDonorDtl3.name = "Donor 4";             //Individual
            
            //Address cannot be blank
            DonationDonorDtl3.addressLine1 = "";
            DonationDonorDtl3.addressLine2 = "";

            // Address lines and postal code are all empty strings, so they serialize as "" rather
            // than null.
            DonationDonorDtl3.postalCode = "";

            //Donation Amount is Blank
            DonationDonorDtl3.donationAmount = "";          //donation amount is blank

            //Date of donation is Invalid
            DonationDonorDtl3.dateOfDonation = "20220230";        //date of donation is invalid - Date of donation for donation is on/after 2022/04/01

            //Receipt Number is blank
            DonationDonorDtl3.receiptNum = "";

            DonationDonorDtl3.typeOfDonation = "O";
            DonationDonorDtl3.namingDonation = "Z";

            // The blank record is appended last, after the two valid ones, keeping recordID order
            // 1, 2, 3.
            req.donationDonorDtl.Add(DonationDonorDtl1);
            req.donationDonorDtl.Add(DonationDonorDtl2);
            req.donationDonorDtl.Add(DonationDonorDtl3);
        }    

        /// <summary>
        /// Original submission of twelve records for basis year 2022. idType "1" and "2" donors are
        /// marked "IND" and idType "5" and "6" donors "NON", with typeOfDonation cycling through
        /// "O", "S", "A", "L", "P". The header count of 12 and total of 12000 match 900 + 1100 +
        /// 500 + 500 + 300 + 700 + 500 + 500 + 1000 + 2500 + 500 + 3000.
        /// </summary>
        public void GenerateTestDataSetC(ref DonationAPIRequest req)
        {
            OrgAndSubmissionInfo OrgAndSubmissionInfo = new OrgAndSubmissionInfo();

            OrgAndSubmissionInfo.validateOnly = "false";
            OrgAndSubmissionInfo.basisYear = "2022";
            OrgAndSubmissionInfo.organisationIDType = "6";          //for UEN
            OrgAndSubmissionInfo.organisationIDNo = "180011032C";
            OrgAndSubmissionInfo.organisationName = "Sample Charity Org";
            OrgAndSubmissionInfo.batchIndicator = "O";           //for Original Submission
            OrgAndSubmissionInfo.authorisedPersonIDNo = "S9991257Z";
            OrgAndSubmissionInfo.authorisedPersonName = "Sample Officer";
            OrgAndSubmissionInfo.authorisedPersonDesignation = "Manager";
            OrgAndSubmissionInfo.telephone = "80000000";
            OrgAndSubmissionInfo.authorisedPersonEmail = "officer@charity.example";
            // Must equal the records added below: six pairs with recordIDs 1 to 12.
            OrgAndSubmissionInfo.numOfRecords = "12";
            OrgAndSubmissionInfo.totalDonationAmount = "12000";

            req.orgAndSubmissionInfo = OrgAndSubmissionInfo;

            //FOR INDIVIDUAL
           
            //NRIC
            DonationDonorDtl DonationDonorDtl1 = new DonationDonorDtl();
            DonationDonorDtl1.recordID = "1";
            DonationDonorDtl1.idType = "1";         //NRIC
            DonationDonorDtl1.idNumber = "S9601884C";   //valid
            DonationDonorDtl1.individualIndicator = "IND";
            DonationDonorDtl1.name = "Donor Alpha";
            // Every record in this set leaves both address lines as "" and supplies only a postal
            // code.
            DonationDonorDtl1.addressLine1 = "";
            DonationDonorDtl1.addressLine2 = "";
            DonationDonorDtl1.postalCode = "640502";
            DonationDonorDtl1.donationAmount = "900";
            DonationDonorDtl1.dateOfDonation = "20220105";
            DonationDonorDtl1.receiptNum = "RECP123";
            DonationDonorDtl1.typeOfDonation = "O";
            DonationDonorDtl1.namingDonation = "Z";

            DonationDonorDtl DonationDonorDtl2 = new DonationDonorDtl();
            DonationDonorDtl2.recordID = "2";
            DonationDonorDtl2.idType = "1";         //NRIC
            DonationDonorDtl2.idNumber = "S9445334H";   //should be valid
            DonationDonorDtl2.individualIndicator = "IND";
            DonationDonorDtl2.name = "Donor Beta";
            DonationDonorDtl2.addressLine1 = "";
            DonationDonorDtl2.addressLine2 = "";
            DonationDonorDtl2.postalCode = "640501";
            DonationDonorDtl2.donationAmount = "1100";
            DonationDonorDtl2.dateOfDonation = "20220505";
            DonationDonorDtl2.receiptNum = "RECP124";
            DonationDonorDtl2.typeOfDonation = "S";
            DonationDonorDtl2.namingDonation = "Z";

            // Each pair is appended right after it is built, so the array keeps recordID order 1
            // to 12.
            req.donationDonorDtl.Add(DonationDonorDtl1);
            req.donationDonorDtl.Add(DonationDonorDtl2);

            //FOR INCORPORATE
            DonationDonorDtl DonationDonorDtl3 = new DonationDonorDtl();
            DonationDonorDtl3.recordID = "3";
            DonationDonorDtl3.idType = "6";     //UEN
            DonationDonorDtl3.idNumber = "199105515H";
            DonationDonorDtl3.individualIndicator = "NON";
            DonationDonorDtl3.name = "Microsoft Corp";
            DonationDonorDtl3.addressLine1 = "";
            DonationDonorDtl3.addressLine2 = "";
            DonationDonorDtl3.postalCode = "640502";
            DonationDonorDtl3.donationAmount = "500";
            DonationDonorDtl3.dateOfDonation = "20220105";
            DonationDonorDtl3.receiptNum = "RECP125";
            DonationDonorDtl3.typeOfDonation = "A";
            DonationDonorDtl3.namingDonation = "Z";

            DonationDonorDtl DonationDonorDtl4 = new DonationDonorDtl();
            DonationDonorDtl4.recordID = "4";
            DonationDonorDtl4.idType = "6";     //UEN
            DonationDonorDtl4.idNumber = "199508183C";
            DonationDonorDtl4.individualIndicator = "NON";
            DonationDonorDtl4.name = "Valmevex";
            DonationDonorDtl4.addressLine1 = "";
            DonationDonorDtl4.addressLine2 = "";
            DonationDonorDtl4.postalCode = "640501";
            DonationDonorDtl4.donationAmount = "500";
            DonationDonorDtl4.dateOfDonation = "20220505";
            DonationDonorDtl4.receiptNum = "RECP126";
            DonationDonorDtl4.typeOfDonation = "L";
            DonationDonorDtl4.namingDonation = "Z";

            req.donationDonorDtl.Add(DonationDonorDtl3);
            req.donationDonorDtl.Add(DonationDonorDtl4);

            DonationDonorDtl DonationDonorDtl5 = new DonationDonorDtl();
            DonationDonorDtl5.recordID = "5";
            DonationDonorDtl5.idType = "6";     //UEN
            DonationDonorDtl5.idNumber = "200407598C";
            DonationDonorDtl5.individualIndicator = "NON";
            DonationDonorDtl5.name = "Caldeto";
            DonationDonorDtl5.addressLine1 = "";
            DonationDonorDtl5.addressLine2 = "";
            DonationDonorDtl5.postalCode = "640502";
            DonationDonorDtl5.donationAmount = "300";
            DonationDonorDtl5.dateOfDonation = "20220105";
            DonationDonorDtl5.receiptNum = "RECP127";
            DonationDonorDtl5.typeOfDonation = "P";
            DonationDonorDtl5.namingDonation = "Z";

            DonationDonorDtl DonationDonorDtl6 = new DonationDonorDtl();
            DonationDonorDtl6.recordID = "6";
            DonationDonorDtl6.idType = "2";           //FIN
            DonationDonorDtl6.idNumber = "G3321769U";       //validate FIN Format
            DonationDonorDtl6.individualIndicator = "IND";
            DonationDonorDtl6.name = "Peter Parker";
            DonationDonorDtl6.addressLine1 = "";
            DonationDonorDtl6.addressLine2 = "";
            DonationDonorDtl6.postalCode = "640501";
            DonationDonorDtl6.donationAmount = "700";
            DonationDonorDtl6.dateOfDonation = "20220505";
            DonationDonorDtl6.receiptNum = "RECP128";
            DonationDonorDtl6.typeOfDonation = "O";
            DonationDonorDtl6.namingDonation = "Z";

            req.donationDonorDtl.Add(DonationDonorDtl5);
            req.donationDonorDtl.Add(DonationDonorDtl6);

            DonationDonorDtl DonationDonorDtl7 = new DonationDonorDtl();
            DonationDonorDtl7.recordID = "7";
            DonationDonorDtl7.idType = "1";         //NRIC
            DonationDonorDtl7.idNumber = "S8474825J";   //Valid NRIC
            DonationDonorDtl7.individualIndicator = "IND";
            DonationDonorDtl7.name = "Donor Gamma";
            DonationDonorDtl7.addressLine1 = "";
            DonationDonorDtl7.addressLine2 = "";
            DonationDonorDtl7.postalCode = "640502";
            DonationDonorDtl7.donationAmount = "500";
            DonationDonorDtl7.dateOfDonation = "20220105";
            DonationDonorDtl7.receiptNum = "RECP129";
            DonationDonorDtl7.typeOfDonation = "S";
            DonationDonorDtl7.namingDonation = "Z";

            DonationDonorDtl DonationDonorDtl8 = new DonationDonorDtl();
            DonationDonorDtl8.recordID = "8";
            DonationDonorDtl8.idType = "6";     //UEN
            DonationDonorDtl8.idNumber = "201510889R";
            DonationDonorDtl8.individualIndicator = "NON";
            DonationDonorDtl8.name = "ABC Enterprises";
            DonationDonorDtl8.addressLine1 = "";
            DonationDonorDtl8.addressLine2 = "";
            DonationDonorDtl8.postalCode = "640501";
            DonationDonorDtl8.donationAmount = "500";
            DonationDonorDtl8.dateOfDonation = "20220505";
            DonationDonorDtl8.receiptNum = "RECP130";
            DonationDonorDtl8.typeOfDonation = "A";
            DonationDonorDtl8.namingDonation = "Z";

            req.donationDonorDtl.Add(DonationDonorDtl7);
            req.donationDonorDtl.Add(DonationDonorDtl8);

            DonationDonorDtl DonationDonorDtl9 = new DonationDonorDtl();
            DonationDonorDtl9.recordID = "9";
            DonationDonorDtl9.idType = "5";     //ACRA DocId
            // This ID has nine characters, while the UEN values on the other "NON" records have
            // ten.
            DonationDonorDtl9.idNumber = "39365400A";
            DonationDonorDtl9.individualIndicator = "NON";
            DonationDonorDtl9.name = "Sample Solutions";
            DonationDonorDtl9.addressLine1 = "";
            DonationDonorDtl9.addressLine2 = "";
            DonationDonorDtl9.postalCode = "640502";
            DonationDonorDtl9.donationAmount = "1000";
            DonationDonorDtl9.dateOfDonation = "20220105";
            DonationDonorDtl9.receiptNum = "RECP131";
            DonationDonorDtl9.typeOfDonation = "L";
            DonationDonorDtl9.namingDonation = "Z";

            DonationDonorDtl DonationDonorDtl10 = new DonationDonorDtl();
            DonationDonorDtl10.recordID = "10";
            DonationDonorDtl10.idType = "6";     //UEN
            DonationDonorDtl10.idNumber = "202037200G";
            DonationDonorDtl10.individualIndicator = "NON";
            DonationDonorDtl10.name = "Netflix";
            DonationDonorDtl10.addressLine1 = "";
            DonationDonorDtl10.addressLine2 = "";
            DonationDonorDtl10.postalCode = "640501";
            DonationDonorDtl10.donationAmount = "2500";
            DonationDonorDtl10.dateOfDonation = "20220505";
            DonationDonorDtl10.receiptNum = "RECP132";
            DonationDonorDtl10.typeOfDonation = "P";
            DonationDonorDtl10.namingDonation = "Z";

            req.donationDonorDtl.Add(DonationDonorDtl9);
            req.donationDonorDtl.Add(DonationDonorDtl10);

            DonationDonorDtl DonationDonorDtl11 = new DonationDonorDtl();
            DonationDonorDtl11.recordID = "11";
            DonationDonorDtl11.idType = "1";         //NRIC
            DonationDonorDtl11.idNumber = "S1252861B";   //valid
            DonationDonorDtl11.individualIndicator = "IND";
            DonationDonorDtl11.name = "Donor Delta";
            DonationDonorDtl11.addressLine1 = "";
            DonationDonorDtl11.addressLine2 = "";
            DonationDonorDtl11.postalCode = "640502";
            DonationDonorDtl11.donationAmount = "500";
            DonationDonorDtl11.dateOfDonation = "20220105";
            DonationDonorDtl11.receiptNum = "RECP133";
            DonationDonorDtl11.typeOfDonation = "O";
            DonationDonorDtl11.namingDonation = "Z";

            DonationDonorDtl DonationDonorDtl12 = new DonationDonorDtl();
            DonationDonorDtl12.recordID = "12";
            DonationDonorDtl12.idType = "1";         //NRIC
            DonationDonorDtl12.idNumber = "S2276051C";   //valid
            DonationDonorDtl12.individualIndicator = "IND";
            DonationDonorDtl12.name = "Donor Epsilon";
            DonationDonorDtl12.addressLine1 = "";
            DonationDonorDtl12.addressLine2 = "";
            DonationDonorDtl12.postalCode = "640501";
            DonationDonorDtl12.donationAmount = "3000";
            DonationDonorDtl12.dateOfDonation = "20220505";
            DonationDonorDtl12.receiptNum = "RECP134";
            DonationDonorDtl12.typeOfDonation = "S";
            DonationDonorDtl12.namingDonation = "Z";

            req.donationDonorDtl.Add(DonationDonorDtl11);
            req.donationDonorDtl.Add(DonationDonorDtl12);
        }

        /// <summary>
        /// Builds a donation batch chosen by methodcall and POSTs it with token in the access_token
        /// header. It returns data.acknowledgementCode when returnCode is "10" and the code is
        /// non-empty, and "" otherwise or on a WebException. The token is not checked here;
        /// whatever string is passed becomes the header value.
        /// </summary>
        public string SubmitDonations(string token = "", string methodcall = "")
        {            
            try
            {
                log4net.Config.XmlConfigurator.Configure();    //for log4net dll

                var request = (HttpWebRequest)WebRequest.Create(DonationAPIURL);
                request.ContentType = "application/json;";
                request.Method = "POST";
                request.Headers["X-IBM-Client-Id"] = ClientId;
                request.Headers["X-IBM-Client-Secret"] = ClientSecret;
                request.Headers["access_token"] = token;

                // The request starts with an empty header object and an empty List so the
                // generators can Add to it. Each generator then swaps in its own header.
                DonationAPIRequest DonationAPIRequest = new DonationAPIRequest();
                OrgAndSubmissionInfo OrgAndSubmissionInfo = new OrgAndSubmissionInfo();
                List<DonationDonorDtl> DonationDonorDtls = new List<DonationDonorDtl>();

                DonationAPIRequest.orgAndSubmissionInfo = OrgAndSubmissionInfo;
                DonationAPIRequest.donationDonorDtl = DonationDonorDtls;

                _log.Info("Inside SubmitDonations()-->Calling Method:>" + methodcall);

                // Matching is exact and case-sensitive: "a1", "" or any other unmatched value
                // falls through to the last branch and builds the A1 set, the same as "A1".
                if (methodcall == "A1") GenerateTestDataSetA1(ref DonationAPIRequest);
                else if (methodcall == "A2") GenerateTestDataSetA2(ref DonationAPIRequest);
                else if (methodcall == "B") GenerateTestDataSetB(ref DonationAPIRequest);
                else if (methodcall == "C") GenerateTestDataSetC(ref DonationAPIRequest);
                else GenerateTestDataSetA1(ref DonationAPIRequest);

                // The full request body, donor records included, goes to the info log before it is
                // sent.
                var strRequest = SerializeData(DonationAPIRequest);
                _log.Info("Request inside SubmitDonations()-->" + strRequest);

                // The headers above are already set, as they must be before the request stream is
                // opened. Closing the writer completes the body before GetResponse.
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(strRequest);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse)request.GetResponse();

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    _log.Info("Response inside SubmitDonations()-->" + result);

                    // The donation reply is read through CorpPassTokenAPIResponse, whose Data
                    // member includes acknowledgementCode. Keys in the reply that match no member
                    // are skipped by the serializer.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CorpPassTokenAPIResponse));
                    MemoryStream stream1 = new MemoryStream(Encoding.UTF8.GetBytes(result));

                    CorpPassTokenAPIResponse jsonResponse = serializer.ReadObject(stream1) as CorpPassTokenAPIResponse;

                    // Only returnCode "10" counts here. A "20" reply, which GetCorpPassToken
                    // accepts, yields "" from this method.
                    if (jsonResponse != null)
                    {
                        //success
                        if (jsonResponse.returnCode == "10" && jsonResponse.data != null && !String.IsNullOrEmpty(jsonResponse.data.acknowledgementCode))
                        {
                            // The acknowledgement code is returned as received. An empty result
                            // from this method means none was obtained, whatever the cause.
                            return jsonResponse.data.acknowledgementCode;
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }   //USING Ends
            }
            catch (WebException ex)
            {
                if (!String.IsNullOrEmpty(ex.Message))
                {
                    _log.Error("Error inside SubmitDonations()-->" + ex.Message + "stack trace:" + ex.StackTrace);
                }

                if (ex.Response != null)
                {
                    Stream stream = ex.Response.GetResponseStream();
                    using (ex.Response)
                    using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        _log.Error("Error inside SubmitDonations()-->" + sr.ReadToEnd());
                    }
                }

                // Transport and HTTP-status failures end here as "" once the message and any error
                // body are logged.
                return "";
            }
        }

        /// <summary>
        /// Turns any data-contract object into a JSON string using its runtime type, so a null
        /// payload throws NullReferenceException at GetType. UseSimpleDictionaryFormat only changes
        /// how dictionaries are written, and none of the contract types here contain one.
        /// </summary>
        private string SerializeData<T>(T payload)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(payload.GetType(), new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                });
                // The serializer writes UTF-8 bytes into the memory stream, which the reader's
                // default encoding then decodes back to the same text.
                serializer.WriteObject(ms, payload);
                // WriteObject leaves the position at the end of the written bytes. Without
                // rewinding, ReadToEnd would return an empty string.
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms);

                // send this serialised JSON string
                return sr.ReadToEnd();
            }
        }
    }
}
