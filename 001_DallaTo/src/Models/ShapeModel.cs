/*
 * One point of a shape: shape id, direction name, coordinates, color, loop id and a decimal
 * OrderNum.
 */
namespace DallaTo.Models
{
    public class ShapeModel
    {
        public string ShapeID { get; set; }
        public string DirectionName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public decimal OrderNum { get; set; }
        public string Color { get; set; }
        public string LoopID { get; set; }

       
    }
}
