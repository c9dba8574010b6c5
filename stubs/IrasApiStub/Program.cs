// Stand-in for the IRAS API and the CorpPass sign-in, which can't be reached from here.
// It serves on http://127.0.0.1:8081/ exactly what Helper and the browser call: the CorpPass
// auth URL, a login page that signs in at once (no form, no accounts), the token URL and the
// donation URL, each answer computed from its request; a client secret in a URL is refused.
// Web.config's settings point at it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace IrasApiStub
{
    public static class Program
    {
        private static readonly HashSet<string> Codes = new HashSet<string>();
        private static readonly HashSet<string> Tokens = new HashSet<string>();

        public static void Main()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8081/");
            listener.Start();
            Console.WriteLine("IRAS API stand-in listening on http://127.0.0.1:8081/");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{context.Request.Url.AbsolutePath}: failed, {ex.Message}");
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var query = request.QueryString;
            if (query["X-IBM-Client-Secret"] != null)
            {
                Reply(context, request.Url.AbsolutePath, Failure("the client secret belongs in the X-IBM-Client-Secret header, not in the URL"));
                return;
            }
            switch (request.Url.AbsolutePath)
            {
                case "/Authentication/CorpPassAuth":
                    if (string.IsNullOrEmpty(query["scope"]) || string.IsNullOrEmpty(query["callback_url"]))
                    {
                        Reply(context, "auth", Failure("scope and callback_url are required"));
                        return;
                    }
                    string loginUrl = $"http://{request.Url.Authority}/CorpPassLogin?callback_url={Uri.EscapeDataString(query["callback_url"])}&state={Uri.EscapeDataString(query["state"] ?? "")}";
                    Reply(context, "auth", Success("url", loginUrl));
                    return;
                case "/CorpPassLogin":
                    if (string.IsNullOrEmpty(query["callback_url"]))
                    {
                        context.Response.StatusCode = 400;
                        Console.WriteLine("login: no callback_url");
                        return;
                    }
                    string code = Fresh();
                    Codes.Add(code);
                    Console.WriteLine("login: signed in, code issued");
                    context.Response.Redirect($"{query["callback_url"]}?code={code}&state={Uri.EscapeDataString(query["state"] ?? "")}");
                    return;
                case "/Authentication/CorpPassToken":
                    string given = Body(request)?["code"]?.GetValue<string>();
                    if (given == null || !Codes.Remove(given))
                    {
                        Reply(context, "token", Failure("the code is unknown or already used"));
                        return;
                    }
                    string token = Fresh();
                    Tokens.Add(token);
                    Reply(context, "token", Success("token", token));
                    return;
                case "/DonationCP/submit":
                    var declaration = Body(request);
                    Reply(context, $"declaration of {declaration?["donationDonorDtl"]?.AsArray().Count} records", Tokens.Contains(request.Headers["access_token"] ?? "")
                        ? Declaration(declaration)
                        : Failure("the access token is not valid"));
                    return;
                default:
                    context.Response.StatusCode = 404;
                    Console.WriteLine($"{request.Url.AbsolutePath}: not found");
                    return;
            }
        }

        private static JsonObject Declaration(JsonNode body)
        {
            var info = body?["orgAndSubmissionInfo"];
            var records = body?["donationDonorDtl"]?.AsArray() ?? new JsonArray();
            if (Text(info, "numOfRecords") != records.Count.ToString(CultureInfo.InvariantCulture))
            {
                return Failure("numOfRecords does not match the records", "numOfRecords", "");
            }
            decimal total = 0;
            foreach (var record in records)
            {
                string recordID = Text(record, "recordID");
                foreach (string field in new[] { "idNumber", "name", "donationAmount", "receiptNum", "dateOfDonation" })
                {
                    if (string.IsNullOrEmpty(Text(record, field)))
                    {
                        return Failure($"{field} is required", field, recordID);
                    }
                }
                if (!decimal.TryParse(Text(record, "donationAmount"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount))
                {
                    return Failure("donationAmount is not a number", "donationAmount", recordID);
                }
                if (!DateTime.TryParseExact(Text(record, "dateOfDonation"), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                {
                    return Failure("dateOfDonation is not a valid date", "dateOfDonation", recordID);
                }
                total += amount;
            }
            if (!decimal.TryParse(Text(info, "totalDonationAmount"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal declared) || declared != total)
            {
                return Failure("totalDonationAmount does not match the records", "totalDonationAmount", "");
            }
            return Text(info, "validateOnly") == "false"
                ? Success("acknowledgementCode", Fresh())
                : new JsonObject { ["returnCode"] = "10", ["data"] = new JsonObject() };
        }

        private static string Text(JsonNode node, string name)
        {
            return node?[name]?.GetValue<string>();
        }

        private static JsonNode Body(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                string text = reader.ReadToEnd();
                return text.Length == 0 ? null : JsonNode.Parse(text);
            }
        }

        private static string Fresh()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        }

        private static JsonObject Success(string name, string value)
        {
            return new JsonObject { ["returnCode"] = "10", ["data"] = new JsonObject { [name] = value } };
        }

        private static JsonObject Failure(string message, string field = null, string recordID = null)
        {
            var info = new JsonObject { ["message"] = message };
            if (field != null)
            {
                info["fieldInfoList"] = new JsonObject { ["field"] = field, ["message"] = message, ["recordID"] = recordID };
            }
            return new JsonObject { ["returnCode"] = "30", ["info"] = info };
        }

        private static void Reply(HttpListenerContext context, string name, JsonObject answer)
        {
            string outcome = answer["returnCode"].GetValue<string>() == "10"
                ? "accepted" + (answer["data"]?["acknowledgementCode"] is JsonNode ack ? $", acknowledgement code {ack}" : "")
                : "refused, " + answer["info"]["message"] + (answer["info"]["fieldInfoList"] is JsonNode f ? $" (record {f["recordID"]})" : "");
            Console.WriteLine($"{name}: {outcome}");
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
