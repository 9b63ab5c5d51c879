/*
 * Builds the page that lists the libraries reported by the core dependency service. Each library
 * becomes a tappable cell showing its name, trimmed version and description, with its project URL
 * passed to the view model's OpenUrlCommand. On Android, titled sections get an extra disabled
 * empty cell.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GenshinCompanion.Core.DependencyServices;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GenshinCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsedSoftwarePage : MvxContentPage<UsedSoftwareViewModel>
    {
        public UsedSoftwarePage()
        {
            InitializeComponent();

            var libraries = DependencyService.Get<ICoreService>().GetUsedLibraries();

            foreach (var lib in libraries)
            {
                var libraryCell = new Controls.SettingsActionCell
                {
                    Text = GetLibraryName(lib.Name, lib.UsedVersion),
                    Detail = lib.Description,
                    CommandParameter = lib.ProjectUrl
                };
                // The binding has no source, so it resolves against the cell's inherited
                // BindingContext, which is the page's view model.
                libraryCell.SetBinding(TextCell.CommandProperty, new Binding("OpenUrlCommand"));

                LibrariesTable.Add(libraryCell);
            }

            if (Device.RuntimePlatform == "Android")
            {
                // Sections with a null or empty title are skipped and get no padding cell.
                var tableSections = ContentTable.Root.Where(s => !string.IsNullOrEmpty(s.Title));
                foreach (var section in tableSections)
                {
                    // Logo kommt ab Android11 direkt bis an die Section
                    section.Add(new TextCell { Text = string.Empty, IsEnabled = false });
                }
            }
        }

        // Remove some develop information from version string
        private string GetLibraryName(string name, string version)
        {
            // Takes the first run of digits with optional dot groups. For example,
            // "2.4.1-beta+sha" gives "2.4.1", and "v10" gives "10".
            var match = Regex.Match(version, @"(?<version>\d+(\.\d+)*)");

            // A version containing no digits leaves just the bare name, with no empty parentheses.
            if (!match.Success)
                return name;

            return name + " (" + match.Groups["version"].Value + ")";
        }
    }
}
