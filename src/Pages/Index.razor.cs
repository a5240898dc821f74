/*
 * Hosts the keyword filter as a Blazor page at the site root, running inside an iframe and
 * relaying messages between the embedding parent and two filter models. On initialization it
 * resolves the filter service and the selected-keyword context, builds the drill-down and checkbox
 * models, subscribes to the static ParentReceiverDispatcher and to model events, applies channel,
 * collection and kind from the URL, and then tells the parent it is ready. Parent messages enter
 * through the static JS-invokable method and reach the Process handlers, which update the service,
 * context and models. The models and the rendered view receive this page as their messenger, and
 * its Send methods serialize requests and post them to the parent through JS interop.
 */
using Renmevik.ViewModel.KeywordFilter;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;
using static Renmevik.ViewModel.KeywordFilter.IKeywordFilter;
using static KeywordFilterBlazor.KeywordFilterRequest;
using Renmevik.KeywordFilterLibrary;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using static Renmevik.KeywordFilterLibrary.KeywordFilterView;

namespace KeywordFilterBlazor.Pages
{
    [Route("/")]
    public class Index : ComponentBase , IDisposable, IParentMessenger
    {
        [Inject] private IServiceProvider ServiceProvider { get; set; } = default!;
        [Inject] private NavigationManager NavigationHelper { get; set; } = default!;
        [Inject] private IJSRuntime js { get; set; } = default!;
        [Inject] private HttpClient Http { get; set; } = default!;
        public FilterDrillDown DrillDownModel { get ; set; }
        public FilterCheckBox CheckboxModel { get; set; }
        /// <summary>
        /// Set only by the component reference capture in BuildRenderTree, so it is null until the
        /// first render; every handler that reads it assumes that render has already happened.
        /// </summary>
        KeywordFilterView keywordFilterView;
        /// <summary>
        /// Stays false until the first context message has been handled; it decides whether a
        /// context message picks the opening tab or only refreshes the tab already open.
        /// </summary>
        bool m_isInit = false;
        ISelectedKeywordContext m_selectedContext;
        IKeywordFilterService m_service;
        /// <summary>
        /// Copied from every context message; it decides which payload shape SendSelectedKeywords
        /// produces.
        /// </summary>
        bool m_newInit;
        /// <summary>
        /// True when the current kind is documents; it is set from the URL at startup and replaced
        /// by each kind-change message.
        /// </summary>
        bool m_isForDocument;

        public int ChannelId { get; set; }

        public void Dispose()
        {
            // Subscriptions live on a static singleton, so without this removal the dispatcher
            // would keep calling into a disposed page.
            UnregisterEventListener();
        }
        protected override async Task OnInitializedAsync()
        {
            m_service = ServiceProvider.GetService(typeof(IKeywordFilterService)) as IKeywordFilterService;
            m_selectedContext = ServiceProvider.GetService(typeof(ISelectedKeywordContext)) as ISelectedKeywordContext;
            // Both models must exist before RegisterEventListener runs, because that method
            // subscribes to their events.
            DrillDownModel = new FilterDrillDown(this, ServiceProvider);
            CheckboxModel = new FilterCheckBox(this, ServiceProvider);
            RegisterEventListener();

            URLParameters urlParam = new URLParameters(NavigationHelper.ToAbsoluteUri(NavigationHelper.Uri));

            m_service.ChangeChannelIdAndOrKind(urlParam.ChannelId, urlParam.CollectionId, urlParam.ForSegment);
            // A missing or false ForSegment means documents: null gives true, false gives true,
            // and true gives false.
            m_isForDocument = urlParam.ForSegment == null || (urlParam.ForSegment == false);

            // Sent last, so any reply from the parent finds the dispatcher handlers and models
            // already in place.
            await SendIsInitializedToIframeParent();
        }

        public void ProcessChannelIdMsg(ChannelIdMsg msg)
        {
            // A repeated id is ignored, so the same pool id arriving twice changes nothing.
            if (ChannelId == msg.PoolId)
                return;

            ChannelId = msg.PoolId;
        }

        public void ProcessContextChanged(JsonDataMsg msg)
        {

            KeywordFilterInitData data = JsonSerializer.Deserialize<KeywordFilterInitData>(msg.JsonData);
            data.ProcessKeywords(null);
            m_newInit = data.NewInit;
            m_service.SearchFilterSource = data.SearchFilterSource;
            // The message carries logic as ushort values, which are cast straight to the service's
            // enum.
            m_selectedContext.SegLogic = (IKeywordFilterService.LogicEnum)data.SegmentLogic;
            m_selectedContext.DocLogic = (IKeywordFilterService.LogicEnum)data.DocumentLogic;
            // Both models receive the same navigation context, whichever tab is currently active.
            DrillDownModel.InitContext(data.NavigationHeader, data.NavigationKeyword, data.NavigationIsDoc, data.SearchList);
            CheckboxModel.InitContext(data.NavigationHeader, data.NavigationKeyword, data.NavigationIsDoc, data.SearchList);


            if (!m_isInit)
            {
                // On first context only, the tab is chosen from the logic of the current kind:
                // the drill-down's logic opens its page and gets the active starting keywords, any
                // other value opens the checkbox page. The other model is still seeded but not as
                // active.
                if ((m_isForDocument ? data.DocumentLogic : data.SegmentLogic) == (ushort)FilterDrillDown.DEFAULT_LOGIC)
                {
                    DrillDownModel.SetStartingKeywords(data.SelectedDocList, data.SelectedSegList, true, false);
                    CheckboxModel.SetStartingKeywords(data.SelectedDocList, data.SelectedSegList,false, false);
                    keywordFilterView.OpenTab(PageEnum.documentFilter, true);
                }
                else
                {
                    CheckboxModel.SetStartingKeywords(data.SelectedDocList, data.SelectedSegList, true, false);
                    DrillDownModel.SetStartingKeywords(data.SelectedDocList, data.SelectedSegList, false, false);
                    keywordFilterView.OpenTab(PageEnum.segmentsFilter, true);
                }

            }
            else
            {
                // After the first context only the model behind the open tab is re-seeded; when no
                // tab or another page is open, neither model is updated.
                switch (keywordFilterView.CurrentOpenedPage)
                {
                    case PageEnum.documentFilter:
                        DrillDownModel.SetStartingKeywords(data.SelectedDocList, data.SelectedSegList, true, true);
                        break;
                    case PageEnum.segmentsFilter:
                        CheckboxModel.SetStartingKeywords(data.SelectedDocList, data.SelectedSegList, true, true);
                        break;
                }
            }

            // Set only after the handling above, so every later context message takes the refresh
            // branch.
            m_isInit = true;
        }

        public void ProcessSecurityTokenChanged(SecurityTokenMsg msg)
        {
            Guid newToken = msg.GetToken();
            // An empty Guid is ignored and the current token is kept.
            if (newToken == Guid.Empty)
                return;

            m_service.ChangeSecurityToken(newToken);
        }

        public async Task ProcessKeywordChanged(ChangeKeywordMsg msg)
        {
            // Keywords go only to the model of the open tab: drill-down selection is awaited,
            // checkbox selection runs synchronously, and any other page drops the message.
            switch (keywordFilterView.CurrentOpenedPage)
            {
                case PageEnum.documentFilter:
                    await DrillDownModel.SelectKeywordsAsync(msg.Keywords, msg.ReplaceKeywords);
                    break;
                case PageEnum.segmentsFilter:
                    CheckboxModel.SelectKeywords(msg.Keywords, msg.ReplaceKeywords);
                    break;
            }                
        }       

        public void ProcessKindChanged(ChangeKindMsg msg)
        {
            m_isForDocument = msg.IsForDoc;
            IKeywordFilterService.LogicEnum logic = m_isForDocument ? m_selectedContext.DocLogic : m_selectedContext.SegLogic;
            PageEnum? openPage = keywordFilterView.CurrentOpenedPage;
            // The tab follows whichever default logic matches the stored logic for the new kind;
            // if neither matches, the current tab stays open and is redrawn for the new kind.
            if (logic == FilterDrillDown.DEFAULT_LOGIC)
                openPage = PageEnum.documentFilter;
            else if (logic == FilterCheckBox.DEFAULT_LOGIC)
                openPage = PageEnum.segmentsFilter;
            // Channel and collection are passed as null and only the kind changes; IsForDoc is
            // inverted because the service takes a segment flag.
            m_service.ChangeChannelIdAndOrKind(null, null, !msg.IsForDoc, true);

            // openPage is null only when no tab was open and the stored logic matches neither
            // default.
            if (openPage != null)
                keywordFilterView.OpenTab((PageEnum)openPage, false);
        }
        /// <summary>
        /// Static so JavaScript can call it without an instance; the raw message goes to the
        /// singleton dispatcher, which raises the events every live page has subscribed to.
        /// </summary>
        [JSInvokable("HandleIFrameParentEvents")]
        public static async void HandleIFrameParentEvents(string message)
        {
            await ParentReceiverDispatcher.Instance.DispatchMessage(message);
        }

        public async Task<Guid> ResetSecurityToken()
        {
            return Guid.Empty;
        }  

        /// <summary>
        /// Two ready notifications are sent in order: a serialized core message through the old
        /// entry point, then a call to sendIsInitialized with no arguments.
        /// </summary>
        public async Task SendIsInitializedToIframeParent()
        {
            var request = IframeParentCoreMsg.CreateIsInitializedMsg();
            await js.InvokeVoidAsync("DF_FilterCore.oldSendIsInitialized", JsonSerializer.Serialize(request));

            await js.InvokeVoidAsync("DF_FilterCore.sendIsInitialized");
        }

        public async void SendSelectedKeywords(string[] docKeywords, string[] segKeywords, ushort documentLogic, ushort segmentLogic)
        {
            string? json;
            // With m_newInit set, the payload is a KeywordFilterSelected targeted at the current
            // kind; otherwise it is a KeywordFilterInitData built from the same lists and logic
            // values.
            if (m_newInit)
                json = JsonSerializer.Serialize(KeywordFilterSelected.Create(m_isForDocument? KeywordFilterSelected.TargetEnum.Document: KeywordFilterSelected.TargetEnum.Segment, docKeywords, segKeywords, documentLogic, segmentLogic, m_newInit));
            else
                json = JsonSerializer.Serialize(KeywordFilterInitData.Create(docKeywords, segKeywords, documentLogic, segmentLogic, m_newInit));

            // The keyword JSON is wrapped in a core message and serialized again, so the parent
            // receives JSON containing a nested JSON string.
            var request = IframeParentCoreMsg.CreateSendSelectedKeywordMsg(json);
            await js.InvokeVoidAsync("DF_FilterCore.sendToParent", JsonSerializer.Serialize(request));
        }

        public async void SendNewMode(ushort filterLogic)
        {
            // The filter logic value is forwarded unchanged inside a new-mode message.
            var request = IframeParentCoreMsg.CreateSendNewMode(filterLogic);
            await js.InvokeVoidAsync("DF_FilterCore.sendToParent", JsonSerializer.Serialize(request));
        }

        public async void SendRestoreToken()
        {
            var request = IframeParentCoreMsg.CreateSendRestoreTokenMsg();
            await js.InvokeVoidAsync("DF_FilterCore.sendToParent", JsonSerializer.Serialize(request));
        }

        private void VMHasChanged()
        {
            // Models change on the dispatcher's Task.Run threads too, so the render is marshalled.
            InvokeAsync(StateHasChanged);
        }

        private void ViewModelStateHasChanged(IKeywordFilter.MainStateEnum newState)
        {
            // Only the FilterAppliedSegments state asks the parent to restore the token; every
            // other state is ignored.
            if (newState == IKeywordFilter.MainStateEnum.FilterAppliedSegments)
                SendRestoreToken();
        }

        private void RegisterEventListener()
        {
            ParentReceiverDispatcher.Instance.OnChannelIdMsg += ProcessChannelIdMsg;
            ParentReceiverDispatcher.Instance.OnSecurityTokenMsg += ProcessSecurityTokenChanged;
            ParentReceiverDispatcher.Instance.OnContextMsg += ProcessContextChanged;
            ParentReceiverDispatcher.Instance.OnKeywordChanged += ProcessKeywordChanged;
            ParentReceiverDispatcher.Instance.OnKindChanged += ProcessKindChanged;
            DrillDownModel.OnMainStateChanged += ViewModelStateHasChanged;
            CheckboxModel.OnMainStateChanged += ViewModelStateHasChanged;
            DrillDownModel.OnChanged += VMHasChanged;
            CheckboxModel.OnChanged += VMHasChanged;
        }
        private void UnregisterEventListener()
        {
            ParentReceiverDispatcher.Instance.OnChannelIdMsg -= ProcessChannelIdMsg;
            ParentReceiverDispatcher.Instance.OnSecurityTokenMsg -= ProcessSecurityTokenChanged;
            ParentReceiverDispatcher.Instance.OnContextMsg -= ProcessContextChanged;
            ParentReceiverDispatcher.Instance.OnKeywordChanged -= ProcessKeywordChanged;
            ParentReceiverDispatcher.Instance.OnKindChanged -= ProcessKindChanged;
            DrillDownModel.OnMainStateChanged -= ViewModelStateHasChanged;
            CheckboxModel.OnMainStateChanged -= ViewModelStateHasChanged;
            DrillDownModel.OnChanged -= VMHasChanged;
            CheckboxModel.OnChanged -= VMHasChanged;
        }

        /// <summary>
        /// The fixed sequence numbers pass both models and this page to the view; the capture at 4
        /// is what fills keywordFilterView.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<KeywordFilterView>(0);
            builder.AddAttribute(1, "DrillDownModel", DrillDownModel);
            builder.AddAttribute(2, "CheckboxModel", CheckboxModel);
            builder.AddAttribute(3, "ParentMessenger", this);
            builder.AddComponentReferenceCapture(4, value => keywordFilterView = (KeywordFilterView)value);
            builder.CloseComponent();
        }
    }
}
