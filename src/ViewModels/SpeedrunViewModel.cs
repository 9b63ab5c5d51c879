using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Resources;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>
    /// A speedrun over the steps of a category: a clock that can pause, the split time of each step
    /// done, and undo. The current step is the first open one; the run is over when none is open.
    /// </summary>
    public class SpeedrunViewModel : MvxViewModel
    {
        private const string TimeFormat = @"hh\:mm\:ss\.ff";

        private readonly ISpeedrunStepDatabaseRepository _stepRepository;
        private readonly TimeProvider _clock;
        /// <summary>The steps done, in the order they were done: what undo takes back.</summary>
        private readonly List<SpeedrunStepWrapperViewModel> _doneOrder = new List<SpeedrunStepWrapperViewModel>();
        /// <summary>The clock's time up to its last stop.</summary>
        private TimeSpan _accrued;
        /// <summary>The timestamp the clock started at, while it runs.</summary>
        private long? _runningSince;
        private bool _started;
        private bool _paused;
        private bool _ticking;
        private SpeedrunStepWrapperViewModel _current;
        private SpeedrunCategory _selectedCategory;
        private bool _speedrunIsSelected;
        private List<SpeedrunStepWrapperViewModel> _steps = new List<SpeedrunStepWrapperViewModel>();

        public SpeedrunViewModel(ISpeedrunCategoryDatabaseRepository categoryRepository, ISpeedrunStepDatabaseRepository stepRepository, TimeProvider clock)
        {
            _stepRepository = stepRepository;
            _clock = clock;
            AvailableCategories = categoryRepository.GetAll();
            SelectRunCommand = new MvxCommand(SelectRun);
            NextStepCommand = new MvxCommand(NextStep);
            ToggleStepStateCommand = new MvxCommand<SpeedrunStepWrapperViewModel>(ToggleStepState);
            UndoCommand = new MvxCommand(Undo);
            PlayPauseCommand = new MvxCommand(PlayPause);
        }

        /// <summary>Raised with the step that became current.</summary>
        public event EventHandler<SpeedrunStepWrapperViewModel> ScrollToStep;

        public List<SpeedrunCategory> AvailableCategories { get; }

        public SpeedrunCategory SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        public bool SpeedrunIsSelected
        {
            get => _speedrunIsSelected;
            private set => SetProperty(ref _speedrunIsSelected, value);
        }

        public List<SpeedrunStepWrapperViewModel> Steps
        {
            get => _steps;
            private set => SetProperty(ref _steps, value);
        }

        public IMvxCommand SelectRunCommand { get; }
        public IMvxCommand NextStepCommand { get; }
        public IMvxCommand ToggleStepStateCommand { get; }
        public IMvxCommand UndoCommand { get; }
        public IMvxCommand PlayPauseCommand { get; }

        /// <summary>Started with a step still open; a paused run is going too.</summary>
        public bool RunIsGoing => _current != null;

        public string NextStepText => !_started ? AppResources.SpeedrunViewModel_NextStepText_StartRun
            : _current == null ? AppResources.SpeedrunViewModel_NextStepText_ResetRun
            : Steps.Count(s => !s.IsDone) == 1 ? AppResources.SpeedrunViewModel_NextStepText_Finalize
            : AppResources.SpeedrunViewModel_NextStepText_NextStep;

        public bool CanUndo => _doneOrder.Count > 0;

        public string PlayPauseText => _paused ? AppResources.SpeedrunViewModel_PlayPauseText_Continue : AppResources.SpeedrunViewModel_PlayPauseText_Pause;

        public string PlayPauseIcon => _paused ? "Play.png" : "Pause.png";

        public string TotalTime => Elapsed.ToString(TimeFormat);

        /// <summary>The sum of the intervals the clock ran.</summary>
        private TimeSpan Elapsed => _accrued + (_runningSince is long since ? _clock.GetElapsedTime(since) : TimeSpan.Zero);

        /// <summary>Asks before a run going is left by the back button; a run left is reset.</summary>
        public Task<bool> ShouldNavigateBack() => ShouldLeave(AppResources.SpeedrunViewModel_ShouldNavigateBack_WarningMessage);

        /// <summary>Asks before a run going is left for another page; a run left is reset.</summary>
        public Task<bool> ShouldNavigateNewPage() => ShouldLeave(AppResources.SpeedrunViewModel_ShouldNavigateNewPage_WarningMessage);

        private async Task<bool> ShouldLeave(string message)
        {
            if (!RunIsGoing) return true;
            if (!await Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_Warning, message,
                    AppResources.AlertDialog_Action_Yes, AppResources.AlertDialog_Action_No))
                return false;
            Reset();
            return true;
        }

        private void SelectRun()
        {
            if (SelectedCategory == null) return;
            Steps = _stepRepository.GetAll().Where(s => s.CategoryId == SelectedCategory.Id).Select(s => new SpeedrunStepWrapperViewModel(s)).ToList();
            SpeedrunIsSelected = true;
            Reset();
        }

        private void NextStep()
        {
            if (!_started)
            {
                _started = true;
                Update();
            }
            else if (_current != null) MarkDone(_current);
            else Reset();
        }

        private void ToggleStepState(SpeedrunStepWrapperViewModel step)
        {
            if (!_started || step == null) return;
            if (!step.IsDone)
            {
                MarkDone(step);
                return;
            }
            step.Time = null;
            _doneOrder.Remove(step);
            Update();
        }

        private void MarkDone(SpeedrunStepWrapperViewModel step)
        {
            step.Time = TotalTime;
            _doneOrder.Add(step);
            Update();
        }

        private void Undo()
        {
            if (_doneOrder.Count == 0) return;
            _doneOrder.Last().Time = null;
            _doneOrder.RemoveAt(_doneOrder.Count - 1);
            Update();
        }

        private void PlayPause()
        {
            if (!RunIsGoing) return;
            _paused = !_paused;
            Update();
        }

        private void Reset()
        {
            foreach (var step in Steps) step.Time = null;
            _doneOrder.Clear();
            _started = _paused = false;
            _runningSince = null;
            _accrued = TimeSpan.Zero;
            Update();
        }

        /// <summary>Finds the current step, runs or stops the clock to match and shows the new state.</summary>
        private void Update()
        {
            var current = _started ? Steps.FirstOrDefault(s => !s.IsDone) : null;
            foreach (var step in Steps) step.IsCurrent = step == current;
            var becameCurrent = current != null && current != _current;
            _current = current;

            var run = RunIsGoing && !_paused;
            if (run && _runningSince == null)
            {
                _runningSince = _clock.GetTimestamp();
                StartTicking();
            }
            else if (!run && _runningSince != null)
            {
                _accrued = Elapsed;
                _runningSince = null;
            }

            RaisePropertyChanged(nameof(NextStepText));
            RaisePropertyChanged(nameof(CanUndo));
            RaisePropertyChanged(nameof(PlayPauseText));
            RaisePropertyChanged(nameof(PlayPauseIcon));
            RaisePropertyChanged(nameof(TotalTime));
            if (becameCurrent) ScrollToStep?.Invoke(this, current);
        }

        /// <summary>Shows the running time on the main thread until the clock stops.</summary>
        private void StartTicking()
        {
            if (_ticking) return;
            _ticking = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                RaisePropertyChanged(nameof(TotalTime));
                return _ticking = _runningSince != null;
            });
        }
    }
}
