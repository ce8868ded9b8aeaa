/*
 * Runs GASTranslate against a local HttpListener that echoes the method, the path and the three
 * fields it decoded. The tests check that GET and POST carry text, source and target intact
 * through URL encoding, and that a refusing status throws. Each request is met by one Answer task
 * started before the call.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using GarvoVio.Helpers;

namespace GarvoVio.Tests;

public class GASTranslateTests
{
    /// <summary>A listener on a free port of this machine, standing for the web app.</summary>
    private static HttpListener Listen(out string url)
    {
        // Port 0 lets the system pick a free port, which is read back and released so HttpListener
        // can claim it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        url = $"http://127.0.0.1:{port}/exec";
        return listener;
    }

    /// <summary>Answers one request with what it received: the method and the three fields.</summary>
    private static async Task Answer(HttpListener listener, HttpStatusCode status = HttpStatusCode.OK)
    {
        var context = await listener.GetContextAsync();
        var request = context.Request;
        // A POST body and a GET query are both URL-encoded, so one parser reads either one.
        var fields = HttpUtility.ParseQueryString(request.HttpMethod == "POST"
            ? await new StreamReader(request.InputStream).ReadToEndAsync()
            : request.Url!.Query);
        var body = Encoding.UTF8.GetBytes($"{request.HttpMethod} {request.Url!.AbsolutePath} {fields["text"]}|{fields["source"]}|{fields["target"]}");
        context.Response.StatusCode = (int)status;
        await context.Response.OutputStream.WriteAsync(body);
        context.Response.Close();
    }

    [Fact]
    public async Task GetAndPost_SendTextSourceAndTargetAndReturnTheAnswer()
    {
        using var listener = Listen(out var url);
        var translation = new GASTranslate(url) { source = "en", target = "ja" };
        // The characters &, =, + and non-ASCII text check that escaping survives both the query
        // and the form body.
        const string text = "Fish & chips = 2+1? こんにちは";

        // Answer starts first so the listener is waiting, and awaiting it afterwards brings out
        // any error on the listener's side.
        var answered = Answer(listener);
        Assert.Equal($"GET /exec {text}|en|ja", await translation.Get(text));
        await answered;

        translation.target = "fr";
        answered = Answer(listener);
        Assert.Equal($"POST /exec {text}|en|fr", await translation.Post(text));
        await answered;
    }

    [Fact]
    public async Task Get_ThrowsWhenTheWebAppRefuses()
    {
        using var listener = Listen(out var url);
        var answered = Answer(listener, HttpStatusCode.BadRequest);

        // EnsureSuccessStatusCode turns the 400 into an HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => new GASTranslate(url) { source = "en", target = "ja" }.Get("Hello"));
        await answered;
    }
}
