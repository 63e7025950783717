namespace Quaneno.Qlcd.Image.Model.ConverConfig
{
    /// <summary>
    /// Marker for a conversion configuration.
    /// </summary>
    public interface IConvertConfigure
    {
    }
}
