using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace GarvoVio.Helpers;

/// <summary>
/// Client of the user's Google Apps Script web app: it sends text, source and target, and the
/// body of the answer is the translation.
/// </summary>
public class GASTranslate(string url)
{
    private static readonly HttpClient client = new();

    public string source { get; set; } = "";

    public string target { get; set; } = "";

    private Dictionary<string, string> Fields(string text) => new()
    {
        ["text"] = text,
        ["source"] = source,
        ["target"] = target,
    };

    /// <summary>GET url?text=…&amp;source=…&amp;target=…</summary>
    public async Task<string> Get(string text)
    {
        var query = string.Join("&", Fields(text).Select(field => field.Key + "=" + Uri.EscapeDataString(field.Value)));
        return await Answer(await client.GetAsync(url + "?" + query));
    }

    /// <summary>POST the same fields form-encoded.</summary>
    public async Task<string> Post(string text)
    {
        using var content = new FormUrlEncodedContent(Fields(text));
        return await Answer(await client.PostAsync(url, content));
    }

    private static async Task<string> Answer(HttpResponseMessage response)
    {
        using (response)
        {
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
