// Stand-in for the real parent application and its web service: it serves the keyword filter
// app, the parent page (wwwroot/parent.html) and the endpoint that DBContentServiceImp posts to,
// which filters the items of data.json.
using KeywordFilterBlazor;
using Renmevik.ViewModel.KeywordFilter;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var app = builder.Build();

var items = System.Text.Json.JsonSerializer.Deserialize<Item[]>(
    File.ReadAllText(Path.Combine(builder.Environment.ContentRootPath, "data.json")),
    new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web))!;

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

// Keeps the items of the request's collection and kind whose keywords satisfy the logic:
// Or needs any of the keywords, And and DrillDown need all of them.
app.MapPost("/api/keywordfilter", (KeywordFilterRequest request) =>
{
    if (request.Token == Guid.Empty)
        return Results.Unauthorized();
    var keywords = request.Keywords ?? [];
    bool any = request.Logic == (ushort)IKeywordFilterService.LogicEnum.Or;
    return Results.Ok(items
        .Where(item => item.CollectionId == request.CollectionId && item.IsSegment == request.ForSegment
            && (any ? keywords.Any(item.Keywords.Contains) : keywords.All(item.Keywords.Contains)))
        .Select(item => new TWSData { MatchName = item.Name, MatchId = item.Id })
        .ToArray());
});

app.MapFallbackToFile("index.html");
app.Run();

record Item(long Id, string Name, long CollectionId, bool IsSegment, string[] Keywords);
