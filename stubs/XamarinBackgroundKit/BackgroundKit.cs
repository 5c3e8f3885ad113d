// Stand-in for the XamarinBackgroundKit plugin: the material views are content views that can
// be clicked; their background is a plain colour, as nothing is drawn here.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms/background", "XamarinBackgroundKit.Controls")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms/background", "XamarinBackgroundKit.MarkupExtensions")]

namespace XamarinBackgroundKit.Controls
{
	public class MaterialContentView : ContentView
	{
		public event EventHandler Clicked;

		/// <summary>A touch on the view, as the phone's screen reports it.</summary>
		public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
	}

	public class MaterialCard : MaterialContentView
	{
		public static readonly BindableProperty ClickedCommandParameterProperty =
			BindableProperty.Create(nameof(ClickedCommandParameter), typeof(object), typeof(MaterialCard));

		public object ClickedCommandParameter
		{
			get => GetValue(ClickedCommandParameterProperty);
			set => SetValue(ClickedCommandParameterProperty, value);
		}
	}
}

namespace XamarinBackgroundKit.MarkupExtensions
{
	public class BgProvider : IMarkupExtension<Brush>
	{
		public Color Color { get; set; }
		public double CornerRadius { get; set; }
		public double Elevation { get; set; }

		public Brush ProvideValue(IServiceProvider serviceProvider) => new SolidColorBrush(Color);

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}
}

namespace XamarinBackgroundKit.Android
{
	public static class BackgroundKit
	{
		// Nothing is drawn here, so there is no renderer to register.
		public static void Init() { }
	}
}
