// Stands in for Xamarin.Essentials' Share: the device's share sheet; what the app shares is handed to the host.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (string.IsNullOrEmpty(request.Text) && string.IsNullOrEmpty(request.Uri))
                throw new ArgumentException("Both the text and the uri are empty.", nameof(request));

            var body = string.IsNullOrEmpty(request.Text)
                ? request.Uri
                : string.IsNullOrEmpty(request.Uri) ? request.Text : request.Text + " " + request.Uri;
            // Unlike the library, no share sheet opens: the title, a newline and the body go to
            // Handed.
            DeviceState.Hand("share", (request.Title ?? string.Empty) + "\n" + body);
            return Task.CompletedTask;
        }
    }
}
