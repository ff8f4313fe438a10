/*
 * Checks how firmware upgrades are handled, using image files written to a Firmware folder under
 * the test's base directory. MakeImage builds an image with ASCII version text in its first 16
 * bytes, a generated body and a trailing CRC-32. WriteImage stores the image at the program's
 * path. Each test writes or deletes the file before it creates a fresh Panel. A file with a
 * matching checksum is expected to be offered and applied to 100 percent, while a file with one
 * changed bit, or no file at all, is expected to be refused.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Lorraria.DMM.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// The firmware folder and file named as the program names them.
        /// </summary>
        private static readonly string m_strFolder = AppDomain.CurrentDomain.BaseDirectory + "Firmware";
        private static readonly string m_strFile = m_strFolder + "\\DMM6000.bin";

        /// <summary>
        /// A firmware image: 16 bytes of version text, a body, and the CRC-32 of both.
        /// </summary>
        private static byte[] MakeImage(string strVersion)
        {
            // The image holds 16 bytes of version text, a 3000-byte body and a 4-byte checksum,
            // 3020 bytes in all.
            byte[] pImage = new byte[16 + 3000 + 4];
            // The version is copied from offset 0, so a shorter text such as V2.01.07 (8 bytes)
            // leaves bytes 8 to 15 at zero.
            Encoding.ASCII.GetBytes(strVersion).CopyTo(pImage, 0);
            for (int i = 16; i < pImage.Length - 4; ++i)
            {
                // Body bytes depend only on their position and wrap at 256: offset 16 holds 112,
                // and offset 40 holds 280 - 256 = 24.
                pImage[i] = (byte)(i * 7);
            }
            // This is standard reflected CRC-32 (polynomial 0xEDB88320, start value all ones,
            // result inverted), computed over the version and body but not over its own last four
            // bytes.
            uint nCRC = 0xFFFFFFFF;
            for (int i = 0; i < pImage.Length - 4; ++i)
            {
                nCRC ^= pImage[i];
                for (int j = 0; j < 8; ++j)
                {
                    nCRC = (nCRC & 1) != 0 ? (nCRC >> 1) ^ 0xEDB88320 : nCRC >> 1;
                }
            }
            // The inverted CRC is stored in the machine's byte order, as BitConverter gives it.
            BitConverter.GetBytes(~nCRC).CopyTo(pImage, pImage.Length - 4);
            return pImage;
        }

        private static void WriteImage(byte[] pImage)
        {
            Directory.CreateDirectory(m_strFolder);
            File.WriteAllBytes(m_strFile, pImage);
        }

        [Fact]
        public void GoodFileIsOfferedAndUpgrades()
        {
            WriteImage(MakeImage("V2.01.07"));
            using (Panel pPanel = new Panel())
            {
                DMMDeviceProxy pProxy = pPanel.Proxy;
                // The version is read from the file's header, and the device's own firmware
                // version must differ from it before the upgrade.
                Assert.Equal("V2.01.07", pProxy.GetUpgradeFileVersion());
                Assert.True(pProxy.GetUpgradeFileIsCRC());
                Assert.NotEqual("V2.01.07", pProxy.GetFirmwareUpgradeVersion());

                // The results are asserted straight after this call, so the upgrade is expected to
                // be finished when it returns.
                pProxy.ProcessFirmwareUpgrade();
                Assert.True(pProxy.GetUpgradeStatus());
                Assert.Equal("V2.01.07", pProxy.GetFirmwareUpgradeVersion());
                Assert.Equal(100, pProxy.GetUpgradeFirmwareProgressValue());
                Assert.True(pProxy.ShowUpgradeResult);
            }
        }

        [Fact]
        public void ChangedOrMissingFileIsNotOffered()
        {
            byte[] pImage = MakeImage("V3.00.00");
            // Flipping one body bit after the CRC was computed leaves the stored checksum stale.
            pImage[100] ^= 1;
            WriteImage(pImage);
            using (Panel pPanel = new Panel())
            {
                Assert.False(pPanel.Proxy.GetUpgradeFileIsCRC());
                pPanel.Proxy.ProcessFirmwareUpgrade();
                Assert.False(pPanel.Proxy.GetUpgradeStatus());
                Assert.NotEqual("V3.00.00", pPanel.Proxy.GetFirmwareUpgradeVersion());
            }

            // With no file present, the version reads as empty and the check fails.
            File.Delete(m_strFile);
            using (Panel pPanel = new Panel())
            {
                Assert.Equal("", pPanel.Proxy.GetUpgradeFileVersion());
                Assert.False(pPanel.Proxy.GetUpgradeFileIsCRC());
            }
        }
    }
}
