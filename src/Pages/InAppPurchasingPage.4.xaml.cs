using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.ViewModels;

namespace GenshinCompanion.Core.Pages
{
	public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
	{
	}
}
