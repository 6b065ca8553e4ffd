// Stand-in for the GameSparks SDK core (GameSparks.Core): availability flag, response data and the
// typed request/response bases. Requests are answered by GSService on a later frame.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        public static bool Available { get; internal set; }
        public static Action<bool> GameSparksAvailable { internal get; set; }
    }

    public interface IGameSparksTimer
    {
    }

    public class GSData
    {
        internal GSData(IDictionary<string, object> data) { BaseData = data; }

        public IDictionary<string, object> BaseData { get; }
        public string JSON { get { return JsonSerializer.Serialize(BaseData); } }
        public bool ContainsKey(string key) { return BaseData.ContainsKey(key); }

        internal object Get(string key) { return BaseData.TryGetValue(key, out object value) ? value : null; }
        internal GSData GetData(string key) { return Get(key) is IDictionary<string, object> data ? new GSData(data) : null; }
    }

    public class GSTypedResponse
    {
        internal readonly GSData response;

        internal GSTypedResponse(GSData response) { this.response = response; }

        public bool HasErrors { get { return response.ContainsKey("error"); } }
        public GSData Errors { get { return response.GetData("error"); } }
        public string JSONString { get { return response.JSON; } }
    }

    public abstract class GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
    {
        readonly Func<GSData, TResponse> m_Wrap;

        internal GSTypedRequest(Func<GSData, TResponse> wrap) { m_Wrap = wrap; }

        // The service's answer to this request, made on the device account.
        internal abstract Dictionary<string, object> Handle(GSAccount account);

        /// <summary>
        /// Answered locally on a later frame from the stored device account, not sent to a
        /// GameSparks server as the SDK does.
        /// </summary>
        public void Send(Action<TResponse> callback)
        {
            Engine.Later(() =>
            {
                TResponse response = m_Wrap(GSService.Serve(Handle));
                if (callback != null) callback(response);
            });
        }
    }
}
