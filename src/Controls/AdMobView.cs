using GenshinCompanion.Core.Extensions;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>
    /// Stand-in for the ad banner (an ad service is not rebuilt): it shows no ad, only its
    /// <see cref="LoadingMessage"/>.
    /// </summary>
    public class AdMobView : View
    {
        public static readonly BindableProperty LoadingMessageProperty =
            BindableProperty.Create(nameof(LoadingMessage), typeof(string), typeof(AdMobView), null);

        public AdMobView()
        {
            HeightRequest = 50;
            LoadingMessage = new TranslateExtension { Text = "LoadingAds_Text" }.ProvideValue(null);
        }

        public string LoadingMessage
        {
            get => (string)GetValue(LoadingMessageProperty);
            set => SetValue(LoadingMessageProperty, value);
        }
    }
}
