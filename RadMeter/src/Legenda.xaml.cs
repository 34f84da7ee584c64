/*
 * Shows a localized legend page with a header, a legend image and a bottom button bar. The
 * constructor loads the XAML, hides the navigation bar, then sets text, sizes and tap handlers.
 * All sizes come from the screen dimensions held on MainPage. Taps and the back button pass
 * navigation to App.CurrentApp.OpenPage on the main thread.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Legenda : ContentPage
	{

		public Legenda()
		{
			// Must run first, since the calls below use named XAML elements that are only set up
			// here.
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			InizializzaLingua();
			InizializzaSchermo();
			InizializzaEventi();
		}

		public void InizializzaLingua()
		{	
			LabLegenda.Text = AppResources.Legenda;
		}

		public void InizializzaEventi()
		{
			var GestureButtMap = new TapGestureRecognizer();
			GestureButtMap.Tapped += (s, e) => {
				Device.BeginInvokeOnMainThread(() =>
				{
					App.CurrentApp.OpenPage(App.PAGE_MAPPA);
				});
			};
			ButtMap.GestureRecognizers.Add(GestureButtMap);

			var GestureButtCentrali = new TapGestureRecognizer();
			GestureButtCentrali.Tapped += (s, e) => {
				Device.BeginInvokeOnMainThread(() =>
				{
					App.CurrentApp.OpenPage(App.PAGE_CENTRALI);
				});
			};
			ButtCentrali.GestureRecognizers.Add(GestureButtCentrali);

			var GestureButtGeiger = new TapGestureRecognizer();
			GestureButtGeiger.Tapped += (s, e) => {
				Device.BeginInvokeOnMainThread(() =>
				{
					App.CurrentApp.OpenPage(App.PAGE_GEIGER);
				});
			};
			ButtGieger.GestureRecognizers.Add(GestureButtGeiger);

			var GestureButtImpostazioni = new TapGestureRecognizer();
			GestureButtImpostazioni.Tapped += (s, e) => {
				Device.BeginInvokeOnMainThread(() =>
				{
					App.CurrentApp.OpenPage(App.PAGE_IMPOSTAZIONI);
				});
			};
			ButtImpostazioni.GestureRecognizers.Add(GestureButtImpostazioni);
		}

		public void InizializzaSchermo()
		{
			double ScreenWidth = MainPage.ScreenWidth;
			double ScreenHeight = MainPage.ScreenHeight;

			// A base margin of one twentieth of the width; a 400-wide screen gives 20.
			double margin = ScreenWidth / 20;

			Header_logo.WidthRequest = ScreenWidth / 2.4f;
			Header.HeightRequest = ScreenWidth / 5;
			Header_logo.Margin = new Thickness(0, margin, 0, margin / 10);

			LabLegenda.Padding = new Thickness(margin / 1.5, margin * 1.4f, 0, margin * 1.4f);

			LineaPI.WidthRequest = ScreenWidth;
			LineaPI.HeightRequest = ScreenWidth / 30.8f;

			ImgLegenda.HeightRequest = ScreenHeight * 0.5;

			// Width left over after five eighth-width slots, split into 13 gaps; for 400 wide,
			// (400 - 250) / 13 ≈ 11.5.
			double margine_utilita = (ScreenWidth - (ScreenWidth / 8 * 5)) / 13;

			BarraBottom.WidthRequest = ScreenWidth;
			// 6% of the height plus about two gaps; for 400 by 800, 48 + 24.2 ≈ 72.
			BarraBottom.HeightRequest = (ScreenHeight * 0.06f) + (margine_utilita * 2.1f);

			var Thick = new Thickness(margine_utilita, margine_utilita, margine_utilita, margine_utilita);

			ButtMap.WidthRequest = ScreenWidth / 8;
			ButtCentrali.WidthRequest = ScreenWidth / 8;
			ButtGieger.WidthRequest = ScreenWidth / 6;
			ButtInfo.WidthRequest = ScreenWidth / 8;
			ButtImpostazioni.WidthRequest = ScreenWidth / 8;

			SLButtMap.Padding = Thick;
			SLButtCentrali.Padding = Thick;
			SLButtGieger.Padding = Thick;
			SLButtInfo.Padding = Thick;
			SLButtImpostazioni.Padding = Thick;
		}

		protected override bool OnBackButtonPressed(){
			Device.BeginInvokeOnMainThread(() =>
			{
				App.CurrentApp.OpenPage(App.PAGE_GEIGER);
			});
			// Returning true marks the press as handled, so the page is not popped; the Geiger
			// page opens instead.
			return true;
		}
	}
}
