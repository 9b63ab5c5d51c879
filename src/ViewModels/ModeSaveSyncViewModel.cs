/*
 * Lets the user pick a source and a target from the stored modes and run a copy, move or swap of
 * save data between them through ISaveDataService. Each of the three commands passes the matching
 * service method to RunConfirmed. RunConfirmed needs both modes chosen and a Yes in a confirmation
 * alert before it calls that method with the two mode ids. The source starts as the active mode
 * and the target starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Model.Settings;
using GenshinCompanion.Core.Repositories;
using GenshinCompanion.Core.Resources;
using GenshinCompanion.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace GenshinCompanion.Core.ViewModels
{
    /// <summary>Copies, moves or swaps the save data between two modes.</summary>
    public class ModeSaveSyncViewModel : MvxViewModel
    {
        private readonly ISaveDataService _saveDataService;
        private readonly IMvxNavigationService _navigationService;
        private Mode _sourceMode;
        private Mode _targetMode;

        public ModeSaveSyncViewModel(IModeDatabaseRepository modes, ISaveDataService saveDataService, IAppSettings appSettings, IMvxNavigationService navigationService)
        {
            _saveDataService = saveDataService;
            _navigationService = navigationService;
            AllModes = modes.GetAll();
            // Null when no stored mode has the active mode's id; TargetMode is not preset here, so
            // no command runs until the user picks one.
            _sourceMode = AllModes.FirstOrDefault(m => m.Id == appSettings.ActiveMode);
            CopySaveDataCommand = new MvxAsyncCommand(() => RunConfirmed(_saveDataService.Copy));
            MoveSaveDataCommand = new MvxAsyncCommand(() => RunConfirmed(_saveDataService.Move));
            SwapSaveDataCommand = new MvxAsyncCommand(() => RunConfirmed(_saveDataService.Swap));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public List<Mode> AllModes { get; }

        public Mode SourceMode
        {
            get => _sourceMode;
            set => SetProperty(ref _sourceMode, value);
        }

        public Mode TargetMode
        {
            get => _targetMode;
            set => SetProperty(ref _targetMode, value);
        }

        public IMvxAsyncCommand CopySaveDataCommand { get; }
        public IMvxAsyncCommand MoveSaveDataCommand { get; }
        public IMvxAsyncCommand SwapSaveDataCommand { get; }
        public IMvxAsyncCommand CloseCommand { get; }

        /// <summary>Runs the change on the chosen modes once the user confirms it.</summary>
        private async Task RunConfirmed(Action<string, string> change)
        {
            // Either mode unset makes the command a silent no-op, with no alert and no change.
            if (SourceMode == null || TargetMode == null) return;
            // DisplayAlert with accept and cancel texts yields true only for the Yes button; any
            // other answer leaves the save data untouched.
            if (await Application.Current.MainPage.DisplayAlert(AppResources.AlertDialog_Title_SecurityQuestion, AppResources.ModeSaveSyncViewModel_SecurityQuestion_Message,
                    AppResources.AlertDialog_Action_Yes, AppResources.AlertDialog_Action_No))
                change(SourceMode.Id, TargetMode.Id);
        }
    }
}
