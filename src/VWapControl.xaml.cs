/*
 * Code-behind for the plugin's main view. The constructor binds the shared VWapViewModel as
 * DataContext and configures the scrip search box; a selection change there asks the view model
 * for statistics. Loading starts the view model's update timer and restores the grid layout from
 * an XML file under the application data folder, creating the folder and an empty file when
 * needed. Unloading stops the timer and saves the layout back. The Tab handler lets an open combo
 * box accept its highlighted entry.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Xml.Linq;

namespace SolriLia
{
    public partial class VWapControl : UserControl
    {
        private VWapViewModel viewModel;

        public void SetSymbol(string symbol)
        {
            // Both view-model calls are skipped when it is null. The search box then gets the
            // database that GetPlugger stored just before.
            viewModel?.LoadExchangeCombo();
            viewModel?.SendGetVwapHistory(symbol);
            ScripSearchBox.SetTargetDbRef(SolriLiatores.uftDb);
        }

        public VWapControl()
        {
            InitializeComponent();
            viewModel = SolriLiatores._viewVWap;
            this.DataContext = viewModel;
            viewModel.SetTargetWin(this);
            // The search box looks up scrips across all exchanges, with wider symbol and
            // company-name columns.
            ScripSearchBox.SetExchToLookUp("ALL");
            ScripSearchBox.preDefColumns["TradingSymbol"].Width = 200;
            ScripSearchBox.preDefColumns["CompanyName"].Width = 250;
            ScripSearchBox.SetScripSelectionCallBack(() => { ScripSearchBox_SelectionChanged(); });

        }
        public BitmapImage GetPluginIcon()
        {
            object ic = this.TryFindResource("VWapIcon");
            return (BitmapImage)ic;
        }

        private void AddScripCtrlCombo_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                var cbItem = sender as System.Windows.Controls.ComboBox;
                if (cbItem?.IsDropDownOpen == true)
                {
                    try
                    {
                        // HighlightedElement is a non-public ComboBox property, so it is read by
                        // reflection. If it is missing, the drop-down still closes and focus still
                        // moves.
                        var hlProp = cbItem.GetType().GetProperty("HighlightedElement",
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.Static);
                        if (hlProp != null)
                        {
                            var hlElement = hlProp?.GetValue(sender, null) as System.Windows.Controls.ComboBoxItem;
                            string val = hlElement?.Content?.ToString();
                            if (!string.IsNullOrEmpty(val))
                                cbItem.SelectedItem = val;
                        }
                        cbItem.IsDropDownOpen = false;
                        TraversalRequest tRequest = new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                        (System.Windows.Input.Keyboard.FocusedElement as UIElement)?.MoveFocus(tRequest);
                        // Marking the key handled stops WPF's own Tab handling once focus has
                        // already moved to the next element. Any exception leaves the key
                        // unhandled.
                        e.Handled = true;
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void ScripSearchBox_SelectionChanged()
        {
            viewModel.GetStatisticsHandler(false);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The update timer runs only while the control is loaded; Unloaded turns it off.
            viewModel.SetUpdateTimer(true);
            SolriLiatores.directory = Path.Combine(SolriLiatores.uftActions.GetApplicationAppDataPath(), "VWapPlugin");

            SolriLiatores.path = Path.Combine(SolriLiatores.directory, NorenChartConstants.UFT_FILE_PLUGIN_LAYOUTS);

            try
            {
                if (Directory.Exists(SolriLiatores.directory))
                {
                    XDocument layoutFile = new XDocument();
                    // A missing layout file is created with an empty Plugins root, so
                    // RestoreLayoutFromXml has a file to read.
                    if (!File.Exists(SolriLiatores.path))
                    {
                        layoutFile.Add(new XElement("Plugins"));
                        layoutFile.Save(SolriLiatores.path);
                    }
                }
                else
                {
                    Directory.CreateDirectory(SolriLiatores.directory);
                    XDocument layoutFile = new XDocument();
                    if (!File.Exists(SolriLiatores.path))
                    {
                        layoutFile.Add(new XElement("Plugins"));
                        layoutFile.Save(SolriLiatores.path);
                    }
                }
                this.vwapGrid.RestoreLayoutFromXml(SolriLiatores.path);
                // IsLayoutsaved is set only after a successful restore, and Unloaded saves the
                // layout only when it is set.
                viewModel.IsLayoutsaved = true;
            }
            catch (Exception)
            {
                // A file that fails to restore is deleted, replaced with an empty one, and
                // restored again. Exceptions from this second attempt are not caught here.
                if (File.Exists(SolriLiatores.path))
                {
                    File.Delete(SolriLiatores.path);
                }
                if (!File.Exists(SolriLiatores.path))
                {
                    XDocument layoutFile = new XDocument();
                    layoutFile.Add(new XElement("Plugins"));
                    layoutFile.Save(SolriLiatores.path);
                    this.vwapGrid.RestoreLayoutFromXml(SolriLiatores.path);
                    viewModel.IsLayoutsaved = true;
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            viewModel.SetUpdateTimer(false);
            try
            {
                if (!viewModel.IsLayoutsaved)
                    return;

                // The grid layout is written to the same path it was restored from. A failed write
                // shows an error box instead of throwing.
                this.vwapGrid.SaveLayoutToXml(SolriLiatores.path);

            }
            catch (Exception)
            {

                SolriLiatores.uftActions.ShowMessageBox(null, "VWap Plugin", "Layout Save Operation Failed", NorenPlugin.ApiConstants.IconType.Error);

            }
        }
    }
}
