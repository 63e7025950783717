/*
 * Image file whose Open only records the given path; it reads nothing.
 */
namespace Quaneno.Qlcd.Image.Model.Files
{
    public class ImageFile : AbstractFile
    {
        public override void Open(string filePath)
        {
            this.FilePath = filePath;
        }
    }
}
