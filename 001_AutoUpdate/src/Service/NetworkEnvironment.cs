// Stand-in: how the maker's updater tells that this machine is on the company's VLAN is not in the
// sources. Here the program's config says it (appSettings "QuanenoVlan", true or false; default false).
namespace AutoUpdate.Service
{
    using System.Configuration;

    /// <summary>
    /// 網路環境.
    /// </summary>
    public class NetworkEnvironment
    {
        public bool IsQuanenoVlan()
        {
            return bool.Parse(ConfigurationManager.AppSettings["QuanenoVlan"] ?? "false");
        }
    }
}
