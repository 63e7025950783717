// Stand-in for the external simulator's named-pipe client (Quaneno.Qlcd.WCFService), as
// IconSimulatorDialogViewModel uses it. No simulator is there: Open() reports false, no channel
// is open (ServerService is null) and no data arrives.
using System;
using System.Collections.Generic;
using Quaneno.Qlcd.WCFService.Model;
using Quaneno.Qlcd.WCFService.Service;

namespace Quaneno.Qlcd.WCFService
{
    public class NamePipeClient
    {
        /// <summary>
        /// The callback side, a <see cref="NamePipeCallbackService" />.
        /// </summary>
        public object ClientService { get; } = new NamePipeCallbackService();

        /// <summary>
        /// The channel to the simulator; null, as none is open.
        /// </summary>
        public object ServerService => null;

        public bool Open()
        {
            return false;
        }

        public void Close()
        {
        }
    }
}

namespace Quaneno.Qlcd.WCFService.Service
{
    public class NamePipeCallbackService
    {
        // No simulator sends data, so nothing raises this.
#pragma warning disable CS0067
        public event EventHandler<QLcdSimulatorDataContract> SendSimulatorDataEvent;
#pragma warning restore CS0067
    }
}

namespace Quaneno.Qlcd.WCFService.Model
{
    public class QLcdSimulatorDataContract
    {
        public IList<byte> RamData { get; set; }
    }
}
