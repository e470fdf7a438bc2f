namespace SolriLia
{
    /// <summary>
    /// Holds the settings window's choices as they were when LoadSettings last ran. An empty date
    /// means no date was picked.
    /// </summary>
    public class SettingsViewModel
    {
        SettingsWin _targetWin;

        public int SelectedInterval { get; private set; } = -1;
        public string DateSelected { get; private set; } = string.Empty;
        public string DateSelectedEOD { get; private set; } = string.Empty;

        public void SetTargetWin(SettingsWin win)
        {
            _targetWin = win;
        }

        public void LoadSettings()
        {
            SelectedInterval = _targetWin.SelectInterval.SelectedIndex;
            DateSelected = _targetWin.Starttime.Text ?? string.Empty;
            DateSelectedEOD = _targetWin.StarttimeEod.Text ?? string.Empty;
        }
    }
}
