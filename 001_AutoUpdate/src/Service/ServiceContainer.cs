/*
 * Builds the services UiService uses around one logger that FtpRequest shares; GuiService is the
 * only one that can be replaced after construction, for example by a subclass overriding
 * ShowUpdateWindowDialog.
 */
namespace AutoUpdate.Service
{
    /// <summary>
    /// UiService 使用的服務.
    /// </summary>
    public class ServiceContainer
    {
        public ServiceContainer(ILogger log)
        {
            this.Log = log;
            this.FtpResuest = new FtpRequest(log);
            this.NetworkEnvironment = new NetworkEnvironment();
            this.GuiService = new GuiService();
        }

        public ILogger Log { get; }

        public FtpRequest FtpResuest { get; }

        public NetworkEnvironment NetworkEnvironment { get; }

        public GuiService GuiService { get; set; }
    }
}
