/*
 * Settings window whose close request is cancelled and turned into hiding, so the same instance
 * and its view model's state survive to be shown again.
 */
using System.ComponentModel;

using System.Windows;

using System.ComponentModel.Composition;
using UFTrader.CustomControls;
using NorenPlugin;

using ProtoBuf;


namespace SolriLia
{
    public partial class SettingsWin :WindowBase
    {
        void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }
        public SettingsWin()
        {
            InitializeComponent();
            viewmodel.SetTargetWin(this);
        }
    }

}
