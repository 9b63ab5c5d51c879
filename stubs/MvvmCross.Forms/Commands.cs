// Stand-in for MvvmCross's commands.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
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

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Always true: this stub's constructor takes no canExecute function, unlike MvvmCross's
        /// MvxCommand&lt;T&gt;, which accepts one.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(Cast(parameter));
        public void Execute() => Execute(null);

        private static T Cast(object parameter) => parameter is T t ? t : default;
    }

    /// <summary>Runs its task on Execute; while the task runs the command can't execute again.</summary>
    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<object, Task> _execute;
        private int _running;

        public MvxAsyncCommand(Func<Task> execute)
            : this(_ => execute()) { }

        protected MvxAsyncCommand(Func<object, Task> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Only a run in progress blocks execution here; MvvmCross's MvxAsyncCommand also accepts a
        /// canExecute function and a switch to allow concurrent runs.
        /// </summary>
        public bool CanExecute(object parameter) => _running == 0;
        public async void Execute(object parameter) => await ExecuteAsync(parameter);
        public void Execute() => Execute(null);

        private async Task ExecuteAsync(object parameter)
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
        public MvxAsyncCommand(Func<T, Task> execute)
            : base(p => execute(Cast(p))) { }

        private static T Cast(object parameter) => parameter is T t ? t : default;
    }
}
