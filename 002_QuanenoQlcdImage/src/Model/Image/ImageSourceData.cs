/*
 * Named image payload made of a width, a height and a byte array. The constructor stores them
 * exactly as given and does not check them against each other.
 */
namespace Quaneno.Qlcd.Image.Model.Image
{
    public class ImageSourceData
    {
        public ImageSourceData(string name, int width, int height, byte[] sourceData)
        {
            this.Name = name;
            this.Width = width;
            this.Height = height;
            this.SourceData = sourceData;
        }

        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] SourceData { get; set; }
    }
}
