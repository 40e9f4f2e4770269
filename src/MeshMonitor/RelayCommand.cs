/*
 * Wraps an action and an optional predicate as an ICommand. CanExecuteChanged is tied to
 * CommandManager.RequerySuggested, so WPF controls bound to the command ask CanExecute again
 * whenever the command manager suggests a requery.
 */
using System;
using System.Windows.Input;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// デリゲートを実行するコマンド
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Re-queried whenever CommandManager suggests it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // The handler is stored by CommandManager, not by this object.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            // Runs the action without asking CanExecute first.
            _execute(parameter);
        }
    }
}
