/*
 * Plugin entry point, exported through MEF as an IUFTPlugin. The host fills the API, database and
 * parameter properties. GetPlugger then copies them into the static SolriLiatores members that the
 * rest of the plugin reads, loads the parameter symbol into the shared VWapControl, and returns
 * that control for display. The remaining properties are plain settings with fixed defaults.
 */
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;

using NorenPlugin;

namespace SolriLia
{
    [Export(typeof(IUFTPlugin))]
    public class VWap : IUFTPlugin
    {
        private bool _loadlogin;
        private string _symbol;
        /// <summary>
        /// Taken from SolriLiatores when the plugin object is constructed, so GetPlugger and
        /// PluginBitmap both work on that one shared control.
        /// </summary>
        private VWapControl vWapControl = SolriLiatores.winVWapControl;

        public PluginParameters args { get; set; }
        public IUFTActions uftActions { get; set; }

        public bool LoadonLogin
        {
            get { return _loadlogin; }
            set { _loadlogin = value; }
        }

        /// <summary>
        /// The store fields are filled before SetSymbol, because SetSymbol passes
        /// SolriLiatores.uftDb to the search box.
        /// </summary>
        public object GetPlugger()
        {
            // The host must set args before this call.
            args.TryGetValue<string>("Symbol", out _symbol);
            SolriLiatores.norenApi = GetNorenApi;
            SolriLiatores.uftActions = uftActions;
            SolriLiatores.uftDb = uftDb;
            vWapControl.SetSymbol(_symbol);
            return vWapControl;
        }

        public BitmapImage PluginBitmap
        {
            get { return vWapControl.GetPluginIcon(); }
        }

        public INorenApi GetNorenApi { get; set; }
        public IOrderApi GetOrderApi { get; set; }
        public IReqApi GetRequestApi { get; set; }
        public IUFTDb uftDb { get; set; }
        public bool HideInRibbon { get; set; }
        public string Shortcut { get; set; }
        public string ShrtctTrgtClass { get; set; }

        public string MenuName { get; set; } = "Market";
        public string GroupName { get; set; } = "";
        public int NPlugSchema { get; set; } = 101;
        public string PluginVersion { get; set; } = "1.2.6";
        public string PluggerName { get; set; } = "VWap";
        public string PluggerRoleKey { get; set; } = "AR_PLUGS_VWAP";
        public string PluginBuildNum { get; set; } = "20221125";
    }
}
