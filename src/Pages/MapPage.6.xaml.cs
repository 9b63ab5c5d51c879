using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Plugin.InAppBilling;
using Xamarin.Forms;
using DLToolkit.Forms.Controls;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Map = Mapsui.Map;
using MapControl = Mapsui.UI.Forms.MapControl;

namespace GenshinCompanion.Core.Pages {
	public partial class MapPage : MvxContentPage<MapViewModel> {
	}
}
