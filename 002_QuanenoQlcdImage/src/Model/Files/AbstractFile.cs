/*
 * Base class for files: derived classes define Open, and only they may set FilePath.
 */
namespace Quaneno.Qlcd.Image.Model.Files
{
    /// <summary>
    /// 讀取的檔案
    /// </summary>
    public abstract class AbstractFile : IFile
    {
        public virtual string FilePath { get; protected set; }

        public abstract void Open(string filePath);
    }
}
