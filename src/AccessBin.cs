/*
 * Loads a firmware file whole into memory when the object is built, then uses those bytes in three
 * independent ways. It reads the version text from the first 16 bytes, checks that the last four
 * bytes (little-endian) equal the CRC-32 of every byte before them, and sends the file to the
 * device in 1024-byte blocks through the upgrade function table. While sending it updates a
 * percent progress value, which is volatile so reads from another thread see the latest value. A
 * missing or unreadable file leaves the buffer empty: the version is "", the check fails and
 * sending does nothing.
 */
using System;
using System.IO;
using System.Text;

namespace Lorraria.DMM
{
    /// <summary>
    /// 固件升级文件：前16字节为版本号文本（以NUL或空格补齐），最后4字节为其前所有字节的CRC-32（小端）
    /// </summary>
    class AccessBin
    {
        /// <summary>
        /// 版本号文本的字节数
        /// </summary>
        private const int m_nVersionLength = 16;

        /// <summary>
        /// 每次发送给设备的字节数
        /// </summary>
        private const int m_nBlockLength = 1024;

        /// <summary>
        /// 固件文件的全部内容，文件不存在时为空
        /// </summary>
        private byte[] m_pData = new byte[0];

        /// <summary>
        /// 当前升级进度 0 ~ 100
        /// </summary>
        private volatile int m_nCurrentUpgradeValue = 0;

        /// <summary>
        /// 获取当前升级进度 0 ~ 100
        /// </summary>
        public int CurrentUpgradeValue
        {
            get { return m_nCurrentUpgradeValue; }
        }

        /// <summary>
        /// 读取固件文件，文件不存在或不可读时内容为空
        /// </summary>
        /// <param name="strPath">固件文件路径</param>
        public AccessBin(string strPath)
        {
            try
            {
                if (File.Exists(strPath))
                {
                    m_pData = File.ReadAllBytes(strPath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EXCEPTION: Firmware File Can't Read. " + ex.Message);
            }
        }

        /// <summary>
        /// 获取固件文件的版本号，文件不存在时为空字符串
        /// </summary>
        /// <returns></returns>
        public string GetCurrentBinVersion()
        {
            // A file shorter than 16 bytes has no full version field.
            if (m_pData.Length < m_nVersionLength)
            {
                return "";
            }
            // Padding is stripped from both ends, so "V1.2" followed by twelve NULs gives "V1.2".
            return Encoding.ASCII.GetString(m_pData, 0, m_nVersionLength).Trim('\0', ' ');
        }

        /// <summary>
        /// 校验固件文件最后4字节的CRC-32
        /// </summary>
        /// <returns></returns>
        public bool JudgeBinIsCRC()
        {
            // A file needs at least the version field plus the four CRC bytes, so files of 0 to 19
            // bytes fail.
            if (m_pData.Length < m_nVersionLength + 4)
            {
                return false;
            }
            int nLength = m_pData.Length - 4;
            // Bytes 78 56 34 12 at the end assemble to 0x12345678.
            uint nStoredCRC = (uint)(m_pData[nLength] | (m_pData[nLength + 1] << 8) | (m_pData[nLength + 2] << 16) | (m_pData[nLength + 3] << 24));
            return CalculateCRC32(m_pData, nLength) == nStoredCRC;
        }

        /// <summary>
        /// 将整个固件文件分块发送给设备，发送中更新升级进度；某块发送失败即停止
        /// </summary>
        /// <param name="pUpgrade">设备的固件升级函数</param>
        public void UpgradeAndSendDataToDevice(tagFirmwareUpgrade pUpgrade)
        {
            // The progress starts again from 0 on every call, and stays at 0 when the buffer is
            // empty.
            m_nCurrentUpgradeValue = 0;
            int nSent = 0;
            while (nSent < m_pData.Length)
            {
                // The last block takes the remainder, so a 2500-byte file is sent as 1024, 1024
                // and 452 bytes.
                int nLength = Math.Min(m_nBlockLength, m_pData.Length - nSent);
                byte[] pBlock = new byte[nLength];
                Array.Copy(m_pData, nSent, pBlock, 0, nLength);
                if (pUpgrade.UpgradeFirewareByBytes(pBlock, nLength) != DMMResult.DMM_SUCCESS)
                {
                    // On a failed block the progress keeps the percentage of the last block that
                    // succeeded and never reaches 100.
                    return;
                }
                nSent += nLength;
                // The product is taken in long so that nSent * 100 cannot overflow int on large
                // files; 2048 of 2500 bytes gives 81.
                m_nCurrentUpgradeValue = (int)((long)nSent * 100 / m_pData.Length);
            }
        }

        /// <summary>
        /// 计算CRC-32（多项式0xEDB88320）
        /// </summary>
        private static uint CalculateCRC32(byte[] pData, int nLength)
        {
            uint nCRC = 0xFFFFFFFF;
            for (int i = 0; i < nLength; ++i)
            {
                nCRC ^= pData[i];
                for (int j = 0; j < 8; ++j)
                {
                    // This is the reflected form of the standard CRC-32 step; together with the
                    // 0xFFFFFFFF start and the final inversion it gives the usual CRC-32 value.
                    nCRC = (nCRC & 1) != 0 ? (nCRC >> 1) ^ 0xEDB88320 : nCRC >> 1;
                }
            }
            return ~nCRC;
        }
    }
}
