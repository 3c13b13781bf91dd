// Stand-in for the app's back-end (CoreUrl + api/appv2/..., api/app/sendqrcode) that can't be had here.
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obvatra.WebApiIntefacesApp;
using ReqQRCode = Obvatra.WebApiIntefacesApp.Requests.ReqQRCode;
using ResQRCode = Obvatra.WebApiIntefacesApp.Responses.ResQRCode;
using Obvatra.WebApiIntefacesApp.V2;
using Obvatra.WebApiIntefacesApp.V2.Dat;
using Obvatra.WebApiIntefacesApp.V2.Req;
using Obvatra.WebApiIntefacesApp.V2.Res;

var app = CoreServerHost.Create(args);
app.Run();

public static class CoreServerHost
{
    /// <summary>Plugin.Toasts.ToastNotificationType: Info = 0, Success = 1, Warning = 2, Error = 3.</summary>
    public const int ToastSuccess = 1;

    static readonly string[] AreaKeys = { "menu", "news", "statictextandstyles", "home", "beacons", "beaconactions" };

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://localhost:5080");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

        var app = builder.Build();
        var d = CoreData.Load(AppContext.BaseDirectory);
        ((IApplicationBuilder)app).Properties["data"] = d;
        Map(app, d);
        return app;
    }

    static void Map(WebApplication app, CoreData d)
    {
        Post<NRequest>(app, d, "api/appv2/check4updates", (call, r) =>
        {
            var res = new ResCheck4Updates
            {
                Areas = AreaKeys.Concat(d.PageKeys).Select(n => new ResCheck4Updates.Area { Name = n, LastUpdate = d.LastUpdate }).ToList(),
                LastUpdate = d.LastUpdate
            };
            if (r.CustomerID > 0)
            {
                var c = d.Auth(r.CustomerID, r.Token, out var err);
                if (c == null) res.errors = err; else res.customerInfo = Info(c);
            }
            return res;
        });

        Area<ResMenu>(app, d, "menu");
        Area<ResNews>(app, d, "news");
        Area<ResStaticTextAndStyles>(app, d, "statictextandstyles");
        Area<ResHome>(app, d, "home");
        Area<ResBeacons>(app, d, "beacons");
        Area<ResBeaconActions>(app, d, "beaconactions");

        Post<ReqHtmlpage>(app, d, "api/appv2/gethtmlpage", (call, r) =>
        {
            var res = new ResHtmlpage();
            if (string.IsNullOrWhiteSpace(r.Pagekey)) { res.errors = Err("pagekey", "Bitte Seite angeben"); return res; }
            var page = d.Content["pages"]?[r.Pagekey.Trim()] as JObject;
            if (page == null) { res.errors = Err("pagekey", "Unbekannte Seite"); return res; }
            page = (JObject)Fill(page, call.BaseUrl);
            res.HtmlContent = (string)page["HtmlContent"];
            res.ExtFiles = (page["Files"] as JArray ?? new JArray()).Select(f =>
            {
                string path = (string)f["Path"];
                string full = Path.Combine(d.FilesDir, path);
                return new ResHtmlpage.ExtFile
                {
                    LocalUrl = (string)f["LocalUrl"],
                    DownloadUrl = call.BaseUrl + "files/" + path,
                    LastUpdate = File.Exists(full) ? File.GetLastWriteTime(full) : (DateTime?)null
                };
            }).ToList();
            res.LastUpdate = d.LastUpdate;
            call.Note = r.Pagekey + ", " + res.ExtFiles.Count + " Datei(en)";
            return res;
        });

        Post<ReqLogin>(app, d, "api/appv2/dologin", (call, r) =>
        {
            var res = new ResAction();
            if (string.IsNullOrWhiteSpace(r.Username) || string.IsNullOrEmpty(r.Password))
            {
                res.errors = Err("username", "Bitte Benutzername und Passwort eingeben");
                return res;
            }
            var c = d.Customers.Find(x => string.Equals(x.Username, r.Username.Trim(), StringComparison.OrdinalIgnoreCase));
            if (c == null || c.Password != r.Password)
            {
                res.errors = Err("password", "Benutzername oder Passwort falsch");
                return res;
            }
            c.Token = Guid.NewGuid().ToString("N");
            res.customerInfo = Info(c);
            res.ShowMessageTitle = "Willkommen";
            res.ShowMessageContent = "Hallo " + c.Firstname + "!";
            res.ShowMessageType = ToastSuccess;
            call.Customer = c.CustomerID;
            call.Note = "eingeloggt als " + c.Username;
            return res;
        });

        Post<NRequest>(app, d, "api/appv2/fetchcustomerstates", (call, r) =>
        {
            var res = new ResCustomerStates();
            var c = d.Auth(r.CustomerID, r.Token, out var err);
            if (c == null) { res.errors = err; return res; }
            res.States = new Dictionary<string, string> { { "push", c.Push.ToString() }, { "newsletter", c.Newsletter.ToString() } };
            res.customerInfo = Info(c);
            call.Note = "push=" + c.Push + " newsletter=" + c.Newsletter;
            return res;
        });

        Post<ReqNewsletterUpdate>(app, d, "api/appv2/donewsletterupdate", (call, r) =>
            Switch(d, call, r, r.NewStatus, "Newsletter", "Der Newsletter wurde", (c, v) => c.Newsletter = v, "render/customerinfo/newsletter"));

        Post<ReqPushUpdate>(app, d, "api/appv2/dopushupdate", (call, r) =>
            Switch(d, call, r, r.NewStatus, "Push-Nachrichten", "Push-Nachrichten wurden", (c, v) => c.Push = v));

        Post<ReqCheckin>(app, d, "api/appv2/checkin", (call, r) =>
        {
            var res = new NResponse();
            var c = d.Auth(r.CustomerID, r.Token, out var err);
            if (c == null) { res.errors = err; return res; }
            if (string.IsNullOrWhiteSpace(r.OptionKey)) { res.errors = Err("option", "Bitte Check-in-Option angeben"); return res; }
            var opt = d.Options.Find(x => x.OptionKey == r.OptionKey.Trim());
            if (opt == null) { res.errors = Err("option", "Unbekannte Check-in-Option"); return res; }

            string key = c.CustomerID + "|" + opt.OptionKey;
            var now = DateTime.Now;
            if (d.NextCheckin.TryGetValue(key, out var next) && now < next)
            {
                res.errors = Err("next", next.Ticks.ToString());
                call.Note = "nächster Check-in ab " + next.ToString("dd.MM. HH:mm:ss");
                return res;
            }
            d.NextCheckin[key] = now.AddTicks(opt.RepeatTicks);
            c.Points += opt.Points;
            res.customerInfo = Info(c);
            call.Note = opt.OptionKey + " +" + opt.Points + " Punkte = " + c.Points + (string.IsNullOrEmpty(r.BeaconName) ? "" : " (" + r.BeaconName + ")");
            return res;
        });

        Post<ReqBeaconsTransmit>(app, d, "api/appv2/dobeaconstransmit", (call, r) =>
        {
            var list = r.beacons ?? new List<ReqBeaconsTransmit.ObjBeaconTransmit>();
            call.Note = list.Count + " Beacon(s) erfasst" + string.Concat(list.Select(b => $", {b.UUID} {b.Major}/{b.Minor} x{b.Count} zuletzt {b.LastSeen:HH:mm:ss}"));
            return new NResponse();
        });

        Post<ReqQRCode>(app, d, "api/app/sendqrcode", (call, r) =>
        {
            var res = new ResQRCode();
            var c = d.Auth(r.CustomerID, r.Token, out var err);
            if (c == null) { res.Errors = err; return res; }
            if (string.IsNullOrWhiteSpace(r.ScannedQRCode)) { res.Errors = Err("code", "Kein QR-Code übermittelt"); return res; }
            var q = d.QrCodes.Find(x => x.Code == r.ScannedQRCode.Trim());
            if (q == null) { res.Errors = Err("code", "Unbekannter QR-Code"); return res; }
            if (q.Used) { res.Errors = Err("code", "QR-Code wurde bereits verwendet"); return res; }
            q.Used = true;
            c.Points += q.Points;
            res.RedirectToUrl = q.RedirectToUrl?.Replace("{CoreUrl}", call.BaseUrl);
            call.Note = q.Code + " +" + q.Points + " Punkte = " + c.Points + ", weiter: " + (res.RedirectToUrl ?? "-");
            return res;
        });

        Post<NRequest>(app, d, "api/{**rest}", (call, r) =>
            new NResponse { errors = Err("call", "Unbekannter Aufruf") });

        app.MapGet("/files/{**path}", (HttpContext http, string path) =>
        {
            string full = Path.GetFullPath(Path.Combine(d.FilesDir, path ?? ""));
            bool ok = full.StartsWith(d.FilesDir + Path.DirectorySeparatorChar) && File.Exists(full);
            Log(d, "GET", "files/" + path, null, ok ? "Datei geliefert" : "nicht gefunden (404)");
            if (!ok) return Results.NotFound();
            if (!new FileExtensionContentTypeProvider().TryGetContentType(full, out var type)) type = "application/octet-stream";
            return Results.File(full, type);
        });

        app.MapGet("/{**path}", (HttpContext http) =>
        {
            string what = http.Request.Path + http.Request.QueryString;
            Log(d, "GET", what.TrimStart('/'), null, "aufgezeichnet");
            return Results.Text("OK: " + what, "text/plain; charset=utf-8");
        });
    }

    /// <summary>Stores the status; switching on may send the app to a page (e.g. the newsletter's confirmation).</summary>
    static object Switch(CoreData d, Call call, NRequest r, short status, string title, string text, Action<Customer, int> set, string pageWhenOn = null)
    {
        var res = new ResAction();
        var c = d.Auth(r.CustomerID, r.Token, out var err);
        if (c == null) { res.errors = err; return res; }
        if (status != 0 && status != 1) { res.errors = Err("status", "Ungültiger Status"); return res; }
        set(c, status);
        res.customerInfo = Info(c);
        res.ShowMessageTitle = title;
        res.ShowMessageContent = text + (status == 1 ? " eingeschaltet." : " ausgeschaltet.");
        res.ShowMessageType = ToastSuccess;
        if (status == 1 && pageWhenOn != null) res.RedirectTo = call.BaseUrl + pageWhenOn;
        call.Note = title + " = " + status;
        return res;
    }

    static void Area<T>(WebApplication app, CoreData d, string key) where T : NResponse
    {
        Post<NRequest>(app, d, "api/appv2/get" + key, (call, r) =>
        {
            var res = Fill(d.Content[key] ?? new JObject(), call.BaseUrl).ToObject<T>();
            res.LastUpdate = d.LastUpdate;
            var c = r.CustomerID > 0 ? d.Auth(r.CustomerID, r.Token, out _) : null;
            if (c != null) res.customerInfo = Info(c);
            return res;
        });
    }

    /// <summary>Maps a POST that reads TReq (Newtonsoft) and always answers 200 with JSON; errors go into the body.</summary>
    static void Post<TReq>(WebApplication app, CoreData d, string path, Func<Call, TReq, object> handle) where TReq : class, new()
    {
        app.MapPost("/" + path, async (HttpContext http) =>
        {
            string body;
            using (var reader = new StreamReader(http.Request.Body)) body = await reader.ReadToEndAsync();
            var call = new Call { BaseUrl = http.Request.Scheme + "://" + http.Request.Host + "/" };
            TReq req = null;
            try { req = JsonConvert.DeserializeObject<TReq>(body); } catch (JsonException) { }
            bool bad = req == null;
            req ??= new TReq();
            call.Customer = (req as NRequest)?.CustomerID ?? (req as OARequest)?.CustomerID;

            object res;
            try { lock (d.Gate) res = handle(call, req); }
            catch (Exception e)
            {
                Console.WriteLine("    " + e.GetType().Name + ": " + e.Message);
                res = Fail(req, "error", "Unbekannter Fehler");
            }
            if (bad)
            {
                if (res is NResponse n) n.errors = Err("request", "Ungültige Anfrage");
                else if (res is OAResponse o) o.Errors = Err("request", "Ungültige Anfrage");
            }

            Log(d, "POST", http.Request.Path.Value.TrimStart('/'), call.Customer, Outcome(res, call.Note));
            http.Response.StatusCode = 200;
            http.Response.ContentType = "application/json; charset=utf-8";
            await http.Response.WriteAsync(JsonConvert.SerializeObject(res));
        });
    }

    static object Fail(object req, string key, string msg) =>
        req is OARequest ? new ResQRCode { Errors = Err(key, msg) } : new NResponse { errors = Err(key, msg) };

    static string Outcome(object res, string note)
    {
        var errors = (res as NResponse)?.errors ?? (res as OAResponse)?.Errors;
        if (errors != null) return "Fehler " + string.Join(", ", errors.Select(e => e.Key + "=" + e.Value));
        return "ok" + (note == null ? "" : ": " + note);
    }

    static void Log(CoreData d, string method, string path, long? customer, string outcome)
    {
        string line = $"{method} {path} Kunde={(customer?.ToString() ?? "-")} -> {outcome}";
        lock (d.Printed) d.Printed.Add(line);
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}");
    }

    /// <summary>The lines this server has printed for its calls so far (without their time).</summary>
    public static List<string> Printed(WebApplication app) => ((CoreData)((IApplicationBuilder)app).Properties["data"]).Printed;

    static Dictionary<string, string> Err(string key, string msg) => new Dictionary<string, string> { { key, msg } };

    static DatCustomer Info(Customer c) => new DatCustomer
    {
        CustomerID = c.CustomerID,
        Token = c.Token,
        Firstname = c.Firstname,
        Points = c.Points,
        DevMode = c.DevMode,
        AppStreamLastUpdate = c.AppStreamLastUpdate
    };

    /// <summary>A copy of the token with "{CoreUrl}" replaced by the server's base URL in every string.</summary>
    static JToken Fill(JToken t, string baseUrl)
    {
        var copy = t.DeepClone();
        var values = copy is JContainer c ? c.DescendantsAndSelf() : new[] { copy };
        foreach (var v in values.OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            v.Value = ((string)v.Value).Replace("{CoreUrl}", baseUrl);
        return copy;
    }

    sealed class Call
    {
        public string BaseUrl;
        public long? Customer;
        public string Note;
    }

    sealed class Customer
    {
        public long CustomerID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Firstname { get; set; }
        public long Points { get; set; }
        public int DevMode { get; set; }
        public DateTime? AppStreamLastUpdate { get; set; }
        public int Push { get; set; }
        public int Newsletter { get; set; }
        public string Token { get; set; }
    }

    sealed class QrCode
    {
        public string Code { get; set; }
        public long Points { get; set; }
        public string RedirectToUrl { get; set; }
        public bool Used { get; set; }
    }

    sealed class CheckinOption
    {
        public string OptionKey { get; set; }
        public long Points { get; set; }
        public long RepeatTicks { get; set; }
    }

    /// <summary>The data file's content plus the state that changes while the server runs (tokens, points, switches, used codes, check-ins).</summary>
    sealed class CoreData
    {
        public readonly object Gate = new object();
        public JObject Content;
        public DateTime LastUpdate;
        public string FilesDir;
        public List<string> PageKeys;
        public List<Customer> Customers;
        public List<QrCode> QrCodes;
        public List<CheckinOption> Options;
        public Dictionary<string, DateTime> NextCheckin = new Dictionary<string, DateTime>();
        public List<string> Printed = new List<string>();

        public static CoreData Load(string dir)
        {
            string file = Path.Combine(dir, "data.json");
            JObject content;
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                content = JObject.Load(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            return new CoreData
            {
                Content = content,
                LastUpdate = File.GetLastWriteTime(file),
                FilesDir = Path.GetFullPath(Path.Combine(dir, "files")),
                PageKeys = (content["pages"] as JObject)?.Properties().Select(p => p.Name).Where(n => n.EndsWith(".offline")).ToList() ?? new List<string>(),
                Customers = content["customers"]?.ToObject<List<Customer>>() ?? new List<Customer>(),
                QrCodes = content["qrcodes"]?.ToObject<List<QrCode>>() ?? new List<QrCode>(),
                Options = content["checkinoptions"]?.ToObject<List<CheckinOption>>() ?? new List<CheckinOption>()
            };
        }

        /// <summary>The customer whose ID and (non-empty) token match, else null with a German error.</summary>
        public Customer Auth(long? id, string token, out IDictionary<string, string> errors)
        {
            errors = null;
            if (id == null || id <= 0)
            {
                errors = new Dictionary<string, string> { { "login", "Bitte einloggen!" } };
                return null;
            }
            var c = Customers.Find(x => x.CustomerID == id && !string.IsNullOrEmpty(x.Token) && x.Token == token);
            if (c == null) errors = new Dictionary<string, string> { { "token", "Sitzung abgelaufen, bitte neu einloggen" } };
            return c;
        }
    }
}
