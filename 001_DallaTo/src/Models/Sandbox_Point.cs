/*
 * Plain data record for a mapped point. It holds shape, latitude and longitude plus state, name,
 * codes, balance due, ownership, notes and an asset count, and it has no logic.
 */
namespace DallaTo
{
    public class Sandbox_Point
    {
        public string Shape { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string State { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string FltCode { get; set; }

        public string FltPostcode { get; set; }

        public double BalanceDue { get; set; }

        public string Ownership { get; set; }

        public string Notes { get; set; }

        public int AssetCount { get; set; }
    }
}
