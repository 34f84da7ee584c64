/*
 * Fills the shared DatiSensori GPS position and status flags from the device location via
 * Xamarin.Essentials. AvviaGPS first takes the last known location and returns at once if there is
 * one; only otherwise does it ask for a fresh fix at best accuracy. Errors become flags instead of
 * being thrown: the sensor is marked unusable, and also disabled when location services are off or
 * permission is denied.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;


namespace RadMeter
{
    public class Gps

    {

        /// <summary>
        /// Returns nothing; callers read DatiSensori afterwards. The outer catches handle failures
        /// of the last-known query, and the inner ones handle failures of the fresh request.
        /// </summary>
        public static async Task AvviaGPS()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    DatiSensori.PosizioneCorrenteGps.latitudine = location.Latitude;
                    DatiSensori.PosizioneCorrenteGps.longitudine = location.Longitude;
                    // Altitude and accuracy are written only when present, so a missing value
                    // keeps the one from an earlier fix. Altitude is truncated, so 123.9 m becomes
                    // 123.
                    if (location.Altitude.HasValue)
                        DatiSensori.PosizioneCorrenteGps.altitudine = (int)location.Altitude.Value;
                    if (location.Accuracy.HasValue)
                        DatiSensori.PosizioneCorrenteGps.accuratezza = location.Accuracy.Value;
                    DatiSensori.isSensoreGpsAble = 1;


                    if (location.Accuracy.HasValue)
                    {
                        int valore = (int)location.Accuracy.Value - 10;
                        if (valore < 0)
                            valore = 0;
                    }

                    // A position was obtained, so new data is flagged and the disabled flag is
                    // cleared.
                    DatiSensori.isDatiGpsAggiornati = true;
                    DatiSensori.isSensoreGpsDisabilitato = false;
                    // Returning here skips the fresh location request.
                    return;
                }



                try
                {
                    // Runs only when there is no last known location; a null result leaves every
                    // field and flag unchanged.
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));

                    if (location != null)
                    {
                        Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                        DatiSensori.PosizioneCorrenteGps.latitudine = location.Latitude;
                        DatiSensori.PosizioneCorrenteGps.longitudine = location.Longitude;
                        if (location.Altitude.HasValue)
                            DatiSensori.PosizioneCorrenteGps.altitudine = (int)location.Altitude.Value;
                        if (location.Accuracy.HasValue)
                            DatiSensori.PosizioneCorrenteGps.accuratezza = location.Accuracy.Value;
                        DatiSensori.isSensoreGpsAble = 1;

                        if (location.Accuracy.HasValue)
                        {
                            int valore = (int)location.Accuracy.Value - 10;
                            if (valore < 0)
                                valore = 0;
                        }

                        DatiSensori.isDatiGpsAggiornati = true;
                        DatiSensori.isSensoreGpsDisabilitato = false;
                    }
                }
                catch (FeatureNotSupportedException)
                {
                    DatiSensori.isSensoreGpsAble = 0;
                }
                catch (FeatureNotEnabledException)
                {
                    // Location services are switched off on the device, so the sensor is marked
                    // both unusable and disabled.
                    DatiSensori.isSensoreGpsAble = 0;
                    DatiSensori.isSensoreGpsDisabilitato = true;
                    // Handle not enabled on device exception
                }
                catch (PermissionException)
                {
                    DatiSensori.isSensoreGpsAble = 0;
                    DatiSensori.isSensoreGpsDisabilitato = true;
                    // Handle permission exception
                }
                catch (Exception)
                {
                    // Any other failure marks the sensor unusable but leaves the disabled flag as
                    // it was.
                    DatiSensori.isSensoreGpsAble = 0;
                    // Unable to get location
                }
            }
            catch (FeatureNotSupportedException)
            {
                DatiSensori.isSensoreGpsAble = 0;
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException)
            {
                DatiSensori.isSensoreGpsAble = 0;
                DatiSensori.isSensoreGpsDisabilitato = true;
                // Handle not enabled on device exception
            }
            catch (PermissionException)
            {
                DatiSensori.isSensoreGpsAble = 0;
                DatiSensori.isSensoreGpsDisabilitato = true;
                // Handle permission exception
            }
            catch (Exception)
            {
                DatiSensori.isSensoreGpsAble = 0;
                // Unable to get location
            }
        }
    }
}
