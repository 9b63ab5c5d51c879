/*
 * Builds one display row for a purchasable product each time LoadDataTemplate is called. The row
 * shows an icon spanning both rows, the name above the description in the middle column, and in
 * the right column the price above either a buy button or an "already purchased" label. Most
 * elements bind to the product set as the row's binding context. The buy button's command is the
 * exception: it comes from the binding context of the "ContentGrid" element, found through the
 * name scopes of parentValues, so parentValues must be assigned before a call.
 */
using System.Collections.Generic;
using GenshinCompanion.Core.Controls;
using GenshinCompanion.Core.Extensions;
using GenshinCompanion.Core.Model.Data;
using GenshinCompanion.Core.ViewModels;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GenshinCompanion.Core.Pages
{
  public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
  {
    private sealed partial class ProductTemplate
    {
      /// <summary>The page the rows are built for.</summary>
      internal InAppPurchasingPage root;

      /// <summary>The elements enclosing the rows, searched for the name scope that holds "ContentGrid".</summary>
      internal object[] parentValues;

      /// <summary>
      /// Builds a new row for a purchasable product each time it is called.
      /// </summary>
      internal object LoadDataTemplate()
      {
        // The three columns are the icon (auto), the text (star, which takes the remaining width)
        // and the price and action (auto), over two auto-height rows.
        var grid = new Grid
        {
          Margin = new Thickness(10, 20),
          HorizontalOptions = LayoutOptions.FillAndExpand,
          ColumnSpacing = 10,
          RowDefinitions =
          {
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
          },
          ColumnDefinitions =
          {
            new ColumnDefinition { Width = GridLength.Auto },
            new ColumnDefinition { Width = GridLength.Star },
            new ColumnDefinition { Width = GridLength.Auto },
          },
        };

        var image = new TintedImage
        {
          WidthRequest = 48,
          HeightRequest = 48,
          VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetRow(image, 0);
        Grid.SetColumn(image, 0);
        // The icon spans both rows so that it sits vertically centred beside the name and the
        // description.
        Grid.SetRowSpan(image, 2);
        // The file name is built from the short identifier, so a ShortIdentifier of "Pack1" yields
        // "Purchase_Pack1.png".
        image.SetBinding(TintedImage.SourceProperty, new Binding(nameof(PurchasableProduct.ShortIdentifier), stringFormat: "Purchase_{0}.png"));
        // A dynamic resource, unlike a static one, lets the tint follow changes to
        // "DefaultTextColor" at runtime.
        image.SetDynamicResource(TintedImage.ForegroundProperty, "DefaultTextColor");
        grid.Children.Add(image);

        var nameLabel = new Label
        {
          FontAttributes = FontAttributes.Bold,
        };
        Grid.SetRow(nameLabel, 0);
        Grid.SetColumn(nameLabel, 1);
        nameLabel.SetBinding(Label.TextProperty, nameof(PurchasableProduct.Name));
        grid.Children.Add(nameLabel);

        var descriptionLabel = new Label
        {
          FontSize = 12,
        };
        Grid.SetRow(descriptionLabel, 1);
        Grid.SetColumn(descriptionLabel, 1);
        descriptionLabel.SetBinding(Label.TextProperty, nameof(PurchasableProduct.Description));
        grid.Children.Add(descriptionLabel);

        var priceLabel = new Label
        {
          HorizontalOptions = LayoutOptions.End,
          Margin = new Thickness(5, 0),
        };
        Grid.SetRow(priceLabel, 0);
        Grid.SetColumn(priceLabel, 2);
        priceLabel.SetBinding(Label.TextProperty, nameof(PurchasableProduct.Price));
        grid.Children.Add(priceLabel);

        // Parents are checked in array order, and the first name scope that resolves "ContentGrid"
        // wins. Entries that are not BindableObject are skipped, and if nothing matches,
        // contentGrid stays null.
        object contentGrid = null;
        foreach (var parent in parentValues)
        {
          if (parent is BindableObject bindable)
          {
            contentGrid = NameScope.GetNameScope(bindable)?.FindByName("ContentGrid");
            if (contentGrid != null)
              break;
          }
        }

        // Translated texts are resolved once, when the row is built. The width is 70 on iOS and
        // 100 on Android.
        var buyButton = new Button
        {
          Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Button_Buy" }.ProvideValue(null),
          VerticalOptions = LayoutOptions.Center,
          HorizontalOptions = LayoutOptions.FillAndExpand,
          Margin = new Thickness(5),
          WidthRequest = new OnPlatform<double>
          {
            Platforms =
            {
              new On { Platform = new List<string> { Device.iOS }, Value = 70d },
              new On { Platform = new List<string> { Device.Android }, Value = 100d },
            },
          },
        };
        Grid.SetRow(buyButton, 1);
        Grid.SetColumn(buyButton, 2);
        // The row's own binding context is the product, so the purchase command is reached through
        // ContentGrid's binding context instead.
        buyButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PurchaseCommand", source: contentGrid));
        // The parameter is the full Identifier, not the ShortIdentifier used for the icon.
        buyButton.SetBinding(Button.CommandParameterProperty, nameof(PurchasableProduct.Identifier));
        // The buy button and purchasedLabel share cell (1, 2). The NotPurchased and Purchased
        // bindings decide which of the two is visible.
        buyButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PurchasableProduct.NotPurchased));
        grid.Children.Add(buyButton);

        var purchasedLabel = new Label
        {
          Text = (string)new TranslateExtension { Text = "InAppPurchasingPage_Label_AlreadyPurchased" }.ProvideValue(null),
          FontSize = 12,
          HorizontalTextAlignment = TextAlignment.Center,
          HorizontalOptions = LayoutOptions.Center,
          LineBreakMode = LineBreakMode.WordWrap,
          WidthRequest = new OnPlatform<double>
          {
            Platforms =
            {
              new On { Platform = new List<string> { Device.iOS }, Value = 70d },
              new On { Platform = new List<string> { Device.Android }, Value = 100d },
            },
          },
        };
        Grid.SetRow(purchasedLabel, 1);
        Grid.SetColumn(purchasedLabel, 2);
        purchasedLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(PurchasableProduct.Purchased));
        purchasedLabel.SetDynamicResource(Label.TextColorProperty, "AlternativeDisabledColor");
        grid.Children.Add(purchasedLabel);

        return grid;
      }
    }
  }
}
