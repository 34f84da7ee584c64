namespace RadMeter.Entita
{
    /// <summary>
    /// A position, from the GPS or chosen in the city search.
    /// </summary>
    public class PosizioneGps
    {
        public double latitudine { get; set; }
        public double longitudine { get; set; }
        public int altitudine { get; set; }
        public double accuratezza { get; set; }
        public string NomeCitta { get; set; } = "";
    }
}
