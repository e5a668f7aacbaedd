/*
 * Updates the DALI interface firmware from a 100-byte temporary file, then tries a file that does
 * not exist. The events are raised before UpdateFirmware returns. The good file reports progress
 * 64 then 100 and succeeds. The missing file reports no progress and fails.
 */
using System.Collections.Generic;
using System.IO;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class FirmwareUpdateTests : DaliTestBase
    {
        [Fact]
        public void FirmwareIsReadFromTheFileWithProgress()
        {
            var file = Path.GetTempFileName();
            var image = new byte[100];
            // A nonzero last byte lets the byte-for-byte comparison catch a truncated transfer.
            image[99] = 7;
            File.WriteAllBytes(file, image);
            Interface.UpdateRequired = true;
            var proxy = new FirmwareUpdateProxy(Manager, CommType.CommTypeDali);
            var progress = new List<int>();
            var results = new List<bool>();
            proxy.FirmwareUpdateProgress += (s, e) => progress.Add(e.Progress);
            proxy.FirmwareUpdated += (s, e) => results.Add(e.Result);

            Assert.True(proxy.FirmwareUpdateRequired());
            proxy.UpdateFirmware(file);
            proxy.UpdateFirmware(file + ".missing");
            File.Delete(file);

            Assert.Equal(new[] { 64, 100 }, progress);
            Assert.Equal(new[] { true, false }, results);
            Assert.Equal(image, Interface.Firmware);
            Assert.False(proxy.FirmwareUpdateRequired());
            // The fallback flag is kept per name, so only the installed name reports true.
            Assert.True(proxy.InstallFallbackFlag("fallback"));
            Assert.True(proxy.FallbackInstalled("fallback"));
            Assert.False(proxy.FallbackInstalled("other"));
        }
    }
}
