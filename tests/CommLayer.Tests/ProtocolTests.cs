using System;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class ProtocolTests : ManagerTestBase
    {
        [Fact]
        public void TypeNeverInitialisedIsRefusedByName()
        {
            var switchError = Assert.Throws<ArgumentOutOfRangeException>(() => Manager.SwitchToProtocol(CommType.CommTypeDmx));
            var handlerError = Assert.Throws<ArgumentOutOfRangeException>(() => Manager.GetCommunicationHandler(CommType.CommTypeFtdi));

            Assert.Contains(nameof(CommType.CommTypeDmx), switchError.Message);
            Assert.Contains(nameof(CommType.CommTypeFtdi), handlerError.Message);
        }
    }
}
