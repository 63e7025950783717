namespace Quaneno.Qlcd.Image.Model.EncodeData
{
    /// <summary>
    /// Marker for what an encoder returns.
    /// </summary>
    public interface IEncodeData
    {
    }
}
