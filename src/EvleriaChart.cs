/*
 * Exposes the chart as a plugin by exporting it as an IUFTPlugin. Its properties describe the
 * plugin and hold the API handles. GetPlugger publishes the shared settings window and API handles
 * through SolriLiatores. It then either reuses a control from the static chartsInst stack or
 * builds a new numbered one, and points that control at the symbol given in args.
 */
using System;
using System.ComponentModel.Composition;
using NorenPlugin;
using System.Windows.Markup;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;
using System.Xaml;
using System.Windows;
using System.Windows.Media.Imaging;
using ProtoBuf;
using OmsProtos;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Collections;
namespace SolriLia
{
    [Export(typeof(IUFTPlugin))]
    public class EvleriaChart : IUFTPlugin
    {
        public string MenuName { get; set; } = "Market";
        public string GroupName { get; set; } = "";
        /// <summary>
        /// Static, so it is shared by every plugin instance; GetPlugger reuses the control on top
        /// of it.
        /// </summary>
        public static Stack chartsInst =new Stack();	

        /// <summary>
        /// Number for the next newly built control; reused controls keep their own iChartId.
        /// </summary>
        private int iChartCount = 1;


        
        public string Shortcut { get; set; }
        public string ShrtctTrgtClass { get; set; }
        public string PluggerCaption
        {
            get { return "Chart"; }
        }

        public IUFTActions uftActions { get; set; }
        public PluginParameters args { get; set; }

        /// <summary>
        /// To load instance on login
        /// </summary>
        public bool LoadonLogin { get; set; } = false;

        /// <summary>
        /// The shared settings window and the API handles are placed in SolriLiatores before a chart
        /// is created, because the view model constructor reads the saved interval from them.
        /// </summary>
        public object GetPlugger()
        {
            SolriLiatores.winSettings = settingsWin;
            SolriLiatores.norenApi = GetNorenApi;
            SolriLiatores.uftActions = uftActions;
            settingsWin.viewmodel.LoadSettings();
            return GetNewChartInstance(); 
        }
        

        SettingsWin settingsWin = new SettingsWin();

        EvleriaChartControl GetNewChartInstance()
        {
            try
            {
                string Caption;
                // A missing Symbol leaves sSymbol null, Split then throws, and the catch below
                // returns null.
                args.TryGetValue("Symbol", out string sSymbol);
                string[] sArrayToken = sSymbol.Split('|');
                EvleriaChartControl chart = null;
                if (chartsInst.Count > 0)
                {
                    chart = (EvleriaChartControl)chartsInst.Pop();
                    // The caption is C, the chart number, an underscore, then the first and last
                    // symbol parts: number 3 with EX|101|ABC gives C3_EX-ABC.
                    Caption = "C" + chart.iChartId.ToString() + "_" + sArrayToken[0] + "-" + sArrayToken[sArrayToken.Length - 1];
                    chart.Caption = Caption;
                }
                else
                {
                    Caption = "C" + iChartCount.ToString() + "_" + sArrayToken[0] + "-" + sArrayToken[sArrayToken.Length - 1];
                    chart = new EvleriaChartControl();
                    chart.iChartId = iChartCount;
                    chart.Caption = Caption;
                    chart.WinCaption = Caption;
                    // The three serialization ids end in the chart number, so each control's ids
                    // differ from those of every other chart built here.
                    DevExpress.Xpf.Core.Serialization.DXSerializer.SetSerializationID(chart, "DP_CHARTPLG" + iChartCount.ToString());
                    DevExpress.Xpf.Core.Serialization.DXSerializer.SetSerializationID(chart.chartBarMgr, "BAR_CHARTPLG" + iChartCount.ToString());
                    DevExpress.Xpf.Core.Serialization.DXSerializer.SetSerializationID(chart.chartControl, "CHART_CHARTPLG" + iChartCount.ToString());
                    // Only newly built controls raise the count.
                    iChartCount++;
                }
                
                // SetSymbol clears old data and requests history, so a reused control drops its
                // previous instrument.
                chart.SetSymbol(sSymbol);
                
                return chart;
            }
            catch (Exception ex)
            {
                SolriLiatores.uftActions.NPlugShow_DebugMessage(ex);
            }
            return null;
        }

        public string PluggerName { get; set; } = "Chart";

        public string PluggerRoleKey { get; set; } = "AR_PLUGS_CHART";

        public BitmapImage PluginBitmap
        {
            get
            {
                // A new image is built from the packed icon resource on every read.
                var img = new BitmapImage();
                img.BeginInit();
                img.UriSource = new Uri(@"pack://application:,,,/SolriLia;component//Images/EvleriaChart.ico");
                img.EndInit();
                return img;
            }
        }

        public string PluginVersion { get; set; } = "1.2.6";

        public string PluginBuildNum { get; set; } = "20221125";

        public INorenApi GetNorenApi { get; set; } = null;
        public IOrderApi GetOrderApi { get; set; } = null;
        public IReqApi GetRequestApi { get; set; } = null;
        public bool HideInRibbon { get; set; } = false;
        public int NPlugSchema { get; set; } = 101;
        public IUFTDb uftDb {get; set;}

    }
}
