/*
 * Contract for objects that open themselves from a file path.
 */
namespace Quaneno.Qlcd.Image.Model.Files
{
    public interface IFile
    {
        void Open(string filePath);
    }
}
