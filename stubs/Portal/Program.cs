// Stand-in for the state's Medicaid claims portal, which can't be reached from here. It serves
// only what WebEcs's jobs reach, with the URLs, element ids, link texts, titles and messages of
// src/WebScript.ini. Start: Portal --urls http://127.0.0.1:PORT DATAFOLDER, where DATAFOLDER holds
// users.txt (name|password|provider ids|expired yes/no), reports/ (the report type is the file's
// extension, its date the last write date) and uploads/ (what was received, listed in
// received.txt as tracking number|provider|type|file). --SearchDelay MS before DATAFOLDER holds
// each report search's answer back that many milliseconds, as a slow portal does.
using System.Net;

string sData = Path.GetFullPath(args[^1]);
string sUsersFile = Path.Combine(sData, "users.txt");
string sUploads = Path.Combine(sData, "uploads");
Dictionary<string, string> htSessions = new Dictionary<string, string>();
object oLock = new object();

WebApplication app = WebApplication.CreateBuilder(args[..^1]).Build();

string[] FindUser(string sName) =>
    File.ReadAllLines(sUsersFile).Select(l => l.Split('|')).FirstOrDefault(u => u.Length == 4 && u[0] == sName);

string[] SessionUser(HttpContext ctx) {
    lock (oLock) {
        return ctx.Request.Cookies.TryGetValue("session", out string sToken) && htSessions.TryGetValue(sToken, out string sName) ? FindUser(sName) : null;
    }
}

void StartSession(HttpContext ctx, string sName) {
    string sToken = Guid.NewGuid().ToString("N");
    lock (oLock) {
        htSessions[sToken] = sName;
    }
    ctx.Response.Cookies.Append("session", sToken);
}

IResult Page(string sTitle, string sBody, bool bMenu) {
    string sMenu = bMenu ? "<div><a href=\"/claims\">Manage Claims &amp; Payments</a> <a href=\"/batch\">Batch Process Claims</a> " +
        "<a href=\"/upload\">Upload Batch Files</a> <a href=\"/download\">Download Responses</a> <a href=\"/logout\">Log Out</a></div>" : "";
    return Results.Content("<html><head><title>" + WebUtility.HtmlEncode(sTitle) + "</title></head><body>" + sMenu + "<h2>" +
        WebUtility.HtmlEncode(sTitle) + "</h2>" + sBody + "</body></html>", "text/html");
}

string Box(int iLeft, int iTop, int iWidth, int iHeight) =>
    "style=\"position:absolute;left:" + iLeft + "px;top:" + iTop + "px;width:" + iWidth + "px;height:" + iHeight + "px\"";

string Select(string sId, IEnumerable<string> asValues, string sSelected) =>
    "<select id=\"" + sId + "\" name=\"" + sId + "\" " + Box(300, sId.EndsWith("Type") ? 240 : 200, 200, 22) + ">" +
    string.Concat(asValues.Select(v => "<option value=\"" + WebUtility.HtmlEncode(v) + "\"" + (v == sSelected ? " selected" : "") + ">" +
        WebUtility.HtmlEncode(v) + "</option>")) + "</select>";

string Input(string sId, string sType, int iTop, string sValue) =>
    "<input type=\"" + sType + "\" id=\"" + sId + "\" name=\"" + sId + "\" value=\"" + WebUtility.HtmlEncode(sValue) + "\" " + Box(300, iTop, 200, 22) + ">";

string Label(string sText, int iTop) => "<span " + Box(150, iTop, 140, 22) + ">" + sText + "</span>";

// The login button covers client point (550,285), where WebViewer clicks at 96 DPI.
IResult LoginPage(HttpContext ctx, string sMessage) =>
    Page(ctx.Request.Path.StartsWithSegments("/test") ? "Provider Login (Testing)" : "Provider Login",
        "<p>" + sMessage + "</p><form method=\"post\">" + Label("User name", 200) + Input("username", "text", 200, "") +
        Label("Password", 240) + Input("password", "password", 240, "") +
        "<input type=\"submit\" id=\"login\" name=\"login\" value=\"Log In\" " + Box(500, 270, 100, 30) + "></form>", false);

async Task<IResult> Login(HttpContext ctx) {
    IFormCollection form = await ctx.Request.ReadFormAsync();
    string[] user = FindUser(form["username"]);
    if (form["username"] == "") {
        return LoginPage(ctx, "User name is required");
    } else if (form["password"] == "") {
        return LoginPage(ctx, "Password is required");
    } else if (user == null || user[1] != form["password"]) {
        return LoginPage(ctx, "The user name or password is incorrect");
    } else if (user[3] == "yes") {
        // The change button sits at the bottom of the page.
        return Page("Change Password", "<p>Your password has expired. Enter a new one.</p><form method=\"post\" action=\"/password\">" +
            "<input type=\"hidden\" name=\"username\" value=\"" + WebUtility.HtmlEncode(user[0]) + "\">" +
            Label("Current password", 200) + Input("currentPassword", "password", 200, "") + Label("New password", 240) +
            Input("newPassword", "password", 240, "") + Label("Confirm password", 280) + Input("confirmPassword", "password", 280, "") +
            "<input type=\"submit\" id=\"changePassword\" name=\"changePassword\" value=\"Change\" " + Box(500, 900, 100, 30) + "></form>", false);
    }
    StartSession(ctx, user[0]);
    return Results.Redirect("/home");
}

app.MapGet("/login", (HttpContext ctx) => LoginPage(ctx, ""));
app.MapGet("/test/login", (HttpContext ctx) => LoginPage(ctx, ""));
app.MapPost("/login", (Delegate)Login);
app.MapPost("/test/login", (Delegate)Login);

app.MapPost("/password", async (HttpContext ctx) => {
    IFormCollection form = await ctx.Request.ReadFormAsync();
    string[] user = FindUser(form["username"]);
    if (user == null || user[1] != form["currentPassword"] || form["newPassword"] == "" || form["newPassword"] != form["confirmPassword"]) {
        return Page("Change Password", "<p>The password could not be changed</p>", false);
    }
    lock (oLock) {
        File.WriteAllLines(sUsersFile, File.ReadAllLines(sUsersFile)
            .Select(l => l.Split('|')[0] == user[0] ? user[0] + "|" + form["newPassword"] + "|" + user[2] + "|no" : l));
    }
    StartSession(ctx, user[0]);
    return Page("Provider Home", "<p>Your password has been changed.</p>", true);
});

app.MapGet("/logout", (HttpContext ctx) => {
    lock (oLock) {
        htSessions.Remove(ctx.Request.Cookies["session"] ?? "");
    }
    return Results.Redirect("/login");
});

// Every other page needs a logged-in session.
app.Use(async (HttpContext ctx, Func<Task> next) => {
    if (SessionUser(ctx) == null && !ctx.Request.Path.Value.EndsWith("login") && ctx.Request.Path != "/password" && ctx.Request.Path != "/logout") {
        ctx.Response.Redirect("/login");
        return;
    }
    await next();
});

app.MapGet("/home", (HttpContext ctx) => Page("Provider Home", "<p>Welcome, " + WebUtility.HtmlEncode(SessionUser(ctx)[0]) + ".</p>", true));
app.MapGet("/claims", () => Page("Manage Claims & Payments", "<p>Claims and payments.</p>", true));
app.MapGet("/batch", () => Page("Batch Process Claims", "<p>Upload batch claim files or download their responses.</p>", true));

// The upload button covers (700,510); nothing clickable covers (700,445).
app.MapGet("/upload", (HttpContext ctx) => Page("Upload Batch Files", "<form method=\"post\" enctype=\"multipart/form-data\">" +
    Label("Provider", 200) + Select("uploadProvider", SessionUser(ctx)[2].Split(','), "") +
    Label("Transaction type", 240) + Select("uploadType", new[] { "837P Test", "837P" }, "") +
    Label("File", 280) + Input("uploadFile", "file", 280, "") +
    "<input type=\"submit\" id=\"uploadButton\" name=\"uploadButton\" value=\"Upload\" " + Box(650, 495, 120, 30) + "></form>", true));

app.MapPost("/upload", async (HttpContext ctx) => {
    IFormCollection form = await ctx.Request.ReadFormAsync();
    IFormFile file = form.Files["uploadFile"];
    if (file == null || file.Length == 0) {
        return Page("Upload Batch Files", "<p>Choose a file to upload.</p>", true);
    }
    string sFileName = Path.GetFileName(file.FileName);
    string sTracking;
    lock (oLock) {
        Directory.CreateDirectory(sUploads);
        string sList = Path.Combine(sUploads, "received.txt");
        sTracking = (100001 + (File.Exists(sList) ? File.ReadAllLines(sList).Length : 0)).ToString();
        using (FileStream fs = File.Create(Path.Combine(sUploads, sTracking + "-" + sFileName))) {
            file.CopyTo(fs);
        }
        File.AppendAllLines(sList, new[] { sTracking + "|" + form["uploadProvider"] + "|" + form["uploadType"] + "|" + sFileName });
    }
    return Page("Upload Batch Files", "<p>File " + WebUtility.HtmlEncode(sFileName) + " was received successfully.</p>" +
        "<p>Tracking number: <span id=\"trackingNumber\">" + sTracking + "</span></p>", true);
});

IResult DownloadPage(HttpContext ctx, string sType, string sFrom, string sTo, string sResults) => Page("Download Responses",
    "<form method=\"post\">" + Label("Provider", 200) + Select("downloadProvider", SessionUser(ctx)[2].Split(','), "") +
    Label("Transaction type", 240) + Select("downloadType", new[] { "999", "TA1", "835" }, sType) +
    Label("From (MM/dd/yyyy)", 280) + Input("fromDate", "text", 280, sFrom) + Label("To (MM/dd/yyyy)", 320) + Input("toDate", "text", 320, sTo) +
    "<input type=\"submit\" id=\"searchButton\" name=\"action\" value=\"Search\" " + Box(300, 360, 90, 26) + ">" +
    "<input type=\"submit\" id=\"clearButton\" name=\"action\" value=\"Clear\" " + Box(410, 360, 90, 26) + "></form>" + sResults, true);

DateTime Date(string sDate, DateTime dtDefault) =>
    DateTime.TryParseExact(sDate, "MM/dd/yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime dt) ? dt : dtDefault;

app.MapGet("/download", (HttpContext ctx) => DownloadPage(ctx, "", "", "", ""));

app.MapPost("/download", async (HttpContext ctx) => {
    IFormCollection form = await ctx.Request.ReadFormAsync();
    if (form["action"] != "Search") {
        return DownloadPage(ctx, "", "", "", "");
    }
    await Task.Delay(app.Configuration.GetValue("SearchDelay", 0));
    DateTime dtFrom = Date(form["fromDate"], DateTime.MinValue), dtTo = Date(form["toDate"], DateTime.MaxValue);
    IEnumerable<string> asReports = Directory.GetFiles(Path.Combine(sData, "reports"))
        .Where(f => Path.GetExtension(f).Equals("." + form["downloadType"], StringComparison.OrdinalIgnoreCase))
        .Where(f => File.GetLastWriteTime(f).Date >= dtFrom && File.GetLastWriteTime(f).Date <= dtTo)
        .Select(Path.GetFileName).OrderBy(n => n);
    string sResults = string.Concat(asReports.Select(n => "<div><a href=\"/report/" + Uri.EscapeDataString(n) + "\">" + WebUtility.HtmlEncode(n) + "</a></div>"));
    return DownloadPage(ctx, form["downloadType"], form["fromDate"], form["toDate"], "<h3>Reports</h3>" + (sResults == "" ? "<p>No reports found</p>" : sResults));
});

app.MapGet("/report/{name}", (string name) => {
    string sPath = Path.Combine(sData, "reports", Path.GetFileName(name));
    return File.Exists(sPath) ? Results.File(sPath, "application/octet-stream", Path.GetFileName(name)) : Results.NotFound();
});

app.Run();
