using System;
using System.Windows.Input;

namespace SolriLia
{
    /// <summary>
    /// Command that runs the given action; it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action execute;

        public RelayCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}
