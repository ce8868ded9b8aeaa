// Stand-in for the user's Google Apps Script web app, which can't be had here. It answers GET and
// POST on /exec with the fields GASTranslate sends (text, source, target), and its answer is made
// from them: "[ja] Hello" for target "ja". It does not translate. A missing field gets status 400.
// Start it on this machine only:  dotnet run --project stubs/GasStub --urls http://127.0.0.1:5080
var app = WebApplication.Create(args);

app.MapGet("/exec", (HttpRequest request) => Answer(request.Query["text"], request.Query["source"], request.Query["target"]));

app.MapPost("/exec", async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    return Answer(form["text"], form["source"], form["target"]);
});

app.Run();

static IResult Answer(string? text, string? source, string? target) =>
    text is null || source is null || target is null ? Results.BadRequest() : Results.Text($"[{target}] {text}");
