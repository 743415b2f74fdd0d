using System;
using Microsoft.AspNetCore.Builder;
using Torritix.OpenManage.Essentials.OOBPatch;
using Xunit;

// WSManBase keeps static state (AddressFound, ValidServerAddress, LogString): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OOBPatch.Tests
{
    /// <summary>
    /// The controller stand-in, started in-process on a loopback address for the whole run.
    /// </summary>
    public class StandIn : IDisposable
    {
        public const string Address = "127.0.0.9";
        public const string User = "operator";
        public const string Password = "stand-in";
        public const string Bios = "DCIM:INSTALLED#BIOS.Setup.1-1";
        public const string BiosRollback = "DCIM:PREVIOUS#BIOS.Setup.1-1";

        private readonly WebApplication app = ControllerStandIn.Controller.Start(Address, User, Password);

        public WSManBase Connect()
        {
            return new WSManBase(Address, User, Password);
        }

        public void Dispose()
        {
            app.StopAsync().Wait();
        }
    }

    [CollectionDefinition("controller")]
    public class ControllerCollection : ICollectionFixture<StandIn>
    {
    }
}
