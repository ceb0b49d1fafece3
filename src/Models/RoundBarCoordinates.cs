/*
 * Holds thirteen float values named a0 to a3, x0 to x3, w1 to w3, y0 and y1. The class has no
 * logic, so nothing here relates or checks these values, and their meaning rests with whatever
 * fills them.
 */
namespace DrameMex.Mobile.Models
{
    public class RoundBarCoordinates
    {
        public float a0 { get; set; }
        public float a1 { get; set; }
        public float a2 { get; set; }
        public float a3 { get; set; }
        public float x0 { get; set; }
        public float x1 { get; set; }
        public float x2 { get; set; }
        public float x3 { get; set; }
        public float w1 { get; set; }
        public float w2 { get; set; }
        public float w3 { get; set; }
        public float y0 { get; set; }
        public float y1 { get; set; }
    }
}
