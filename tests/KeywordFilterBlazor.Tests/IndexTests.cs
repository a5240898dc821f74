/*
 * Drives the Index page end to end with bUnit. Each test navigates to a query string, renders
 * Index and pushes parent messages as JSON through the static dispatcher. It then checks the
 * rendered markup, the JS calls sent to the parent, the stored service state and the requests the
 * fake handler recorded. Services live in each test's own context, while the dispatcher instance
 * is static and reaches across tests.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using KeywordFilterBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Renmevik.KeywordFilterLibrary;
using Renmevik.ViewModel.KeywordFilter;
using Xunit;
using Index = KeywordFilterBlazor.Pages.Index;
using LogicEnum = Renmevik.ViewModel.KeywordFilter.IKeywordFilterService.LogicEnum;

// The parent's messages go through the one shared dispatcher, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeywordFilterBlazor.Tests;

/// <summary>
/// Each job as the parent page starts it: Index rendered with the services that Program.cs
/// registers, messages through ParentReceiverDispatcher, sends read from the JS interop.
/// </summary>
public sealed class IndexTests : IDisposable
{
    private readonly BunitContext m_ctx = new();
    private readonly FakeWebService m_web = new();

    public IndexTests()
    {
        // In loose mode, JS calls with no setup return defaults instead of failing, and they are
        // still recorded for Sent and VerifyInvoke.
        m_ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // This is a static setting, so the five-second wait for WaitForAssertion applies to every
        // context.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(5);
        m_ctx.Services.AddScoped(_ => new HttpClient(m_web) { BaseAddress = new Uri("http://localhost/") });
        // Scoped registrations give one instance per context, so the page and Service<T> see the
        // same token provider, filter service and logic store.
        m_ctx.Services.AddScoped<ISecurityTokenProvider, SecurityTokenProvider>();
        m_ctx.Services.AddScoped<IKeywordFilterWSClient, DBContentServiceImp>();
        m_ctx.Services.AddScoped<IKeywordFilterService, KeywordFilterServiceImp>();
        m_ctx.Services.AddScoped<ISelectedKeywordContext, SelectedKeywordContextImp>();
        m_ctx.Services.AddLocalization();
        m_ctx.Services.AddScoped<ILocalizer, ComponentLocalizer>();
    }

    public void Dispose() => m_ctx.Dispose();

    /// <summary>
    /// Navigating before rendering lets Index read the query as it initializes; by default that is
    /// channel 1, collection 7 and the document kind.
    /// </summary>
    private IRenderedComponent<Index> Start(string query = "?cid=1&colid=7&for=doc&lang=en")
    {
        m_ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/" + query);
        return m_ctx.Render<Index>();
    }

    /// <summary>
    /// The data is wrapped twice, as the parent does: the payload is serialized into the Data
    /// string, and the whole IframeParentCoreMsg is serialized again.
    /// </summary>
    private static Task Post(string type, object data) =>
        ParentReceiverDispatcher.Instance.DispatchMessage(JsonSerializer.Serialize(
            new IframeParentCoreMsg { Type = type, Data = JsonSerializer.Serialize(data) }));

    /// <summary>
    /// The five keywords are parallel arrays: three document keywords under Topic and Audience, and
    /// two segment keywords under Speaker.
    /// </summary>
    private static Task PostContext(int docLogic, int segLogic = 0, bool newInit = false,
        string[]? docList = null, string[]? segList = null, string[]? searchList = null) =>
        Post(JsonDataMsg.TYPE_MARK, new JsonDataMsg
        {
            JsonData = JsonSerializer.Serialize(new
            {
                navigationHeader = new[] { "Topic", "Topic", "Audience", "Speaker", "Speaker" },
                navigationKeyword = new[] { "Finance", "Health", "Age<30", "Chair", "Guest" },
                navigationIsDoc = new[] { true, true, true, false, false },
                selectedDocList = docList ?? [],
                selectedSegList = segList ?? [],
                searchList = searchList ?? [],
                documentLogic = docLogic,
                segmentLogic = segLogic,
                newInit
            })
        });

    /// <summary>
    /// The token travels as a string, so tests can also send empty and malformed values.
    /// </summary>
    private static Task PostToken(string token) => Post(SecurityTokenMsg.TYPE_MARK, new SecurityTokenMsg { MarshalledToken = token });

    /// <summary>
    /// The data of each message of that type that the app posted to its parent.
    /// </summary>
    private List<JsonElement> Sent(string type) =>
        m_ctx.JSInterop.Invocations["DF_FilterCore.sendToParent"]
            .Select(call => JsonSerializer.Deserialize<IframeParentCoreMsg>((string)call.Arguments[0]!)!)
            .Where(msg => msg.Type == type)
            .Select(msg => JsonDocument.Parse(msg.Data!).RootElement)
            .ToList();

    /// <summary>
    /// The selection of the last DFKFB_SendSelected, parsed from its inner JSON.
    /// </summary>
    private JsonElement LastSelection() =>
        JsonDocument.Parse(Sent(SendSelectedKeywordMsg.TYPE_MARK).Last().GetProperty("jsonData").GetString()!).RootElement;

    /// <summary>
    /// Reads one string array of a parsed selection, such as selectedDocList.
    /// </summary>
    private static string[] List(JsonElement selection, string name) =>
        selection.GetProperty(name).EnumerateArray().Select(e => e.GetString()!).ToArray();

    /// <summary>
    /// First throws when no button matches, which makes WaitForAssertion retry until the page has
    /// rendered it.
    /// </summary>
    private static IElement Button(IRenderedComponent<Index> cut, string text) =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text);

    /// <summary>
    /// A keyword's checkbox is found through the label holding its text.
    /// </summary>
    private static IElement Checkbox(IRenderedComponent<Index> cut, string keyword) =>
        cut.FindAll("label").First(l => l.TextContent.Trim() == keyword).QuerySelector("input")!;

    private static string[] Texts(IRenderedComponent<Index> cut, string selector) =>
        cut.FindAll(selector).Select(e => e.TextContent.Trim()).ToArray();

    /// <summary>
    /// Tests read stored state through this, such as DocLogic after a logic click.
    /// </summary>
    private T Service<T>() where T : notnull => m_ctx.Services.GetRequiredService<T>();

    [Fact]
    public void StartUp_SendsBothReadySignals_AndSetsTheKindFromTheUrl()
    {
        Start("?cid=1&colid=7&for=seg&lang=en");

        // VerifyInvoke throws unless the call was made; the older ready call carries a message
        // typed IsInitializedMsg.
        var ready = m_ctx.JSInterop.VerifyInvoke("DF_FilterCore.oldSendIsInitialized");
        Assert.Equal(IsInitializedMsg.TYPE_MARK, JsonSerializer.Deserialize<IframeParentCoreMsg>((string)ready.Arguments[0]!)!.Type);
        m_ctx.JSInterop.VerifyInvoke("DF_FilterCore.sendIsInitialized");
        Assert.True(Service<IKeywordFilterService>().ForSegment);
    }

    [Fact]
    public async Task BadMessages_AreWrittenToTheConsole_AndChangeNothing()
    {
        var cut = Start();
        await PostContext(docLogic: 0, docList: ["Finance"]);
        // The markup is captured after a valid context, so the bad messages are compared against a
        // rendered page.
        var markup = cut.Markup;
        var console = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(console);
        try
        {
            // Three bad inputs: unparsable JSON, an unknown type, and a known type with broken
            // data.
            await ParentReceiverDispatcher.Instance.DispatchMessage("{not json");
            await ParentReceiverDispatcher.Instance.DispatchMessage("""{"type":"DFKFB_Unknown","data":"{}"}""");
            await ParentReceiverDispatcher.Instance.DispatchMessage("""{"type":"DFKFB_JsonDataMsg","data":"{broken"}""");
        }
        finally
        {
            Console.SetOut(stdout);
        }

        // Splitting on the marker gives n + 1 parts for n occurrences, so exactly two of the three
        // inputs print an exception.
        Assert.Equal(2, console.ToString().Split("Exception:").Length - 1);
        Assert.Equal(markup, cut.Markup);
        Assert.Empty(Sent(SendSelectedKeywordMsg.TYPE_MARK));
    }

    [Fact]
    public async Task Context_ShowsTheKeywordsOfTheKind_OnTheTabItsLogicChooses_WithLegacyListsDecoded()
    {
        var cut = Start();
        // %3c is the percent-encoded form of <, so Age%3c30 arrives as Age<30; logic 1 opens the
        // drill-down.
        await PostContext(docLogic: 1, docList: ["Age%3c30"], searchList: ["Finance", "Age<30", "Chair"]);

        // The search list drops Health and the kind drops Chair; Age<30 is selected, so only
        // Finance is left as a keyword button, and only the Topic and Audience headers remain.
        cut.WaitForAssertion(() => Assert.Equal(["Age<30 ✕"], Texts(cut, ".kfb-remove")));
        Assert.Equal(["Finance"], Texts(cut, ".kfb-keyword"));
        Assert.Equal(["Topic", "Audience"], Texts(cut, "h4"));
        Assert.Equal(KeywordFilterView.PageEnum.documentFilter, cut.FindComponent<KeywordFilterView>().Instance.CurrentOpenedPage);
    }

    [Fact]
    public async Task LaterContext_KeepsTheTab_AndReplacesOnlyTheOpenPagesKeywords()
    {
        var cut = Start();
        await PostContext(docLogic: 0, docList: ["Finance"]);
        // The second context, with logic 1, leaves the checkbox tab open and replaces only that
        // model's selection; the drill-down model keeps Finance.
        await PostContext(docLogic: 1, docList: ["Health"]);

        var view = cut.FindComponent<KeywordFilterView>().Instance;
        Assert.Equal(KeywordFilterView.PageEnum.segmentsFilter, view.CurrentOpenedPage);
        cut.WaitForAssertion(() => Assert.True(Checkbox(cut, "Health").IsChecked()));
        Assert.False(Checkbox(cut, "Finance").IsChecked());
        Assert.Equal(["Finance"], cut.Instance.DrillDownModel.Selected);
    }

    [Fact]
    public async Task TickingAKeyword_SendsBothListsAndLogics_LegacyEncoded()
    {
        var cut = Start();
        await PostContext(docLogic: 0, segLogic: 2, segList: ["Chair"]);

        // Ticking Age<30 sends the document list encoded, the segment list from the context, and
        // the context's logics 0 and 2.
        cut.WaitForAssertion(() => Checkbox(cut, "Age<30").Change(true));
        var selection = LastSelection();
        Assert.Equal(["Age%3c30"], List(selection, "selectedDocList"));
        Assert.Equal(["Chair"], List(selection, "selectedSegList"));
        Assert.Equal(0, selection.GetProperty("documentLogic").GetInt32());
        Assert.Equal(2, selection.GetProperty("segmentLogic").GetInt32());
        // A document keyword asks for no token restore, unlike a segment keyword.
        Assert.Empty(Sent(SendRestoreTokenMsg.TYPE_MARK));

        Checkbox(cut, "Age<30").Change(false);
        Assert.Empty(List(LastSelection(), "selectedDocList"));
    }

    [Fact]
    public async Task LogicButtonAndTabs_StoreTheLogicOfTheKind_SendIt_AndThePageFollows()
    {
        var cut = Start();
        await PostContext(docLogic: 0);
        var view = cut.FindComponent<KeywordFilterView>().Instance;

        // The logic button turns Or into And; the drill-down tab then stores DrillDown, and each
        // change sends a new mode, giving 2 then 1.
        cut.WaitForAssertion(() => Button(cut, "Logic: Or").Click());
        Assert.Equal(LogicEnum.And, Service<ISelectedKeywordContext>().DocLogic);
        Assert.Equal("Logic: And", cut.Find(".kfb-logic").TextContent.Trim());

        Button(cut, "Drill down").Click();
        Assert.Equal(LogicEnum.DrillDown, Service<ISelectedKeywordContext>().DocLogic);
        Assert.Equal(KeywordFilterView.PageEnum.documentFilter, view.CurrentOpenedPage);
        Assert.Equal([2, 1], Sent(SendNewModeMsg.TYPE_MARK).Select(m => m.GetProperty("logic").GetInt32()));
    }

    [Fact]
    public async Task DrillDown_AsksTheServiceForTheSelection_AndShowsItsMatches()
    {
        var cut = Start();
        // The token is posted first so the drill-down requests carry it.
        await PostToken("11111111-2222-3333-4444-555555555555");
        await PostContext(docLogic: 1);

        // The fake answers one match per keyword, so selecting Finance and then Health gives two
        // matches.
        cut.WaitForAssertion(() => Button(cut, "Finance").Click());
        cut.WaitForAssertion(() => Assert.Equal(["match Finance"], Texts(cut, ".kfb-matches li")));
        Button(cut, "Health").Click();
        cut.WaitForAssertion(() => Assert.Equal(["match Finance", "match Health"], Texts(cut, ".kfb-matches li")));
        Assert.Equal("2 matches", cut.Find(".kfb-count").TextContent);
        var request = m_web.Requests.Last();
        // Channel and collection come from the URL, with the document kind and logic 1.
        Assert.Equal((1L, 7L, false, (ushort)1), (request.ChannelId, request.CollectionId, request.ForSegment, request.Logic));

        // The remove button drops Finance, so both the next request and the sent selection hold
        // only Health.
        Button(cut, "Finance ✕").Click();
        cut.WaitForAssertion(() => Assert.Equal(["match Health"], Texts(cut, ".kfb-matches li")));
        Assert.Equal(["Health"], List(LastSelection(), "selectedDocList"));
    }

    [Fact]
    public async Task Token_IsCarriedByLaterCalls_AndAnEmptyOrBadTokenChangesNothing()
    {
        Start();
        await PostToken("11111111-2222-3333-4444-555555555555");
        await PostToken("");
        await PostToken("not a guid");
        // Only this context asks the service, so the single request shows the empty and malformed
        // tokens were ignored.
        await PostContext(docLogic: 1);

        Assert.Equal(Guid.Parse("11111111-2222-3333-4444-555555555555"), m_web.Requests.Single().Token);
    }

    [Fact]
    public async Task ChangeKeywords_AddToOrReplaceTheOpenPagesSelection()
    {
        var cut = Start();
        // After a context with newInit, the sent selection carries documentList, segmentList and
        // target instead.
        await PostContext(docLogic: 0, newInit: true, docList: ["Finance"]);

        // Without replace, Age<30 is appended after Finance.
        await Post(ChangeKeywordMsg.TYPE_MARK, new ChangeKeywordMsg { Keywords = [["Age<30"], []], ReplaceKeywords = false });
        var selection = LastSelection();
        Assert.Equal(["Finance", "Age<30"], List(selection, "documentList"));
        Assert.Equal(0, selection.GetProperty("target").GetInt32());

        // With replace, both lists are dropped first; Health is then ticked on the open checkbox
        // page.
        await Post(ChangeKeywordMsg.TYPE_MARK, new ChangeKeywordMsg { Keywords = [["Health"], ["Guest"]], ReplaceKeywords = true });
        selection = LastSelection();
        Assert.Equal(["Health"], List(selection, "documentList"));
        Assert.Equal(["Guest"], List(selection, "segmentList"));
        cut.WaitForAssertion(() => Assert.True(Checkbox(cut, "Health").IsChecked()));
    }

    [Fact]
    public async Task ChangeKind_SwitchesTheLists_AndTheTabFollowsTheStoredLogicOfTheKind()
    {
        var cut = Start();
        await PostContext(docLogic: 1, segLogic: 0);

        // The stored segment logic is Or, so the segment keywords show as checkboxes; clicking the
        // logic button then stores And.
        await Post(ChangeKindMsg.TYPE_MARK, new ChangeKindMsg { IsForDoc = false });
        cut.WaitForAssertion(() => Assert.Equal(["Chair", "Guest"], Texts(cut, "label")));
        Button(cut, "Logic: Or").Click();

        // The document logic is 1, so the drill-down opens; the request keeps channel 1 and
        // collection 7, because a kind change leaves them alone.
        await Post(ChangeKindMsg.TYPE_MARK, new ChangeKindMsg { IsForDoc = true });
        cut.WaitForAssertion(() => Assert.Equal(["Finance", "Health", "Age<30"], Texts(cut, ".kfb-keyword")));
        Assert.Equal((1L, 7L, false), (m_web.Requests.Last().ChannelId, m_web.Requests.Last().CollectionId, m_web.Requests.Last().ForSegment));

        // And, the stored segment logic, matches neither page: the drill-down stays, with segment keywords.
        await Post(ChangeKindMsg.TYPE_MARK, new ChangeKindMsg { IsForDoc = false });
        cut.WaitForAssertion(() => Assert.Equal(["Chair", "Guest"], Texts(cut, ".kfb-keyword")));
        Assert.True(m_web.Requests.Last().ForSegment);
    }

    [Fact]
    public async Task PoolId_SetsTheChannelId()
    {
        var cut = Start();
        // PoolId becomes the page's ChannelId.
        await Post(ChannelIdMsg.TYPE_MARK, new ChannelIdMsg { PoolId = 42 });

        Assert.Equal(42, cut.Instance.ChannelId);
    }

    [Fact]
    public async Task SelectingSegmentKeywords_AsksTheParentToRestoreTheToken()
    {
        var cut = Start("?cid=1&colid=7&for=seg");
        await PostContext(docLogic: 1, segLogic: 0);

        // Ticking a segment keyword sends exactly one restore-token request.
        cut.WaitForAssertion(() => Checkbox(cut, "Chair").Change(true));
        Assert.Single(Sent(SendRestoreTokenMsg.TYPE_MARK));
    }

    [Fact]
    public async Task FrenchCulture_ShowsTheFrenchText()
    {
        var culture = CultureInfo.CurrentUICulture;
        // The culture is restored in finally, so a failed assertion cannot leave French for the
        // next test.
        CultureInfo.CurrentUICulture = new CultureInfo("fr");
        try
        {
            var cut = Start();
            await PostContext(docLogic: 0);

            // Two tab buttons and the logic button, all in French.
            cut.WaitForAssertion(() => Assert.Equal(["Exploration", "Cases à cocher", "Logique : Ou"], Texts(cut, "button")));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    /// <summary>
    /// The web service: records each request and answers one match for each of its keywords.
    /// </summary>
    private sealed class FakeWebService : HttpMessageHandler
    {
        /// <summary>
        /// Requests are kept in arrival order; the tests read Last or Single.
        /// </summary>
        public List<KeywordFilterRequest> Requests { get; } = new();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            // The body is read back as the request object that DBContentServiceImp posted as JSON.
            var filterRequest = (await request.Content!.ReadFromJsonAsync<KeywordFilterRequest>(token))!;
            Requests.Add(filterRequest);
            // Keywords [Finance, Health] give "match Finance" with id 0 and "match Health" with id
            // 1.
            var matches = filterRequest.Keywords!.Select((k, i) => new TWSData { MatchName = "match " + k, MatchId = i });
            // Every answer is OK, so the client always reads the matches here.
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(matches.ToArray()) };
        }
    }
}
