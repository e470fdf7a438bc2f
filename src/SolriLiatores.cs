using NorenPlugin;

namespace SolriLia
{
    /// <summary>
    /// Shared store of the plug-ins. The VWap view model is created before the VWap control,
    /// because the control's constructor reads it.
    /// </summary>
    public static class SolriLiatores
    {
        public static SettingsWin winSettings;
        public static INorenApi norenApi;
        public static IUFTActions uftActions;
        public static IUFTDb uftDb;
        public static RestClient rClient = new RestClient();
        public static VWapViewModel _viewVWap = new VWapViewModel();
        public static VWapControl winVWapControl = new VWapControl();
        public static string directory;
        public static string path;
    }
}
