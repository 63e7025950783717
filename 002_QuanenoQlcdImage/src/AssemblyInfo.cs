internal class AssemblyInfo
{
    public const string Major = "1";
    public const string Minor = "01";
    public const string Build = "0";
    public const string Revision = "77";

    public const string MainVersion = Major + "." + Minor;
    public const string FullVersion = Major + "." + Minor + "." + Build + "." + Revision;

    public const string Product = "Quaneno.Qlcd.Image";
    public const string Description = "Quaneno Library";
    public const string Company = "Quaneno Technology Co., Ltd.";
}
