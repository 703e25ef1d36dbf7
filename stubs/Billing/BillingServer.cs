// Stand-in for the game's billing cloud functions (the card checkout service behind SoftwareURLs/Stripe), served on this
// machine: POST subscriptionPlans answers the operator's plans with the caller's trial eligibility, POST
// checkoutSession opens an unpaid checkout session for a plan or a one-time product (the operator's coaching offers)
// and answers its page's URL, POST customerPortal answers the caller's portal page. The caller is the Firebase id
// token's subject. Nothing is ever paid here: a session stays unpaid unless a test's own call to MarkPaid pays it; a
// paid plan gives the customer an active subscription and no trial.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Billing
{
    public sealed class BillingServer : IDisposable
    {
        /// <summary>One plan as the operator sets it up: its price key, interval, amount and trial length.</summary>
        public sealed class Plan
        {
            public string priceKey, interval;
            public int intervalAmount, trialDays;
            public float amount;
        }

        public sealed class Session
        {
            public string id, customer, priceKey;
            public bool paid;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly List<Plan> _plans;
        readonly List<string> _products;
        readonly List<Session> _sessions = new List<Session>();
        public string Url { get; }

        /// <summary>Serves at the given origin (e.g. http://127.0.0.1:8790/) the plans and the one-time products' price keys.</summary>
        public BillingServer(string origin, IEnumerable<Plan> plans, IEnumerable<string> products = null)
        {
            Url = origin.TrimEnd('/') + "/";
            _plans = plans.ToList();
            _products = products?.ToList() ?? new List<string>();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _ = Serve();
        }

        public IReadOnlyList<Session> Sessions { get { lock (_sessions) return _sessions.ToList(); } }

        /// <summary>A test's own call: the session's checkout is paid.</summary>
        public void MarkPaid(string sessionId)
        {
            lock (_sessions) _sessions.First(s => s.id == sessionId).paid = true;
        }

        bool HasPaid(string customer)
        {
            lock (_sessions) return _sessions.Any(s => s.customer == customer && s.paid && _plans.Any(p => p.priceKey == s.priceKey));
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Reply(context, 500, new JObject { ["error"] = "internal", ["message"] = e.Message }); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (path.StartsWith("pay/"))
            {
                Session session;
                lock (_sessions) session = _sessions.FirstOrDefault(s => s.id == path.Substring(4));
                Reply(context, session == null ? 404 : 200, new JObject { ["session"] = session?.id, ["paid"] = session?.paid ?? false });
                return;
            }
            string customer = Customer(context.Request.Headers["Authorization"]);
            if (customer == null)
            {
                Reply(context, 401, new JObject { ["error"] = "unauthenticated" });
                return;
            }
            JObject body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd() is string s && s.Length > 0 ? s : "{}");
            bool paid = HasPaid(customer);
            switch (path)
            {
                case "subscriptionPlans":
                    Reply(context, 200, new JObject
                    {
                        ["plans"] = new JArray(_plans.Select(p => new JObject
                        {
                            ["priceKey"] = p.priceKey, ["label"] = p.intervalAmount + " " + p.interval, ["interval"] = p.interval,
                            ["amount"] = p.amount, ["currency"] = "eur", ["trialDays"] = p.trialDays,
                            ["trialEligible"] = !paid && p.trialDays > 0, ["trialReason"] = paid ? "already_subscribed" : p.trialDays > 0 ? "new_customer" : "no_trial",
                        })),
                        ["currentSubscription"] = new JObject { ["active"] = paid, ["isTrial"] = false, ["endsAt"] = "", ["source"] = paid ? "stripe" : "" },
                    });
                    break;
                case "checkoutSession":
                    string priceKey = (string)body["priceKey"];
                    bool plan = _plans.Any(p => p.priceKey == priceKey);
                    if (paid && plan) { Reply(context, 409, new JObject { ["error"] = "already_subscribed" }); break; }
                    if (!plan && !_products.Contains(priceKey)) { Reply(context, 400, new JObject { ["error"] = "unknown_price" }); break; }
                    var created = new Session { id = "cs_" + Guid.NewGuid().ToString("N").Substring(0, 12), customer = customer, priceKey = priceKey };
                    lock (_sessions) _sessions.Add(created);
                    Reply(context, 200, new JObject { ["url"] = Url + "pay/" + created.id });
                    break;
                case "customerPortal":
                    Reply(context, 200, new JObject { ["url"] = Url + "portal/" + customer });
                    break;
                default:
                    Reply(context, 404, new JObject { ["error"] = "not_found" });
                    break;
            }
        }

        /// <summary>The subject of an id token (header.payload.signature, the payload base64url JSON).</summary>
        static string Customer(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Bearer ")) return null;
            string[] parts = authorization.Substring(7).Split('.');
            if (parts.Length < 2) return null;
            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            try { return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["sub"]; }
            catch (FormatException) { return null; }
            catch (Newtonsoft.Json.JsonException) { return null; }
        }

        static void Reply(HttpListenerContext context, int status, JObject answer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
