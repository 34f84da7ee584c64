/*
 * Drives the main meter screen: it sizes the gauge to the display, applies the saved skin and
 * settings, and wires the taps. After that, a one-second timer runs the screen. On each tick the
 * timer picks a position from either the saved manual city or the GPS fix, requests a radiation
 * reading for it when none is current, and shows the value. It then plays a looping clip chosen by
 * value band, turns the needle and sets the LED. Most state lives in static fields, in DatiSensori
 * and in the stored settings read through Uty, so it is shared with other pages and timer ticks.
 * Because of this, the order of steps inside a tick matters.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Plugin.SimpleAudioPlayer;
using Stormlion.ImageCropper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace RadMeter
{
	[DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
		
        public static bool isDebug = false;
        static bool isEmulated   = false;
        

        public static bool isBannerTest = false;
        public static bool isNotViewBanner = false;



        public static string url_aggiornamentoAndroid = "https://play.google.com/store/apps/details?id=it.lanbenix.radiationscanpro";
        public static string url_aggiornamentoIos = "https://apps.apple.com/us/app/professional-barometer/id1497887529";
        /// <summary>
        /// Countdown in timer ticks for the GPS-disabled alert: set to 10 when the alert is shown
        /// and decremented once per tick, so the alert can come back only after it reaches zero.
        /// </summary>
        int AvvisoGps;
        /// <summary>
        /// Counts timer ticks; only the value 1 is used, to measure the real layout height once
        /// after the first tick.
        /// </summary>
        int qcont;
        /// <summary>
        /// Ticks left before the next interstitial request; it is reset from the default, so with
        /// 60 and a one-second timer an ad is requested about once a minute.
        /// </summary>
        public static int check_interstiziale = 60;
        public static int check_interstiziale_default = 60;


        public static double ScreenWidth=0;
        public static double ScreenHeight=0;
        public static double ScreenDensity=0;


        public static string NomeCitta = "";
        public static bool isAudioOn = true;
        /// <summary>
        /// Set before a reading request is awaited, so ticks that fire while the request is pending
        /// do not start another one.
        /// </summary>
        public static bool isScaricamentoDatiInCorso = false;
        /// <summary>
        /// Last reading processed by the timer. Setting it to -1 makes the next tick see a change
        /// and replay the matching clip.
        /// </summary>
        static double valore_old = 0;
        static double angolo_old = 0;
        /// <summary>
        /// Ticks during which periodic needle updates are skipped. RuotaLancetta sets it to 2 and
        /// each tick lowers it, so the needle moves at most every other tick.
        /// </summary>
        static int isInRotazione = 0;
        public static bool isAppAttiva =true;


        public MainPage()
        {
            InitializeComponent();

            // A stored value that converts to 0 is treated as skin 1, so the skin id is always
            // non-zero before any image is chosen.
            int idskin = Uty.ConvertToInt32(Uty.CaricaImpostazioni("Skin"));
            if(idskin == 0)
            {
                idskin = 1;
            }

            Skin.IDSKIN = idskin;

            // Layout runs before the skin images are assigned, and both run before the timer
            // starts, so the first tick finds sized and populated controls.
            InizializzaSchermo();
            InizializzaValoriPredefiniti();
            InizializzaEventi();

            // Cleared before starting so a stop flag left set by earlier code does not end the new
            // timer on its first tick.
            App.isFermaTimer = false;
            AvviaTimer();

            NavigationPage.SetHasNavigationBar(this, false);
            CaricaInterstiziale();

            // An initial rotation with no animation snaps the needle to the zero position, at
            // angle -55.
            angolo_old = 0;
            RuotaLancetta(0,true);

            // Runs on a worker thread: it starts GPS, downloads the full list, then sorts its
            // powerplants by distance from the current point so nearer entries come first.
            Task.Run(async () =>
            {             
                await Gps.AvviaGPS();
                await WebService.getAllDatiLANBENIX();
                DatiSensori.listaOrdinata = DatiSensori.ListaDatiServer.powerplants.OrderBy(o => o.DistanzaDaPunto()).ToList();
            }
            );

        }



        public void InizializzaSchermo()
        {
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            double scrWidth = mainDisplayInfo.Width;
            double scrHeight = mainDisplayInfo.Height;
            double scrDensity = mainDisplayInfo.Density;

            // Width and height are swapped when the display reports landscape, so the layout is
            // always computed for portrait.
            if(scrWidth > scrHeight)
            {
                double c = scrHeight;
                scrHeight = scrWidth;
                scrWidth = c;
            }

            ScreenDensity = scrDensity;
            // Pixels become device-independent units. For example, 1080 x 2340 at density 2.75
            // gives about 392.7 x 850.9.
            scrWidth = scrWidth / scrDensity;
            scrHeight = scrHeight / scrDensity;


            // Once AggiornaLabel has stored the measured page height, that value replaces the
            // computed height on this and later runs.
            double newAltezzaMax = Uty.CaricaImpostazioniDouble("AltezzaSchermo");
            if(newAltezzaMax > 0)
            {
                scrHeight = newAltezzaMax;
            }

            ScreenWidth = scrWidth;
            ScreenHeight = scrHeight;

            
            // Only the exact value "OK" keeps the screen on; any other stored value turns keep-on
            // off.
            string sempreAttivo = Uty.CaricaImpostazioni("SchermoSempreAttivo");
            if (sempreAttivo == "OK")
            {
                DeviceDisplay.KeepScreenOn = true;
            }
            else
            {
                DeviceDisplay.KeepScreenOn = false;
            }


            
            // For a width of 392.7 this is about 5.01, so the header gets a top padding of about
            // 10.
            double corregg4 = (scrWidth / 78.4f);


            Contenitore.WidthRequest = scrWidth;
            Contenitore.HeightRequest = scrHeight;
            
            ButtCercaCitta.WidthRequest = scrWidth *0.8f;
            ButtScattaFoto.WidthRequest = scrWidth * 0.2f;

            Header.Padding = new Thickness(0, corregg4 * 2, 0, 0);


            if(Skin.IDSKIN == 1)
            {
                // With a height of 850.9 this gives about 127.4, which becomes a negative bottom
                // margin that lets the frame extend past the bottom edge in skin 1.
                double toppschermo = scrHeight / 6.68;
                RiquadroTutto.Margin = new Thickness(0, 0, 0, -toppschermo);
            }



            // Worked example for 392.7 x 850.9: the ratio is 2.167, so formula_prop is about 0.187
            // and newStep about 53, which lifts the buttons 53 units. A ratio below about 1.98
            // makes the step negative and moves them the other way.
            var formula_prop = scrHeight / scrWidth - 2.05 + 0.07f;

            var newStep = (scrHeight * formula_prop) / 3;
            PulsantiGL.Margin = new Thickness(0, -newStep, 0, newStep);


            
            SLPuls1.WidthRequest = scrWidth * 0.50;
            SLPuls2.WidthRequest = scrWidth * 0.50;
            Selettore_Puls1.HeightRequest = scrWidth * 0.7f / 2.2f;
            Selettore_Puls2.HeightRequest = scrWidth * 0.7f / 4;
            
            
            Sfondo_Val.WidthRequest = scrWidth;
            Sfondo_Val.HeightRequest = scrWidth / 2.7f;
                        


            // Spacing for the bottom bar, equal to 3/8 of the width split into 13 parts. For a
            // width of 392.7 it is about 11.3, and the bar height is then 0.06 x 850.9 + 2.1 x
            // 11.3, about 74.8.
            var sBarra = (scrWidth - (scrWidth / 8.0) * 5) / 13.0;
            BarraBottom.WidthRequest = scrWidth;
            BarraBottom.HeightRequest = (scrHeight * 0.06f) + ((sBarra) *2.1f);
            Thickness spessore_bar = new Thickness(sBarra, sBarra, sBarra, sBarra);
            ButtMap.WidthRequest = scrWidth / 8;
            ButtCentrali.WidthRequest = scrWidth / 8;
            ButtGieger.WidthRequest = scrWidth / 6;
            ButtInfo.WidthRequest = scrWidth / 8;
            ButtImpostazioni.WidthRequest = scrWidth / 8;
            SLButtMap.Padding = spessore_bar;
            SLButtCentrali.Padding = spessore_bar;
            SLButtGieger.Padding = spessore_bar;
            SLButtInfo.Padding = spessore_bar;
            SLButtImpostazioni.Padding = spessore_bar;


        }


        public void InizializzaValoriPredefiniti()
        {
            string linguaSalvata = Uty.CaricaImpostazioni("Lingua");
            try
            {
                // Only a two-letter code is applied. A code that CultureInfo rejects throws, and
                // the empty catch leaves the current UI culture unchanged.
                if (linguaSalvata != "" && linguaSalvata.Length == 2)
                {
                    System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo(linguaSalvata, false);
                }
            }
            catch
            { }
            
            LabUnitaMisura.TextColor = Skin.getColoreTestoSuSfondoContrastoAlto();
            LabValoreRadiazione.TextColor = Skin.getColoreTestoSuSfondoContrastoAlto();
            LabNomeCitta.TextColor = Skin.getColoreTestoSuSfondoContrastoAlto();
            
            ButtCercaCitta.Source = Skin.getNomeCercaCitta();
            ButtScattaFoto.Source = Skin.getNomeScattaFoto();
            ImgSfondo.Source = Skin.getNomeSfondo();
            Base.Source = Skin.getNomeQuadrante();
            Lancetta.Source = Skin.getNomeLancetta();
            Led.Source = Skin.getNomeQuadranteSpia_off();


            // The separate values background image is shown only for skin 2.
            if (Skin.IDSKIN == 2)
            {
                ImgSfondoValori.IsVisible = true;
            }
            else
            {
                ImgSfondoValori.IsVisible = false;
            }

            // Any stored value other than "GPS" shows the manual switch, and any value other than
            // "ON" shows audio off and disables audio.
            if(Uty.CaricaImpostazioni("Selettore1").Equals("GPS"))
            {
                Selettore_Puls1.Source = Skin.getNomeSelettore1_gps();
            }
            else
            {
                Selettore_Puls1.Source = Skin.getNomeSelettore1_man();
            }


            if (Uty.CaricaImpostazioni("Selettore2").Equals("ON"))
            {
                Selettore_Puls2.Source = Skin.getNomeSelettore2_on();
                isAudioOn = true;
            }
            else
            {
                Selettore_Puls2.Source = Skin.getNomeSelettore2_off();
                isAudioOn = false;
            }
        }


        public void InizializzaEventi()
        {


            var ClickPulsanteCerca = new TapGestureRecognizer();
            // Each tap handler marshals to the main thread before navigating, because navigation
            // must run on the UI thread.
            ClickPulsanteCerca.Tapped += (s, e) => {                
                Device.BeginInvokeOnMainThread(async () => {

                    await Navigation.PushModalAsync(new CercaCitta());

                });
            };
            ButtCercaCitta.GestureRecognizers.Add(ClickPulsanteCerca);



            var ClickPulsanteFoto = new TapGestureRecognizer();
            ClickPulsanteFoto.Tapped += (s, e) => {
                Device.BeginInvokeOnMainThread( () => {

                    ScattaFoto();
                });
            };
            ButtScattaFoto.GestureRecognizers.Add(ClickPulsanteFoto);



            var ClickPulsanteButtMenuCentrali = new TapGestureRecognizer();
            ClickPulsanteButtMenuCentrali.Tapped += (s, e) => {
                Device.BeginInvokeOnMainThread(() => {

                    App.CurrentApp.OpenPage(App.PAGE_CENTRALI);
                });
            };
            ButtCentrali.GestureRecognizers.Add(ClickPulsanteButtMenuCentrali);


            var ClickPulsanteButtMenuInfo = new TapGestureRecognizer();
            ClickPulsanteButtMenuInfo.Tapped += (s, e) => {
                Device.BeginInvokeOnMainThread(() => {

                    App.CurrentApp.OpenPage(App.PAGE_LEGENDA);
                });
            };
            ButtInfo.GestureRecognizers.Add(ClickPulsanteButtMenuInfo);


            var ClickPulsanteImpostazioni = new TapGestureRecognizer();
            ClickPulsanteImpostazioni.Tapped += (s, e) => {

                Device.BeginInvokeOnMainThread( async () => {

                    App.CurrentApp.OpenPage(App.PAGE_IMPOSTAZIONI);

                });
            };
            ButtImpostazioni.GestureRecognizers.Add(ClickPulsanteImpostazioni);


            var ClickPulsanteMappa = new TapGestureRecognizer();
            ClickPulsanteMappa.Tapped += (s, e) => {

                Device.BeginInvokeOnMainThread(async () => {
                    App.CurrentApp.OpenPage(App.PAGE_MAPPA);
                });
            };
            ButtMap.GestureRecognizers.Add(ClickPulsanteMappa);






            var ClickSelettore1 = new TapGestureRecognizer();
            ClickSelettore1.Tapped += (s, e) => {
                // The current state is read from the switch image itself. A file image source
                // prints as "File: " followed by its name, so the state is GPS unless the image is
                // exactly the manual one.
                if (Selettore_Puls1.Source.ToString() == "File: " + Skin.getNomeSelettore1_man())
                {
                    //Passo a GPS
                    Selettore_Puls1.Source = Skin.getNomeSelettore1_gps();
                    Uty.SalvaImpostazioni("Selettore1", "GPS");
                    // Clearing the flag and the city name makes the next tick request a new
                    // reading and look up a new city name for the GPS position.
                    DatiSensori.isDatiRadiazioneAggiornati = false;
                    NomeCitta = "";
                    LabValoreRadiazione.Text = "-.---";
                    LabNomeCitta.Text = "";
                    PlayAudioSwitch("Audio.switch_1.mp3");
                }
                else
                {
                    //Passo a Manuale
                    Selettore_Puls1.Source = Skin.getNomeSelettore1_man();
                    Uty.SalvaImpostazioni("Selettore1", "MANUALE");
                    LabValoreRadiazione.Text = "-.---";
                    LabNomeCitta.Text = "";
                    PlayAudioSwitch("Audio.switch_2.mp3");

                    string posizionesalvata = Uty.CaricaImpostazioni("PosizioneCorrenteManuale");
                    // With no usable saved position (empty, or five characters or fewer), the city
                    // search page opens so the user can pick one; otherwise the saved position is
                    // reused and only the reading is marked stale.
                    if (posizionesalvata == "" || posizionesalvata.Length <= 5)
                    {

                        Device.BeginInvokeOnMainThread(async () => {

                            await Navigation.PushModalAsync(new CercaCitta());

                        });
                    }
                    else
                    {
                        DatiSensori.isDatiRadiazioneAggiornati = false;
                    }

                }
            };
            Selettore_Puls1.GestureRecognizers.Add(ClickSelettore1);


            var ClickSelettore2 = new TapGestureRecognizer();
            ClickSelettore2.Tapped += (s, e) => {
                // The audio state is also read from the image. Resetting valore_old to -1 makes
                // the next tick treat the reading as changed; turning audio on also replays the
                // band clip at once through RiattivaAudio.
                if (Selettore_Puls2.Source.ToString() == "File: " + Skin.getNomeSelettore2_on())
                {
                    Selettore_Puls2.Source = Skin.getNomeSelettore2_off();
                    isAudioOn = false;
                    valore_old = -1;
                    StopAudio();
                    Uty.SalvaImpostazioni("Selettore2", "OFF");
                    PlayAudioSwitch("Audio.switch_2.mp3");
                }
                else
                {
                    Selettore_Puls2.Source = Skin.getNomeSelettore2_on();
                    isAudioOn = true;
                    valore_old = -1;
                    Uty.SalvaImpostazioni("Selettore2", "ON");
                    RiattivaAudio();
                    PlayAudioSwitch("Audio.switch_1.mp3");
                }
            };
            Selettore_Puls2.GestureRecognizers.Add(ClickSelettore2);


            var ClickLanciaAllarme = new TapGestureRecognizer();
            // Tapping the main panel jumps the needle to full scale (20, angle 52.9), plays the
            // highest-band clip and lights the LED. Because valore_old becomes -1 and
            // isInRotazione becomes 2, the next tick replays the clip for the real reading, while
            // the needle stays at full scale for about two ticks before returning.
            ClickLanciaAllarme.Tapped += (s, e) => {
                Device.BeginInvokeOnMainThread(() => {

                    RuotaLancetta(20, true);
                    if (isAudioOn)
                    {
                        PlayAudio("Audio.v_5_over.mp3");
                        valore_old = -1;
                    }
                    Led.Source = Skin.getNomeQuadranteSpia_on();


                });
            };
            RiquadroPrincipale.GestureRecognizers.Add(ClickLanciaAllarme);
        }

        public void AvviaTimer()
        {
            // Fires every second on the UI thread. Returning false stops it, and the stop flag is
            // cleared first so a later AvviaTimer call is not stopped at once.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                AggiornaLabel();
                if (App.isFermaTimer)
                {
                    App.isFermaTimer = false;
                    return false;
                }
                return true;
            });
        }

        public void AggiornaLabel()
        {

            Device.BeginInvokeOnMainThread(async () =>
            {


                // A skin change reloads every skin image and snaps the needle back to zero so it
                // matches the new dial.
                if(Skin.isSkinChanged())
                {
                    InizializzaValoriPredefiniti();
                    RuotaLancetta(0, true);
                }

                qcont++;
                // On the first tick the page has been laid out, so its real height is stored and
                // the layout is recomputed with it.
                if(qcont == 1)
                {
                    double myAltezza = Sfondo.Height;
                    Uty.SalvaImpostazioniDouble("AltezzaSchermo", myAltezza);
                    InizializzaSchermo();
                }




                // As for the switch image, any value other than "GPS" is the manual position.
                if (!Uty.CaricaImpostazioni("Selettore1").Equals("GPS"))
                {
                    if (DatiSensori.PosizioneCorrenteManuale != null)
                    {
                        // A manual position that is all zeros with no name is filled from the
                        // saved "lat#lon#name" string, for example "45.5#9.2#CityName". Only a
                        // string with exactly three parts is used, so a name containing '#' leaves
                        // the position empty.
                        if (DatiSensori.PosizioneCorrenteManuale.latitudine == 0 && DatiSensori.PosizioneCorrenteManuale.longitudine == 0 && DatiSensori.PosizioneCorrenteManuale.NomeCitta == "")
                        {
                            string posizionesalvata = Uty.CaricaImpostazioni("PosizioneCorrenteManuale");

                            if (posizionesalvata != "")
                            {
                                string[] mystring = posizionesalvata.Split('#');
                                if (mystring.Length == 3)
                                {
                                    DatiSensori.PosizioneCorrenteManuale.latitudine = Uty.ConvertToDouble(mystring[0]);
                                    DatiSensori.PosizioneCorrenteManuale.longitudine = Uty.ConvertToDouble(mystring[1]);
                                    DatiSensori.PosizioneCorrenteManuale.NomeCitta = mystring[2];
                                }
                            }
                        }                        
                        
                        if(DatiSensori.PosizioneCorrenteManuale.NomeCitta != "")
                        {
                            NomeCitta = DatiSensori.PosizioneCorrenteManuale.NomeCitta;
                        }

                        // A reading is requested only when none is current and no request is
                        // pending. The skin images are reloaded first, which also re-reads both
                        // switch settings.
                        if(!isScaricamentoDatiInCorso && !DatiSensori.isDatiRadiazioneAggiornati)
                        {
                            InizializzaValoriPredefiniti();
                            isScaricamentoDatiInCorso = true;
                            await WebService.getRadiazioneLANBENIX(DatiSensori.PosizioneCorrenteManuale.latitudine, DatiSensori.PosizioneCorrenteManuale.longitudine,true);
                        }


                        
                    }
                }
                else
                { 
                    // Trace of the countdown while GPS stays disabled: tick 1 sets 10, shows the
                    // alert and drops to 9; tick 2 drops to 8 and retries GPS; tick 10 reaches 0;
                    // tick 11 shows the alert again. The alert therefore repeats about every ten
                    // seconds.
                    if (DatiSensori.isSensoreGpsDisabilitato && AvvisoGps <= 0)
                    {
                        AvvisoGps = 10;
                        OnAlertYesNoClicked(AppResources.GPSNonAttivo,
                            AppResources.GPSNonAttivo_dec,
                            AppResources.Si,
                        AppResources.No, 1);
                    }


                    if(AvvisoGps > 0)
                    {
                        AvvisoGps--;
                    }

                    if(AvvisoGps == 8)
                    {
                        if (DatiSensori.isSensoreGpsDisabilitato && !DatiSensori.isDatiGpsAggiornati)
                        {
                            Gps.AvviaGPS();
                        }
                    }




                    // A reading is requested only after a GPS fix exists. The city name is looked
                    // up only while it is empty, which happens after switching to GPS.
                    if (DatiSensori.isDatiGpsAggiornati)
                    {


                        if (!isScaricamentoDatiInCorso && !DatiSensori.isDatiRadiazioneAggiornati)
                        {
                            isScaricamentoDatiInCorso = true;
                            await WebService.getRadiazioneLANBENIX(DatiSensori.PosizioneCorrenteGps.latitudine, DatiSensori.PosizioneCorrenteGps.longitudine,true);
                        }

                        if(NomeCitta == "")
                        {
                            NomeCitta = await Uty.getNomeCitta();
                        }
                        
                    }
                    



                }

                
                // In emulated mode each tick adds 0.5 to the reading, which sweeps the display
                // through every band.
                if(isEmulated)
                {
                    DatiSensori.ms_medio = DatiSensori.ms_medio + 0.5;
                }

                LabNomeCitta.Text = NomeCitta;
                // A reading of zero or below is shown as the placeholder "-.---", and a positive
                // one is shown with three decimals.
                if (DatiSensori.ms_medio > 0)
                {
                    LabValoreRadiazione.Text = string.Format("{0:0.000}", DatiSensori.ms_medio);
                }
                else
                {
                    LabValoreRadiazione.Text = "-.---";
                }



                // A clip is loaded only when the reading changes, so a steady value keeps the
                // current looping clip without reloading it. The bands are [0,1), [1,2), [2,3),
                // [3,4), [4,5) and 5 or more; for example, 2.4 plays v_2_3. A negative reading
                // plays nothing.
                if (valore_old != DatiSensori.ms_medio && isAudioOn)
                {
                    if (DatiSensori.ms_medio >= 0 && DatiSensori.ms_medio < 1)
                    {
                        PlayAudio("Audio.v_0_1.mp3");
                    }
                    else if (DatiSensori.ms_medio >= 1 && DatiSensori.ms_medio < 2)
                    {
                        PlayAudio("Audio.v_1_2.mp3");
                    }
                    else if (DatiSensori.ms_medio >= 2 && DatiSensori.ms_medio < 3)
                    {
                        PlayAudio("Audio.v_2_3.mp3");
                    }
                    else if (DatiSensori.ms_medio >= 3 && DatiSensori.ms_medio < 4)
                    {
                        PlayAudio("Audio.v_3_4.mp3");
                    }
                    else if (DatiSensori.ms_medio >= 4 && DatiSensori.ms_medio < 5)
                    {
                        PlayAudio("Audio.v_4_5.mp3");
                    }
                    else if (DatiSensori.ms_medio >= 5)
                    {
                        PlayAudio("Audio.v_5_over.mp3");
                    }
                }

                valore_old = DatiSensori.ms_medio;


                // This is lowered before the needle call, so after a rotation the next tick is
                // skipped and the one after it moves the needle, about every two seconds.
                if(isInRotazione > 0)
                {
                    isInRotazione--;
                }


                RuotaLancetta(valore_old,false);


                // The LED lights at 5 or more, the same threshold as the highest audio band.
                if(valore_old >= 5)
                {
                    Led.Source = Skin.getNomeQuadranteSpia_on();
                }
                else
                {
                    Led.Source = Skin.getNomeQuadranteSpia_off();
                }
                
                

                check_interstiziale--;
                if(check_interstiziale <= 0)
                {
                    check_interstiziale = check_interstiziale_default;
                    CaricaInterstiziale();
                }
                

            });
        }



        /// <summary>
        /// Maps a reading to a needle angle and animates the needle. Values are clamped to 0..20.
        /// Up to 5 the scale is linear, at 18 degrees per unit from -55, so 2 gives -19 and 5 gives
        /// 35. From 5 to 10 it uses 1.88 per unit, so 7 gives 38.76 and 10 gives 44.4. Above 10 it
        /// uses 0.85 per unit, so 20 gives 52.9. Periodic calls are ignored while isInRotazione is
        /// positive, while initial calls always run, snap with a duration of 0 and restart the skip
        /// window.
        /// </summary>
        public void RuotaLancetta(double valore, bool isRotazioneIniziale)
        {            
            if (valore > 20)
            {
                valore = 20;
            }

            if(valore < 0)
            {
                valore = 0;
            }


            if(isInRotazione > 0 && !isRotazioneIniziale)
            {
                return;
            }

            isInRotazione = 2;



            double angolo = 0;
            angolo = valore * 18 - 55;



            if (valore > 5)
            {
                if (valore > 5 && valore <= 10)
                {
                    angolo = 35 + (valore - 5) * 1.88f;
                }
                else if (valore > 10)
                {
                    angolo = 44.40f + (valore - 10) * 0.85f;
                }
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                uint mydurata = 500;
               
                if (isEmulated)
                {
                    mydurata = 500;
                }
                if(isRotazioneIniziale)
                {
                    mydurata = 0;
                }

                await Lancetta.RotateTo(angolo, mydurata);
                angolo_old = angolo;
            });



        }




        private void ScattaFoto()
        {

            var img = new Image();

            // Opens a square, rectangle-shaped cropper over this page; on success the cropped file
            // is opened as a stream and passed to a new Foto page on the main thread.
            var cropper = new ImageCropper
            {
                AspectRatioX = 1,
                AspectRatioY = 1,
                CropShape = ImageCropper.CropShapeType.Rectangle,

                // A function that's called when the cropping functionality
                // is completed.
                Success = (imageFile) =>
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ImageSource imgSource = ImageSource.FromFile(imageFile);
                        Stream stream = new StreamReader(imageFile).BaseStream;

                        await Navigation.PushAsync(new Foto(stream));
                    });

                }
            };
            cropper.Show(this);


        }




        public void CaricaInterstiziale()
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                // The ad is requested only while the app is marked active, so ticks and the
                // constructor call do nothing when the app is inactive.
                if (isAppAttiva)
                {
                    DependencyService.Get<IAdInterstitial>().ShowAd();
                }
            });

        }








        /// <summary>
        /// Shows a yes/no alert on the main thread. Tipo 1 is the GPS alert: answering yes restarts
        /// the ten-tick countdown and opens the app's system settings.
        /// </summary>
        public void OnAlertYesNoClicked(string Titolo, string Testo, string Si, string No, int Tipo)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {

                bool answer = await DisplayAlert(Titolo, Testo, Si, No);
                System.Diagnostics.Debug.WriteLine("Answer: " + answer);


                if (answer && Tipo == 1)
                {
                    AvvisoGps = 10;
                    DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
                }
            });


        }




        
        /// <summary>
        /// Plays the clip for the current reading right away, using the same bands as the timer,
        /// without waiting for the reading to change. A negative reading plays nothing.
        /// </summary>
        public void RiattivaAudio()
        {
            if (DatiSensori.ms_medio >= 0 && DatiSensori.ms_medio < 1)
            {
                PlayAudio("Audio.v_0_1.mp3");
            }
            else if (DatiSensori.ms_medio >= 1 && DatiSensori.ms_medio < 2)
            {
                PlayAudio("Audio.v_1_2.mp3");
            }
            else if (DatiSensori.ms_medio >= 2 && DatiSensori.ms_medio < 3)
            {
                PlayAudio("Audio.v_2_3.mp3");
            }
            else if (DatiSensori.ms_medio >= 3 && DatiSensori.ms_medio < 4)
            {
                PlayAudio("Audio.v_3_4.mp3");
            }
            else if (DatiSensori.ms_medio >= 4 && DatiSensori.ms_medio < 5)
            {
                PlayAudio("Audio.v_4_5.mp3");
            }
            else if (DatiSensori.ms_medio >= 5)
            {
                PlayAudio("Audio.v_5_over.mp3");
            }
        }



        private Stream GetStreamFromFile(string filename)
        {
            // Assuming the file is an embedded resource...
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The assembly name and the resource path are joined with dots, so "Audio.v_0_1.mp3"
            // is looked up as "RadMeter.Audio.v_0_1.mp3". A name that matches no resource gives
            // null.
            var stream = assembly.GetManifestResourceStream("RadMeter." + filename);
            return stream;
        }
        
        public void PlayAudio(string nomefile)
        {

            
            System.IO.Stream audioStream = GetStreamFromFile(nomefile);

            // There is a single shared player, so loading a new clip replaces whatever was
            // playing; reading clips loop until the next load or stop.
            var player = CrossSimpleAudioPlayer.Current;
            player.Load(audioStream);


            player.Loop = true;
            player.Play();

        }

        public void PlayAudioSwitch(string nomefile)
        {

            System.IO.Stream audioStream = GetStreamFromFile(nomefile);

            var player = CrossSimpleAudioPlayer.Current;
            // Loading the one-shot switch sound replaces the looping reading clip. The loop
            // resumes only when a later call loads a reading clip again.
            player.Load(audioStream);


            player.Loop = false;
            player.Play();
            Vibrate();

        }

        public void Vibrate()
        {
            try
            {
                // This triggers a default vibration and then a 50 ms one. Devices without
                // vibration throw FeatureNotSupportedException, and both catches swallow errors so
                // a tap never fails because of haptics.
                Vibration.Vibrate();
                var duration = TimeSpan.FromMilliseconds(50);
                Vibration.Vibrate(duration);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        public static void StopAudio()
        {
            var player = CrossSimpleAudioPlayer.Current;
            player.Stop();
        }

        /// <summary>
        /// Resumes or stops whatever clip is already loaded, following the stored audio switch;
        /// only the exact value "ON" resumes playback.
        /// </summary>
        public static void ReimpostaAudio()
        {
            var player = CrossSimpleAudioPlayer.Current;
            if (Uty.CaricaImpostazioni("Selettore2").Equals("ON"))
            {
                player.Play();
            }
            else
            {
                player.Stop();
            }
        }



        protected override bool OnBackButtonPressed()
        {
            // Audio is stopped on the main thread. Returning false lets the default back
            // navigation go ahead.
            Device.BeginInvokeOnMainThread(() => {
                StopAudio();
            });
            return false;
        }


    }



}
