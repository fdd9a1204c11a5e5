/*
 * Shows an HTML fragment in a web view by wrapping it in a full page with a style block, and sends
 * any navigation away from local files to the system instead. Setting Html runs HtmlChanged, which
 * calls UpdateHtml. A theme change re-runs UpdateHtml with the current Html, so the theme-derived
 * colors refresh. A set Css replaces the built-in stylesheet, but Css has no change callback, so a
 * new Css value only takes effect on the next Html or theme change.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelroVik.Views
{
	public class HtmlViewer : WebView
	{
		public static readonly BindableProperty CssProperty =
			BindableProperty.Create(nameof(Css), typeof(string), typeof(HtmlViewer), null);

		public string Css
		{
			get => (string)GetValue(CssProperty);
			set => SetValue(CssProperty, value);
		}

		public static readonly BindableProperty HtmlProperty =
			BindableProperty.Create(nameof(Html), typeof(string), typeof(HtmlViewer), null, propertyChanged: HtmlChanged);

		public string Html
		{
			get => (string)GetValue(HtmlProperty);
			set => SetValue(HtmlProperty, value);
		}

		public HtmlViewer()
		{
			Xamarin.Forms.Application.Current.RequestedThemeChanged += (s,a) =>
			{
				UpdateHtml(Html);
			};
			Navigating += OnNavigating;
		}

		async void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
			var url = e.Url;
            // Local file URLs, including the Android asset base URL set in UpdateHtml, load inside
            // the view; every other navigation is canceled here.
            if (url.StartsWith("file://")) return;
			e.Cancel = true;

			// The case-insensitive prefix test matches both http and https, which open in the
			// external browser; any other scheme goes to the launcher.
			if (url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
			{
				Browser.OpenAsync(e.Url, BrowserLaunchMode.External);
			}
			else
			{
				await Launcher.TryOpenAsync(url);
			}
		}

		static void HtmlChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			// The cast uses as, so a non-string value becomes null and UpdateHtml ignores it.
			if (bindable is HtmlViewer hw) hw.UpdateHtml(newvalue as string);
		}

		void UpdateHtml(string html)
		{
			// Null or empty HTML returns early, so the previously shown Source stays in place.
			if (string.IsNullOrEmpty(html)) return;

			var source = new HtmlWebViewSource();
			// On Android, relative references in the HTML resolve against the app's bundled
			// assets.
			if (Device.RuntimePlatform == Device.Android) source.BaseUrl = @"file:///android_asset/";

            var css = string.Empty;
            if (!string.IsNullOrEmpty(Css)) css = Css;
            else
            {
                var colorText = App.GetThemeColor("ui-text").ToHex();
                var colorPrimary = App.GetThemeColor("ui-primary").ToHex();

                // ToHex gives #AARRGGBB, so an opaque color such as #FF336699 becomes the CSS form
                // #336699, while a translucent color keeps all eight digits.
                colorText = colorText.Replace("#FF", "#");
                colorPrimary = colorPrimary.Replace("#FF", "#");
                
                css = @"
                        @font-face {
                            font-family: SourceSansPro;
                            src: url('https://fonts.googleapis.com/css2?family=Source+Sans+Pro&display=swap');
                        }

                        body {
                            font-family: SourceSansPro;
                            font-size: 16px;
                        }

                        h1,h2,h3 {
                            font-weight: 600;
                        }

                        h1 {
                            font-size: 32px;
                        }

                        h2 {
                            font-size: 28px;
                        }

                        h3 {
                            font-size: 24px;
                        }
                    ";
                // These rules come after the fixed rules, so the theme colors set the body text
                // and link colors.
                css += "body {color: " + colorText + ";}";
                css += "a {color: " + colorPrimary + ";}";
            }


            // The viewport tag fixes the page to the device width at scale 1 and blocks zooming.
            var finalHtml = "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/><html><head><style>" + css + "</style></head><body>" + html + "</body></html>";
			source.Html = finalHtml;
			this.Source = source;
		}
	}
}
