/*
 * A tab page, not wrapped in a navigation page, whose XAML-compiled layout is bound through
 * MvvmCross to InAppPurchasingSubscriptionViewModel.
 */
using FFImageLoading.Forms;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.ViewModels;
using GenshinCompanion.Resources;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GenshinCompanion.Core.Model.Data;

namespace GenshinCompanion.Core.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
  public partial class InAppPurchasingSubscriptionPage : MvxContentPage<InAppPurchasingSubscriptionViewModel>
  {
    public InAppPurchasingSubscriptionPage()
    {
      // Builds the elements declared in the XAML, so any named element is null until this call
      // returns.
      InitializeComponent();
    }
  }
}
