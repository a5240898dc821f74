// The keyword filter's link to the page that holds its iframe: what it posts to the parent, and
// each message from the parent handed to Index.HandleIFrameParentEvents as a JSON string.
window.DF_FilterCore = {
    // The ready signal as the JSON IframeParentCoreMsg string.
    oldSendIsInitialized: function (json) {
        window.parent.postMessage(json, '*');
    },
    // The ready signal as a plain object, for hosts that do not parse JSON strings.
    sendIsInitialized: function () {
        window.parent.postMessage({ type: 'DFKFB_IsInitialized' }, '*');
    },
    sendToParent: function (json) {
        window.parent.postMessage(json, '*');
    }
};

window.addEventListener('message', function (event) {
    var data = typeof event.data === 'string' ? event.data : JSON.stringify(event.data);
    DotNet.invokeMethodAsync('KeywordFilterBlazor', 'HandleIFrameParentEvents', data);
});
