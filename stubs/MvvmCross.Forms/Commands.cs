// Stand-in for MvvmCross's commands.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;
        public void Execute(object parameter) { if (CanExecute(parameter)) _execute(); }
        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(Cast(parameter)) ?? true;
        public void Execute(object parameter) { if (CanExecute(parameter)) _execute(Cast(parameter)); }
        public void Execute() => Execute(null);

        private static T Cast(object parameter) => parameter is T t ? t : default;
    }

    /// <summary>
    /// Runs its task on Execute; while the task runs the command can't execute again unless
    /// concurrent executions are allowed.
    /// </summary>
    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(_ => execute(), canExecute == null ? null : new Func<object, bool>(_ => canExecute()), allowConcurrentExecutions) { }

        protected MvxAsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute, bool allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool CanExecute(object parameter)
            => (_allowConcurrentExecutions || _running == 0) && (_canExecute?.Invoke(parameter) ?? true);
        public async void Execute(object parameter) => await ExecuteAsync(parameter);
        public void Execute() => Execute(null);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter)) return;
            _running++;
            RaiseCanExecuteChanged();
            try
            {
                await _execute(parameter);
            }
            finally
            {
                _running--;
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommand
    {
        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(p => execute(Cast(p)), canExecute == null ? null : new Func<object, bool>(p => canExecute(Cast(p))), allowConcurrentExecutions) { }

        private static T Cast(object parameter) => parameter is T t ? t : default;
    }
}
