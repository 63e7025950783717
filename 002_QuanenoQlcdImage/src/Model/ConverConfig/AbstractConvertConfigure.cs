/*
 * Base class for conversion settings; it holds the source file, which only derived classes may
 * set.
 */
namespace Quaneno.Qlcd.Image.Model.ConverConfig
{
    using Quaneno.Qlcd.Image.Model.Files;

    /// <summary>
    /// 轉換設定檔
    /// </summary>
    public abstract class AbstractConvertConfigure : IConvertConfigure
    {
        public virtual AbstractFile File { get; protected set; }
    }
}
