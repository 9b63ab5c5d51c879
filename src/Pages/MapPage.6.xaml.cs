using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Plugin.InAppBilling;
using Xamarin.Forms;
using static GenshinCompanion.Core.Utils.Static;
using DLToolkit.Forms.Controls;
using GenshinCompanion.Core.DataServices;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.Services;
using GenshinCompanion.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using GenshinCompanion.Core.Model.Json;
using GenshinCompanion.Core.TileSource;
using GenshinCompanion.Core.Utils;
using Map = Mapsui.Map;
using MapControl = Mapsui.UI.Forms.MapControl;

namespace GenshinCompanion.Core.Pages {
	public partial class MapPage : MvxContentPage<MapViewModel> {
	}
}
