/*
 * Runs a swipeable first-launch tutorial. The constructor wires the close tap, may store a
 * language code taken from the device culture, fills the slide texts from resources and stores a
 * default setting. Tapping the close label or reaching the sixth page both end the tutorial: it is
 * marked as seen and the Geiger page opens on the main thread.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Tutorial : CarouselPage
  {
    public Tutorial()
    {
      InitializeComponent();
      InizializzaEventi();
      InizializzaLingua();

      InizializzaImpostazioniDefault();
      NavigationPage.SetHasNavigationBar(this, false); // nasconde la barra di navigazione 
    }


    public void InizializzaLingua()
    {
      string culture = CultureInfo.CurrentCulture.Name;

      // Checks are substring tests on the full culture name, and the first match wins. For
      // example, "it-IT" saves "it". A culture matching none of these saves no "Lingua" value.
      if (culture.Contains("it"))
        Uty.SalvaImpostazioni("Lingua", "it");
      else if (culture.Contains("en"))
        Uty.SalvaImpostazioni("Lingua", "en");
      else if (culture.Contains("ja"))
        Uty.SalvaImpostazioni("Lingua", "ja");
      else if (culture.Contains("fr"))
        Uty.SalvaImpostazioni("Lingua", "fr");
      else if (culture.Contains("es"))
        Uty.SalvaImpostazioni("Lingua", "es");
      else if (culture.Contains("pt"))
        Uty.SalvaImpostazioni("Lingua", "pt");
      else if (culture.Contains("de"))
        Uty.SalvaImpostazioni("Lingua", "de");
      else if (culture.Contains("ru"))
        Uty.SalvaImpostazioni("Lingua", "ru");
      else if (culture.Contains("zh"))
        Uty.SalvaImpostazioni("Lingua", "zh");

      Step1_desc.Text = AppResources.Tutorial_txt1;
      Step1_b_desc.Text = AppResources.Tutorial_txt1_b;
      Step2_desc.Text = AppResources.Tutorial_txt2;
      Step3_desc.Text = AppResources.Tutorial_txt3;
      Step4_desc.Text = AppResources.Tutorial_txt4;
      ChiudiTutorial.Text = AppResources.ChiudiTutorial;
    }

    public void InizializzaEventi()
    {
      TapGestureRecognizer ChiudiTutorialClickEvent = new TapGestureRecognizer();
      ChiudiTutorialClickEvent.Tapped += (s, e) =>
      {
        FineTutorial();
      };
      ChiudiTutorial.GestureRecognizers.Add(ChiudiTutorialClickEvent);

    }


    protected override void OnCurrentPageChanged()
    {
      base.OnCurrentPageChanged();
      // Index 5 is the sixth child, so swiping onto it ends the tutorial at once.
      if (Children.IndexOf(CurrentPage) == 5) FineTutorial();
    }

    
    private void FineTutorial()
    {
      // The seen flag is saved before navigating, all inside one main-thread callback.
      Device.BeginInvokeOnMainThread(() =>
      {
        Uty.SalvaImpostazioni("isTutorialVisto", "OK");

        App.CurrentApp.OpenPage(App.PAGE_GEIGER);

      });

    }

    public void InizializzaImpostazioniDefault()
    {
      // Overwrites "Selettore1" with "GPS" every time this page is constructed.
      Uty.SalvaImpostazioni("Selettore1", "GPS"); 
    }


  }
}
