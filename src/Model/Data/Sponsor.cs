namespace GenshinCompanion.Core.Model.Data
{
    /// <summary>A sponsor as the server lists it: the tips' count and their summed value.</summary>
    public class Sponsor
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public int Count { get; set; }
        public decimal Value { get; set; }
    }
}
