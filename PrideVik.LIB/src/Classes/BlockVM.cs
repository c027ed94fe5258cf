/*
 * Plain data holder for a block's id, name, description, image path and thickness, with thickness
 * the one value the constructor requires.
 */
namespace PrideVik.LIB.Classes
{
    public class BlockVM
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ImagePath { get; set; }

        public double Thickness { get; set; }

        public BlockVM(double thickness)
        {
            this.Thickness = thickness;
        }
    }
}
