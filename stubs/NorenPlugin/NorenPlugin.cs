// Stand-in for the terminal's plug-in SDK: the interfaces the terminal hands a plug-in, and the
// plain types that travel through them, as the plug-ins use them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NorenPlugin
{
    public delegate void OnResponse(ProtoBuf.IExtensible Response, bool IsEndofResp, byte[] EchoBack, byte[] Payload);
    public delegate void OnElseMessage(ProtoBuf.IExtensible Response, string[] sSubScriptionKey);

    /// <summary>
    /// What the terminal reads from and hands to a plug-in it finds through MEF.
    /// </summary>
    public interface IUFTPlugin
    {
        string MenuName { get; set; }
        string GroupName { get; set; }
        string Shortcut { get; set; }
        string ShrtctTrgtClass { get; set; }
        IUFTActions uftActions { get; set; }
        PluginParameters args { get; set; }
        bool LoadonLogin { get; set; }
        object GetPlugger();
        string PluggerName { get; set; }
        string PluggerRoleKey { get; set; }
        BitmapImage PluginBitmap { get; }
        string PluginVersion { get; set; }
        string PluginBuildNum { get; set; }
        INorenApi GetNorenApi { get; set; }
        IOrderApi GetOrderApi { get; set; }
        IReqApi GetRequestApi { get; set; }
        bool HideInRibbon { get; set; }
        int NPlugSchema { get; set; }
        IUFTDb uftDb { get; set; }
    }

    public interface IUFTActions
    {
        void NPlugShow_DebugMessage(Exception ex);
        void RequestNavigate(string caption, string target, PluginParameters param);
        void AddWatchFromPlugin(Action<MwItem> onUpdate, string exch, string token, int owner);
        void RemoveWatchFromPlugin(Action<MwItem> onUpdate, string exch, string token, int owner);
        ScripData GetScripInfoFrmToken(string exch, string token);
        string[] GetEnabledExchange();
        void ShowMessageBox(Window owner, string caption, string message, ApiConstants.IconType icon);
        string GetApplicationAppDataPath();
    }

    public interface INorenApi
    {
        void NorenApi_RegisterRequest(string reqName, INorenApiResponse handler, string endPoint);
        void NorenApi_SendRequest(string logMsg, string endPoint, string reqName, byte[] payload, byte[] echoBack);
        string GetRequestEndPoint();
        void Noren_AddToLog(string msg, string category);
        void NorenApi_AddSubscription(string desc, string endPoint, string[] parameters, INorenApiSubscription subscription);
        string GetFeedEndPoint();
    }

    public interface IOrderApi { }
    public interface IReqApi { }

    /// <summary>
    /// The terminal's scrip master.
    /// </summary>
    public interface IUFTDb
    {
        IEnumerable<ScripData> GetScrips();
    }

    /// <summary>
    /// A reply handler kept by request name: the API hands it each message's bytes.
    /// </summary>
    public interface INorenApiResponse
    {
        void OnMessage(byte[] payload, bool isEndofResp, byte[] echoBack);
    }

    public class NorenApiResponse<T> : INorenApiResponse where T : class, ProtoBuf.IExtensible
    {
        readonly OnResponse onResponse;
        public NorenApiResponse(OnResponse onResponseFunc) { onResponse = onResponseFunc; }

        public void OnMessage(byte[] payload, bool isEndofResp, byte[] echoBack)
        {
            T response = null;
            if (payload != null)
                using (var stream = new MemoryStream(payload))
                    response = ProtoBuf.Serializer.Deserialize<T>(stream);
            onResponse(response, isEndofResp, echoBack, payload);
        }
    }

    public interface INorenApiSubscription
    {
        void OnMessage(byte[] payload, string[] subscriptionKey);
    }

    public class NorenApiSubscription<T> : INorenApiSubscription where T : class, ProtoBuf.IExtensible
    {
        readonly OnElseMessage onMessage;
        public NorenApiSubscription(OnElseMessage elseMessage) { onMessage = elseMessage; }

        public void OnMessage(byte[] payload, string[] subscriptionKey)
        {
            using (var stream = new MemoryStream(payload))
                onMessage(ProtoBuf.Serializer.Deserialize<T>(stream), subscriptionKey);
        }
    }

    public class PluginParameters
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value) { values[key] = value; }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            if (!values.TryGetValue(key, out object found) || !(found is T))
                return false;
            value = (T)found;
            return true;
        }
    }

    public class ScripData
    {
        public string Exchange { get; set; }
        public string Token { get; set; }
        public string TradingSymbol { get; set; }
        public string CompanyName { get; set; }
        public int PricePrecision { get; set; }
        public int Multiplier { get; set; }
        public int PreciPoints { get; set; }
    }

    /// <summary>
    /// One market watch tick: last traded price and quantity.
    /// </summary>
    public class MwItem
    {
        public double LTP { get; set; }
        public long LTQ { get; set; }
    }

    public static class ApiConstants
    {
        public enum IconType { Information, Warning, Error }
    }

    public class WindowBase : Window { }

    /// <summary>
    /// A view the terminal docks; OnDockWindowClose is called when its dock window closes.
    /// </summary>
    public class UFT_DockWindow : UserControl
    {
        public string Caption { get; set; }
        public string WinCaption { get; set; }
        public virtual void OnDockWindowClose() { }
    }
}
