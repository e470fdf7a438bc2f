// Stand-in for the terminal's custom controls: the scrip search box (UFTrader.CustomControls) and
// the data grid whose layout is kept in a file (NorenPlugin), plain WPF controls doing what the
// plug-ins ask of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using NorenPlugin;

namespace UFTrader.CustomControls
{
    /// <summary>
    /// Lists the scrips of the terminal's database, limited to one exchange ("ALL" for every
    /// exchange); picking a row picks that scrip.
    /// </summary>
    public class NpScripSearchBox : ListView
    {
        public Dictionary<string, GridViewColumn> preDefColumns = new Dictionary<string, GridViewColumn>();
        IUFTDb scripDb;
        string exchToLookUp = "ALL";
        Action onSelection;
        bool raiseSelection = true;
        Tuple<string, string, bool> pendingPick;

        public NpScripSearchBox()
        {
            var view = new GridView();
            foreach (string column in new[] { "TradingSymbol", "CompanyName", "Exchange" })
            {
                preDefColumns[column] = new GridViewColumn { Header = column, DisplayMemberBinding = new System.Windows.Data.Binding(column) };
                view.Columns.Add(preDefColumns[column]);
            }
            View = view;
            MaxHeight = 120;
            SelectionMode = SelectionMode.Single;
            SelectionChanged += (s, e) => { if (raiseSelection && SelectedItem != null) onSelection?.Invoke(); };
        }

        public void SetTargetDbRef(IUFTDb db)
        {
            scripDb = db;
            Refresh();
        }

        public void SetExchToLookUp(string exch)
        {
            exchToLookUp = exch;
            Refresh();
        }

        public void SetScripSelectionCallBack(Action callBack) { onSelection = callBack; }

        public ScripData GetSelectedScrip() { return SelectedItem as ScripData; }

        public bool IsScripSelected(Window owner, string message)
        {
            if (SelectedItem != null)
                return true;
            MessageBox.Show(message);
            return false;
        }

        public void ClearSeacrh() { SelectedItem = null; }

        /// <summary>
        /// Picks the scrip of that exchange and token; bRaiseSelection says whether the pick runs
        /// the selection callback. A pick asked for before the database is handed in is made
        /// once it is.
        /// </summary>
        public void SetExchTrdSym(string exch, string token, bool bRaiseSelection)
        {
            pendingPick = scripDb == null ? Tuple.Create(exch, token, bRaiseSelection) : null;
            if (scripDb == null)
                return;
            ScripData scrip = scripDb.GetScrips().FirstOrDefault(s => s.Exchange == exch && s.Token == token);
            if (scrip != null && !Items.Contains(scrip))
                SetExchToLookUp(exch);
            raiseSelection = bRaiseSelection;
            SelectedItem = scrip;
            raiseSelection = true;
        }

        void Refresh()
        {
            ItemsSource = scripDb?.GetScrips().Where(s => exchToLookUp == "ALL" || s.Exchange == exchToLookUp).ToList();
            if (pendingPick != null)
                SetExchTrdSym(pendingPick.Item1, pendingPick.Item2, pendingPick.Item3);
        }
    }
}

namespace NorenPlugin
{
    /// <summary>
    /// A data grid that keeps its columns' order and widths in a layout file, under the file's
    /// "Plugins" root, in an element named after the grid.
    /// </summary>
    public class UFT_DataGrid : DataGrid
    {
        public void SaveLayoutToXml(string path)
        {
            XDocument doc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Plugins"));
            doc.Root.Elements(LayoutName).Remove();
            doc.Root.Add(new XElement(LayoutName, Columns.Select((column, i) => new XElement("Column",
                new XAttribute("Index", i), new XAttribute("DisplayIndex", column.DisplayIndex), new XAttribute("Width", column.ActualWidth)))));
            doc.Save(path);
        }

        /// <summary>
        /// Throws when the file cannot be read or does not fit the grid's columns.
        /// </summary>
        public void RestoreLayoutFromXml(string path)
        {
            XDocument doc = XDocument.Load(path);
            if (doc.Root.Name != "Plugins")
                throw new InvalidDataException("Not a layout file: " + path);
            XElement layout = doc.Root.Element(LayoutName);
            if (layout == null)
                return;
            foreach (XElement column in layout.Elements("Column").OrderBy(c => (int)c.Attribute("DisplayIndex")))
            {
                DataGridColumn target = Columns[(int)column.Attribute("Index")];
                target.DisplayIndex = (int)column.Attribute("DisplayIndex");
                target.Width = new DataGridLength((double)column.Attribute("Width"));
            }
        }

        string LayoutName { get { return string.IsNullOrEmpty(Name) ? "Grid" : Name; } }
    }
}
