// Stand-in for the MenuApp API, which can't be had here: a small HttpListener server that does the API's work
// for the calls the MenuApp client makes (token, calculate-discount, confirm-ticket), computed from each request
// and from its data file (clients, coupons, loyalty cards).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MenuAppServer
{
    public sealed class MenuAppServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly HashSet<string> _redeemedCoupons = new HashSet<string>();
        private readonly JObject _data;
        private readonly object _lock = new object();

        public MenuAppServer(string prefix, string dataFile)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(Prefix);
        }

        public string Prefix { get; }

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "menuapp-data.json");
            using (var server = new MenuAppServer(prefix, dataFile))
            {
                server.Start();
                Console.WriteLine($"MenuApp stand-in listening on {server.Prefix}; Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            object data;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var request = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                var path = context.Request.Url.AbsolutePath.Trim('/');
                lock (_lock)
                    (status, data) = context.Request.HttpMethod != "POST"
                        ? (405, null)
                        : path == "api/auth/token"
                            ? Token(request)
                            : !Authorized(context.Request.Headers["Authorization"])
                                ? (401, null)
                                : path == "api/pos/loyalty/calculate-discount"
                                    ? Calculate(request, false)
                                    : path == "api/pos/loyalty/confirm-ticket"
                                        ? Calculate(request, true)
                                        : (404, null);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                (status, data) = (400, null);
            }

            var answer = JsonConvert.SerializeObject(new { status = status == 200 ? "OK" : "ERROR", code = status, data });
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) Token(JObject request)
        {
            var known = _data["clients"].Any(c =>
                (int)c["client_id"] == (int?)request["client_id"] && (string)c["client_secret"] == (string)request["client_secret"]);
            if (!known)
                return (401, null);
            var token = Guid.NewGuid().ToString("N");
            _tokens.Add(token);
            return (200, new { token });
        }

        private bool Authorized(string header) =>
            header != null && header.StartsWith("Bearer ") && _tokens.Contains(header.Substring("Bearer ".Length));

        private (int, object) Calculate(JObject request, bool confirm)
        {
            var ticket = (JObject)request["ticket"] ?? new JObject();
            var items = ((JArray)ticket["items"] ?? new JArray()).Cast<JObject>().ToList();
            var discounts = new JArray();

            foreach (var code in ((JArray)request["discounts"] ?? new JArray()).Select(d => (string)d["redemption_code"]))
            {
                var coupon = _data["coupons"].FirstOrDefault(c => (string)c["code"] == code);
                if (coupon == null || _redeemedCoupons.Contains(code))
                    return (404, null);
                var names = coupon["items"].Select(n => (string)n).ToList();
                var discounted = items.Where(i => names.Contains((string)i["name"])).ToList();
                foreach (var item in discounted)
                    item["discount"] = Math.Round((decimal)item["price_level"]["price"] * (decimal)coupon["percent"] / 100m, 2);
                discounts.Add(new JObject
                {
                    ["discount_name"] = coupon["name"], ["discount_type"] = "percentage", ["redemption_code"] = code,
                    ["items"] = new JArray(discounted)
                });
                if (confirm)
                    _redeemedCoupons.Add(code);
            }

            var subtotal = items.Sum(i => Sum(i) + ((JArray)i["modifiers"] ?? new JArray()).Sum(Sum));
            var discount = items.Sum(i => ((decimal?)i["discount"] ?? 0m) * (decimal)i["quantity"]);
            ticket["items"] = new JArray(items);
            ticket["subtotal"] = subtotal;
            ticket["discount"] = discount;
            ticket["tax"] = 0m;
            ticket["total"] = subtotal - discount;
            var result = new JObject { ["ticket"] = ticket, ["discounts"] = discounts };

            var loyaltyCode = (string)request["loyalty_code"];
            if (loyaltyCode != null)
            {
                var card = _data["cards"].FirstOrDefault(c => (string)c["code"] == loyaltyCode);
                if (card == null)
                    return (404, null);
                var points = Math.Round((subtotal - discount) * (decimal)card["points_per_hundred"] / 100m, 2);
                if (confirm)
                    card["balance"] = (decimal)card["balance"] + points;
                result["points_accrued"] = points;
                result["balance"] = card["balance"];
            }

            return (200, result);
        }

        private static decimal Sum(JToken item) => (decimal)item["price_level"]["price"] * (decimal)item["quantity"];
    }
}
