/*
 * Checks that GetCommands returns a device's command ids ordered by the Appid column. It also
 * checks for empty tables for LAN, whose device offers no ids, and for DMX, which this test never
 * initialises.
 */
using System.Data;
using System.Linq;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class CommandsTests : ManagerTestBase
    {
        [Fact]
        public void CommandsAreSortedByAppidAndEmptyWhereThereAreNone()
        {
            var device = Device();
            // The ids go in unordered as 30, 10, 20, so only sorting can give back 10, 20, 30.
            device.CommandIds.AddRange(new[] { 30, 10, 20 });
            Manager.InitProtocol(CommType.CommTypeDali, device);
            Manager.InitProtocol(CommType.CommTypeLan, Device());

            var ids = Manager.GetCommands(CommType.CommTypeDali).CommandsTable.AsEnumerable().Select(r => r.Field<int>(Commands.Appid));

            Assert.Equal(new[] { 10, 20, 30 }, ids);
            Assert.Empty(Manager.GetCommands(CommType.CommTypeLan).CommandsTable.Rows);
            Assert.Empty(Manager.GetCommands(CommType.CommTypeDmx).CommandsTable.Rows);
        }
    }
}
