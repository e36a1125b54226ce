// Stand-in for the Seldenor web services (user service, licence service, GPS data service) and Google's
// geocoding call: answers the addresses SeldenorUriBuilder and ApiService build, from SeldenorData.json.
// Start: dotnet run --project stubs/SeldenorServer -- --urls http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var inv = CultureInfo.InvariantCulture;
const string DateTimeFormat = "dd.MM.yyyy HH:mm:ss";
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SeldenorData.json")),
    new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
var outOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var app = WebApplication.Create(args);

IResult J(object o) => Results.Json(o, outOptions);
string Q(HttpRequest r, string key) => r.Query[key].ToString();
string Str(JsonElement e, string key) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) ? v.ToString() : null;
JsonElement Body(HttpRequest r) => JsonDocument.Parse(Q(r, "json") is { Length: > 0 } s ? s : "{}").RootElement;
(Company, User) Auth(string login, string password)
{
    foreach (var c in data.Companies)
        foreach (var u in c.Users)
            if (string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase) && u.Password == password) return (c, u);
    return (null, null);
}
object Denied() => new { StatusCode = 401, StatusMessage = "Invalid user name or password." };
string Ago(int minutes) => DateTime.Now.AddMinutes(-minutes).ToString("dd.MM.yyyy HH:mm", inv);
Place Nearest(double[] p) => data.Addresses.OrderBy(a => Km(p, new[] { a.Lat, a.Lng })).First();
Site SiteAt(double[] p) => data.Sites.FirstOrDefault(s => Inside(s.Polygon, p));
string Hm(double hours) { var m = (int)Math.Round(hours * 60); return $"{m / 60}:{m % 60:00}"; }

// User service (base address: SELDENOR_SERVICE_URL)
app.MapPost("/user/login", (JsonElement body, HttpRequest r) =>
{
    var (c, u) = Auth(Str(body, "login"), Str(body, "password"));
    if (u == null) return J(new { result = "Login or password is wrong.", isSuccess = false, data = (object)null });
    return J(new
    {
        result = "OK", isSuccess = true,
        data = new
        {
            prename = u.Prename, name = u.Name, username = u.Login, adrNr = c.AdrNr, guid = new[] { u.Guid },
            dblibWebSrvcURI = $"{r.Scheme}://{r.Host}{r.PathBase}",
            domains = u.Domains.Keys.Select(d => new { name = d })
        }
    });
});

app.MapPost("/user/passwordlost", (JsonElement body) =>
{
    var key = Str(body, "userName_or_email");
    var known = data.Companies.SelectMany(c => c.Users).Any(u =>
        string.Equals(u.Login, key, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Email, key, StringComparison.OrdinalIgnoreCase));
    return J(known
        ? new { result = "A new password has been sent to the user's e-mail address.", isSuccess = true }
        : new { result = $"No user with the login or e-mail address '{key}' is known.", isSuccess = false });
});

app.MapGet("/user/setting", (HttpRequest r) =>
{
    var (c, u) = Auth(Q(r, "username"), Q(r, "password"));
    string error = u == null || c.AdrNr.ToString(inv) != Q(r, "kundenNr") ? "Invalid user name or password."
        : Q(r, "setting") != "Usergroup" ? $"Unknown setting '{Q(r, "setting")}'."
        : !u.Domains.ContainsKey(Q(r, "domain")) ? $"No access to domain '{Q(r, "domain")}'." : null;
    if (error != null) return J(new { data = (object)null, isSuccess = false, errorMessage = error });
    var domain = Q(r, "domain");
    return J(new
    {
        data = new { valueText = u.Domains[domain], valueArray = c.Domains.First(d => d.Name == domain).Usergroups },
        isSuccess = true, errorMessage = (string)null
    });
});

// Licence service: ALWAYS refuses. A known user gets an empty app list, anyone else no data.
app.MapGet("/license/info", (HttpRequest r) =>
{
    var known = data.Companies.Any(c => c.AdrNr.ToString(inv) == Q(r, "kundenNr")
                                        && c.Users.Any(u => u.Guid.ToString() == Q(r, "userGuid").ToLowerInvariant()));
    return J(new { data = known ? new { ignoreAppLicenses = false, appIds = Array.Empty<object>() } : null });
});

// GPS data service (base address: the login answer's dblibWebSrvcURI)
app.MapGet("/positiondatamobile", (HttpRequest r) =>
{
    var p = Body(r);
    string kundenNr = Str(p, "KundenNr"), domain = Str(p, "Domain") ?? "", usergroup = Str(p, "Usergroup");
    var (c, u) = Auth(Q(r, "username"), Q(r, "password"));
    if (u == null) return J(Denied());
    if (c.AdrNr.ToString(inv) != kundenNr || !u.Domains.TryGetValue(domain, out var own) || own != usergroup)
        return J(new { StatusCode = 403, StatusMessage = $"No access to customer {kundenNr}, domain '{domain}', usergroup '{usergroup}'." });

    var trackers = data.Trackers.Where(t => t.AdrNr == c.AdrNr && t.Domain == domain && t.Usergroups.Contains(usergroup)).ToList();
    var sites = data.Sites.Where(s => s.AdrNr == c.AdrNr && s.Domain == domain).ToList();
    object Icons(List<Icon> icons) => icons.Select((i, n) => new { id = i.Id, img = i.Img, sort = n + 1, text = i.Text });
    return J(new
    {
        StatusCode = 0, StatusMessage = "OK",
        PositionDataMobile = new
        {
            constructionsites = sites.Select(s => new
            {
                AuftrNr = s.AuftrNr, Bezeichnung = s.Name, Domain = s.Domain, GuidPro = s.Id, ID = s.Id.ToString(),
                KundenNr = s.AdrNr.ToString(inv), NichtVerrechnen = false, Priority = 1,
                Polygons = new[] { new { ID = s.Id, Points = s.Polygon.Select(q => new { Latitude = q[0], Longitude = q[1] }) } },
                TrackersOnConstructionSite = trackers.Where(t => Inside(s.Polygon, new[] { t.Lat, t.Lng })).Select(t => new
                    { Bezeichnung = t.Name, ID_Tracker = t.Id, INR = t.Inr, LastRefresh = Ago(t.Ago), Status = t.Status })
            }),
            icons = Icons(data.Icons),
            mapviews = data.MapViews.Where(m => m.AdrNr == c.AdrNr && m.Domain == domain).Select(m => new
                { Bezeichnung = m.Name, Domain = m.Domain, ID = m.Id, KundenNr = m.AdrNr.ToString(inv), Latitude = m.Lat, Longitude = m.Lng, Zoom = m.Zoom }),
            markers = trackers.Select(t =>
            {
                var site = sites.FirstOrDefault(s => Inside(s.Polygon, new[] { t.Lat, t.Lng }));
                var info = $"{t.Group}, {Ago(t.Ago)}";
                return new
                {
                    ID = t.Id, ID_Tracker = t.Id, INR = t.Inr, Bezeichnung = t.Name, Latitude = t.Lat, Longitude = t.Lng,
                    Time = Ago(t.Ago), Status = t.Status, iconID = t.Icon, Gruppe = t.Group, Fahrzeug = t.Vehicle,
                    SerialNumber = t.Serial, GPSSystemName = t.System, IsCurrentPosition = true,
                    ConstructionSite = site?.Name, ID_ConstructionSite = site?.Id.ToString(), InfoText = info,
                    info = new { title = $"{t.Inr} {t.Name}", content = info }
                };
            }),
            markersgruppen = c.Groups,
            statusicons = Str(p, "ShowStatusIcons") == "True" ? Icons(data.StatusIcons) : null
        }
    });
});

app.MapGet("/trackerauslastung", (HttpRequest r) =>
{
    var (c, u) = Auth(Q(r, "username"), Q(r, "password"));
    if (u == null) return J(Denied());
    var tracker = data.Trackers.FirstOrDefault(t => t.Id.ToString() == Str(Body(r), "ID_Tracker")?.ToLowerInvariant()
                                                    && t.AdrNr == c.AdrNr && u.Domains.ContainsKey(t.Domain));
    if (tracker == null) return J(new { StatusCode = 404, StatusMessage = "Unknown tracker." });
    var first = DateTime.Today.AddDays(1 - tracker.Usage.Length);
    return J(new
    {
        StatusCode = 0, StatusMessage = "OK",
        Auslastungen = tracker.Usage.Select((hours, i) => new
            { Datum = first.AddDays(i).ToString("dd.MM.yyyy", inv), DatumShort = first.AddDays(i).ToString("dd.MM.", inv), Menge = hours })
    });
});

app.MapGet("/addressresolver", (HttpRequest r) =>
{
    if (Auth(Q(r, "username"), Q(r, "password")).Item2 == null) return J(Denied());
    var a = Nearest(new[] { double.Parse(Q(r, "latitude"), inv), double.Parse(Q(r, "longitude"), inv) });
    return J(new { StatusCode = 0, StatusMessage = "OK", Address = new { Address = a.Address, Zip = a.Zip, City = a.City } });
});

// Trips of one tracker from StartDate up to (not including) EndDate. Driving mode (0): drive -> Driving (2),
// work/stay -> Staying (0); Working mode (1): drive/work -> Working (1), stay -> Staying. A Driving/Working
// segment shorter than MinDurationForTripInMinutes counts as staying; neighbours of one type are joined.
app.MapGet("/trips", (HttpRequest r) =>
{
    var p = Body(r);
    var tracker = data.Trackers.FirstOrDefault(t => t.Id.ToString() == Str(p, "ID_Tracker")?.ToLowerInvariant());
    if (tracker == null) return J(new { StatusCode = 404, StatusMessage = "Unknown tracker." });
    var start = DateTime.ParseExact(Str(p, "StartDate"), "dd.MM.yyyy", inv);
    var end = DateTime.ParseExact(Str(p, "EndDate"), "dd.MM.yyyy", inv);
    var driving = Str(p, "CalculationMode") == "0";
    var minMinutes = int.Parse(Str(p, "MinDurationForTripInMinutes") ?? "0", inv);
    var legs = new List<Leg>();
    for (var day = start; day < end || day == start; day = day.AddDays(1))
    {
        var trip = data.Trips.FirstOrDefault(t => t.Tracker == tracker.Id && t.Day == (day - DateTime.Today).Days);
        if (trip == null) continue;
        var at = day + TimeSpan.Parse(trip.Start, inv);
        double[] last = null;
        double bat = 100;
        foreach (var s in trip.Segs)
        {
            var type = s.K == "stay" || s.Min < minMinutes ? 0 : !driving ? 1 : s.K == "drive" ? 2 : 0;
            var pos = s.Pos ?? new[] { last };
            var points = pos.Select((q, i) => (q, at.AddMinutes(pos.Length > 1 ? s.Min * i / (pos.Length - 1.0) : 0))).ToList();
            var prev = legs.LastOrDefault();
            if (prev != null && prev.Type == type && prev.To == at) { prev.Points.AddRange(points); prev.To = at.AddMinutes(s.Min); }
            else legs.Add(prev = new Leg { Type = type, From = at, To = at.AddMinutes(s.Min), Points = points, BatStart = bat });
            prev.BatEnd = bat = s.Bat ?? bat;
            last = pos[^1];
            at = at.AddMinutes(s.Min);
        }
    }

    var trips = legs.Select(l =>
    {
        var hours = (l.To - l.From).TotalHours;
        var km = l.Points.Zip(l.Points.Skip(1), (a, b) => Km(a.Item1, b.Item1)).Sum();
        var run = l.Type == 0 ? 0 : hours;
        return new
        {
            Address = Str(p, "LoadAddresses") == "True" ? Nearest(l.Points[0].Item1).Text : null,
            BatteryPowerStart = l.BatStart, BatteryPowerEnd = l.BatEnd, Distance = Math.Round(km, 2),
            DurationInHours = hours, DurationString = Hm(hours), RunTimeInHours = run, RunTimeString = Hm(run),
            StartDateTimeString = l.From.ToString(DateTimeFormat, inv), EndDateTimeString = l.To.ToString(DateTimeFormat, inv),
            Speed = hours > 0 ? Math.Round(km / hours, 1) : 0, TripType = l.Type,
            Positions = l.Points.Select(q => new
                { ID_ConstructionSite = SiteAt(q.Item1)?.Id, Latitude = q.Item1[0], Longitude = q.Item1[1], Time = q.Item2.ToString(DateTimeFormat, inv) })
        };
    }).ToList();
    double Hours(int type) => trips.Where(t => t.TripType == type).Sum(t => t.DurationInHours);
    return J(new
    {
        StatusCode = 0, StatusMessage = "OK", Trips = trips,
        Summary = new
        {
            BatteryPowerEnd = trips.LastOrDefault()?.BatteryPowerEnd ?? 0, Distance = Math.Round(trips.Sum(t => t.Distance), 2),
            DrivingDurationInHours = Hours(2), DrivingDurationString = Hm(Hours(2)),
            StayingDurationInHours = Hours(0), StayingDurationString = Hm(Hours(0)),
            WorkingDurationInHours = Hours(1).ToString("0.00", inv), WorkingDurationString = Hm(Hours(1)),
            RunTimeInHours = Hours(1) + Hours(2), RunTimeString = Hm(Hours(1) + Hours(2))
        }
    });
});

// Google's geocoding call (address: GOOGLE_GEOCODING_URL): known addresses whose text contains the typed text.
app.MapGet("/geocode/json", (HttpRequest r) =>
{
    // Any key parameter is ignored, and each result carries only formatted_address and
    // geometry.location. Google's geocoding answers REQUEST_DENIED without a valid key and also
    // returns address_components, place_id and types for each result.
    var text = Q(r, "address").Trim();
    if (text.Length == 0)
        return J(new { results = Array.Empty<object>(), status = "INVALID_REQUEST", error_message = "Invalid request. Missing the 'address' parameter." });
    var results = data.Addresses.Where(a => a.Text.Contains(text, StringComparison.OrdinalIgnoreCase))
        .Select(a => new { formatted_address = a.Text, geometry = new { location = new { lat = a.Lat, lng = a.Lng } } }).ToList();
    return J(new { results, status = results.Count > 0 ? "OK" : "ZERO_RESULTS" });
});

app.Run();

static double Km(double[] a, double[] b)
{
    var rad = Math.PI / 180;
    var x = Math.Sin((b[0] - a[0]) * rad / 2);
    var y = Math.Sin((b[1] - a[1]) * rad / 2);
    return 12742 * Math.Asin(Math.Sqrt(x * x + Math.Cos(a[0] * rad) * Math.Cos(b[0] * rad) * y * y));
}

static bool Inside(double[][] polygon, double[] p)
{
    var inside = false;
    for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        if ((polygon[i][0] > p[0]) != (polygon[j][0] > p[0])
            && p[1] < (polygon[j][1] - polygon[i][1]) * (p[0] - polygon[i][0]) / (polygon[j][0] - polygon[i][0]) + polygon[i][1])
            inside = !inside;
    return inside;
}

record Data(List<Company> Companies, List<Icon> StatusIcons, List<Icon> Icons, List<Tracker> Trackers, List<Site> Sites,
            List<MapView> MapViews, List<TripDay> Trips, List<Place> Addresses);
record Company(int AdrNr, string Name, List<DomainGroups> Domains, string[] Groups, List<User> Users);
record DomainGroups(string Name, string[] Usergroups);
record User(string Login, string Password, string Email, string Prename, string Name, Guid Guid, Dictionary<string, string> Domains);
record Icon(int Id, string Text, string Img);
record Tracker(Guid Id, int AdrNr, string Domain, string[] Usergroups, string Inr, string Name, string Group, bool Vehicle,
               int Status, int Icon, string Serial, string System, double Lat, double Lng, int Ago, double[] Usage);
record Site(Guid Id, int AdrNr, string Domain, string AuftrNr, string Name, double[][] Polygon);
record MapView(string Id, int AdrNr, string Domain, string Name, double Lat, double Lng, int Zoom);
record TripDay(Guid Tracker, int Day, string Start, List<Segment> Segs);
record Segment(string K, int Min, double[][] Pos, double? Bat);
record Place(string Address, string Zip, string City, double Lat, double Lng) { public string Text => $"{Address}, {Zip} {City}"; }
class Leg { public int Type; public DateTime From, To; public List<(double[], DateTime)> Points; public double BatStart, BatEnd; }
