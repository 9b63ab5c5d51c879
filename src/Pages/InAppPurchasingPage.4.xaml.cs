using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
	{
		/// <summary>
		/// The page opens as the detail pane of the master-detail layout, wrapped in a navigation
		/// page.
		/// </summary>
		public InAppPurchasingPage()
		{
			// The buy button binds to PurchaseCommand through the ContentGrid binding context, so
			// keep that name in the XAML.
			InitializeComponent();
		}
	}
}
