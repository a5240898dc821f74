/*
 * Routes messages from the parent page to subscribers. One shared instance, reached through
 * Instance, takes a JSON envelope, reads its type, deserializes the data string as the matching
 * message class and raises that class's event. Subscribers attach to the events before messages
 * arrive; a message whose event has no subscriber is only logged to the console, and an
 * unrecognized type is dropped without a log. Every failure while parsing or handling is caught
 * and written to the console, so DispatchMessage never throws to its caller.
 */
using System;
using System.Threading.Tasks;
using System.Text.Json;

namespace KeywordFilterBlazor
{
    public sealed class ParentReceiverDispatcher
    {
        /// <summary>
        /// The private constructor and this static field make one instance shared by every caller.
        /// </summary>
        private static readonly ParentReceiverDispatcher instance 
            = new ParentReceiverDispatcher();

#region OBSOLETE
        public event Action<ChannelIdMsg>? OnChannelIdMsg;
        public event Action<SecurityTokenMsg>? OnSecurityTokenMsg;
        public event Action<JsonDataMsg>? OnContextMsg;
        /// <summary>
        /// Unlike the other events, handlers here return a Task, which the dispatch awaits through
        /// Task.Run.
        /// </summary>
        public event Func<ChangeKeywordMsg, Task>? OnKeywordChanged;
        public event Action<ChangeKindMsg>? OnKindChanged;
        private ParentReceiverDispatcher() {}

        /// <param name="jsonString"></param>
        public async Task DispatchMessage(string jsonString)
        {
            try
            {
                // best case is to create the pair from the json string.
                var msg = System.Text.Json.JsonSerializer.Deserialize<IframeParentCoreMsg>(jsonString);
                // A JSON null body gives a null msg, and the resulting NullReferenceException
                // lands in the catch below.
                if (msg.Type == ChannelIdMsg.TYPE_MARK)
                {
                    // A null Data string makes Deserialize throw ArgumentNullException, which is
                    // also caught and logged.
                    var channel_msg = 
                        System.Text.Json.JsonSerializer.Deserialize<ChannelIdMsg>(msg.Data);
                    if (OnChannelIdMsg != null)
                    {
                        await Task.Run(() => OnChannelIdMsg.Invoke(channel_msg));
                    }
                    else
                    {
                        Console.WriteLine("delegate for channel id is null = no dispatch");
                    }
                }
                else if (msg.Type == SecurityTokenMsg.TYPE_MARK)
                {
                    SecurityTokenMsg token = System.Text.Json.JsonSerializer.Deserialize<SecurityTokenMsg>(msg.Data);
                    if (OnSecurityTokenMsg != null)
                    {
                        await Task.Run(() => OnSecurityTokenMsg.Invoke(token));
                    }
                    else
                    {
                        Console.WriteLine("delegate for security token is null = no dispatch");
                    }
                }
                else if (msg.Type == JsonDataMsg.TYPE_MARK)
                {
                    JsonDataMsg json_msg =
                        System.Text.Json.JsonSerializer.Deserialize<JsonDataMsg>(msg.Data);
                    if (OnContextMsg != null)
                    {
                        await Task.Run(() => OnContextMsg.Invoke(json_msg));
                    }
                    else
                    {
                        Console.WriteLine("delegate for change context is null = no dispatch");
                    }
                }
                else if (msg.Type == ChangeKeywordMsg.TYPE_MARK)
                {
                    ChangeKeywordMsg change_msg = 
                        System.Text.Json.JsonSerializer.Deserialize<ChangeKeywordMsg>(msg.Data);
                    if (OnKeywordChanged != null)
                    {
                        // The Func overload of Task.Run waits for the returned Task, so the
                        // dispatch completes only after the handler's own async work. The
                        // null-conditional falls back to a completed Task if the event is emptied
                        // after the check.
                        await Task.Run(() => OnKeywordChanged?.Invoke(change_msg) ?? Task.CompletedTask);
                    }
                    else
                    {
                        Console.WriteLine("delegate for change keyword is null = no dispatch");
                    }
                }
                else if (msg.Type == ChangeKindMsg.TYPE_MARK)
                {
                    ChangeKindMsg change_msg =
                        System.Text.Json.JsonSerializer.Deserialize<ChangeKindMsg>(msg.Data);
                    if (OnKindChanged != null)
                    {
                        await Task.Run(() => OnKindChanged.Invoke(change_msg));
                    }
                    else
                    {
                        Console.WriteLine("delegate for change kind is null = no dispatch");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: type = {ex.GetType().FullName}, msg= {ex.Message}");
            }
        }

        public static ParentReceiverDispatcher Instance 
        { 
            get { return instance; }
        }
#endregion
    }
}
