namespace RadMeter.Entita
{
    /// <summary>
    /// A place found by the city search; the names are the server's JSON keys.
    /// </summary>
    public class CittaClass
    {
        public string name { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string provincia { get; set; }
    }
}
