using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
	/// <summary>
	/// Pushed by the information row of Impostazioni, so back returns there.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Informazioni : ContentPage
	{
		public Informazioni()
		{
			InitializeComponent();

			InizializzaLingua();
		}

		public void InizializzaLingua()
		{
			LabInformazioni.Text = AppResources.Informazioni;
			LabDisclaimer.Text = AppResources.Disclaimer;
		}
	}
}
