namespace Logica
{
    /// <summary>
    /// Full resolution block of a point-of-sale document: prefix, resolution number, its date, the
    /// numbering range from..to and the validity dates date_from..date_to.
    /// </summary>
    public class resolutionCompleta_Model
    {
        public string prefix { get; set; }
        public decimal resolution { get; set; }
        public string resolution_date { get; set; }
        public int from { get; set; }
        public int to { get; set; }
        public string date_from { get; set; }
        public string date_to { get; set; }
    }
}
