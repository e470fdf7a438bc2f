using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SolriLia
{
    /// <summary>
    /// End-of-day chart request: the symbol as exchange:trading symbol, and the range in Unix
    /// seconds. An unset from asks for all the history up to to.
    /// </summary>
    public class ChartApi
    {
        public string sym;
        public string from;
        public string to;

        public string toJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// One daily bar of the end-of-day reply. Every field arrives as text and ssboe is Unix
    /// seconds.
    /// </summary>
    public class ChartDataItem
    {
        public string into;
        public string inth;
        public string intl;
        public string intc;
        public string intv;
        public string ssboe;
    }

    public class EvleriaResponseMsg
    {
    }

    public class EvleriaListResponseMsg<T> : EvleriaResponseMsg
    {
        public List<T> list;
    }

    public class ChartDataResponse : EvleriaListResponseMsg<ChartDataItem>
    {
    }

    /// <summary>
    /// Turns a reply, a JSON array of TItem, into a TResponse for the handler. A failed request
    /// or an unreadable reply reaches the handler as null with ok false.
    /// </summary>
    public class NorenApiResponseList<TResponse, TItem> where TResponse : EvleriaListResponseMsg<TItem>, new()
    {
        readonly OnRestApiResponseList onResponse;

        public NorenApiResponseList(OnRestApiResponseList onResponseFunc)
        {
            onResponse = onResponseFunc;
        }

        public void OnReply(string reply)
        {
            TResponse response = null;
            try
            {
                List<TItem> items = JsonConvert.DeserializeObject<List<TItem>>(reply);
                if (items != null)
                    response = new TResponse() { list = items };
            }
            catch (JsonException)
            {
            }
            onResponse((object)response as EvleriaListResponseMsg<ChartDataItem>, response != null);
        }

        public void OnFailure()
        {
            onResponse(null, false);
        }
    }

    /// <summary>
    /// Posts JSON requests off the UI thread and hands each reply to its handler.
    /// </summary>
    public class RestClient
    {
        public void makeRequest<TResponse, TItem>(NorenApiResponseList<TResponse, TItem> handler, string endpoint, string json) where TResponse : EvleriaListResponseMsg<TItem>, new()
        {
            Task.Run(() =>
            {
                string reply;
                try
                {
                    using (var client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        reply = client.UploadString(endpoint, json);
                    }
                }
                catch (WebException)
                {
                    handler.OnFailure();
                    return;
                }
                handler.OnReply(reply);
            });
        }
    }
}
