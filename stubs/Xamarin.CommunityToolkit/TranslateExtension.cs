// Stand-in for Xamarin.CommunityToolkit.Extensions.TranslateExtension (Xamarin.CommunityToolkit): {xct:Translate Key}
// gives a one-way binding to LocalizationResourceManager.Current["Key"], so the text follows the current culture.
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.CommunityToolkit.Extensions
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationResourceManager.Current);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
