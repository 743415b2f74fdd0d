/*
 * Runs ExecutionObjects.DeployPackage end to end against the in-process controller. A BIOS
 * component that is in its inventory is staged, queued with a reboot job and ends Completed at 100
 * percent. A component the controller lacks stops the run before any install job exists.
 */
using Torritix.OpenManage.Essentials.OOBPatch;
using Xunit;

namespace OOBPatch.Tests
{
    [Collection("controller")]
    public class ExecutionObjectsTests
    {
        [Fact]
        public void DeployPackage_StagesSchedulesAndCompletes()
        {
            ExecutionObjects deployment = new ExecutionObjects();

            bool deployed = deployment.DeployPackage(StandIn.Address, StandIn.User, StandIn.Password, "BIOS_X.EXE", StandIn.Bios);

            Assert.True(deployed);
            Assert.Equal("Completed", deployment.GetStatus().StateText);
            Assert.Equal(100, deployment.GetStatus().PercentComplete);
            Assert.StartsWith("JID_", deployment.InstallJobID);
            Assert.StartsWith("RID_", deployment.RebootJobID);
            Assert.Equal("completed", new WSManBase(StandIn.Address, StandIn.User, StandIn.Password).GetPackageStatus(deployment.InstallJobID));
        }

        [Fact]
        public void DeployPackage_ComponentNotOnDeviceStops()
        {
            ExecutionObjects deployment = new ExecutionObjects();

            bool deployed = deployment.DeployPackage(StandIn.Address, StandIn.User, StandIn.Password, "RAID_X.EXE", "DCIM:INSTALLED#RAID.Integrated.1-1");

            Assert.False(deployed);
            Assert.Equal("Component DCIM:INSTALLED#RAID.Integrated.1-1 is not on the device.", deployment.GetStatus().StateText);
            // The stopped run is expected to report 1 percent and to leave InstallJobID empty.
            Assert.Equal(1, deployment.GetStatus().PercentComplete);
            Assert.Equal("", deployment.InstallJobID);
        }
    }
}
