using MvvmCross.Forms.Views;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages {
	public partial class MapPage : MvxContentPage<MapViewModel> {
	}
}
