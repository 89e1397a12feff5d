// Stand-in for the PaperCut web print server (GET /kszapi, the user's print-queue URL) and for the
// driver download host (GET /papercut/{file}), for runs and tests on a machine that reaches neither.
// It listens on 127.0.0.1 at the port given as the first argument (9180 when none); the program
// finds it through the environment variable PAPERCUT_SERVER.
using System.Net;
using System.Text;

var port = args.Length > 0 ? int.Parse(args[0]) : 9180;
var users = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "users.txt")).ToHashSet();
var filesFolder = Path.Combine(AppContext.BaseDirectory, "files");

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"PaperCut stand-in listening on http://127.0.0.1:{port}/");

while (true)
{
    var context = await listener.GetContextAsync();
    var request = context.Request;
    var response = context.Response;
    var path = Uri.UnescapeDataString(request.Url!.AbsolutePath);
    byte[] body = [];

    if (path == "/kszapi")
    {
        if (users.Contains(BasicCredentials(request.Headers["Authorization"]) ?? string.Empty))
        {
            response.ContentType = "text/plain";
            body = Encoding.UTF8.GetBytes($"http://{request.QueryString["serverName"]}/printers/{request.QueryString["printerName"]}");
        }
        else
        {
            response.StatusCode = 401;
        }
    }
    else if (path.StartsWith("/papercut/") && File.Exists(Path.Combine(filesFolder, Path.GetFileName(path))))
    {
        body = File.ReadAllBytes(Path.Combine(filesFolder, Path.GetFileName(path)));
    }
    else
    {
        response.StatusCode = 404;
    }

    response.OutputStream.Write(body);
    response.Close();
}

// "Basic base64(user:password)" gives "user:password"; anything else gives null.
static string? BasicCredentials(string? authorization)
{
    if (authorization is null || !authorization.StartsWith("Basic "))
    {
        return null;
    }

    try
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(authorization["Basic ".Length..]));
    }
    catch (FormatException)
    {
        return null;
    }
}
