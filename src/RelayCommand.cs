/*
 * ICommand that forwards Execute to a delegate and CanExecute to an optional predicate, treating a
 * missing predicate as always executable.
 */
using System;
using System.Windows.Input;

namespace WebFlashHub
{
    public class RelayCommand : ICommand
    {
        readonly Predicate<object> _canExecute;
        readonly Action<object> _execute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// CanExecuteChanged is tied to CommandManager.RequerySuggested, so bound controls re-query
        /// CanExecute whenever WPF suggests it rather than on an explicit call.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
