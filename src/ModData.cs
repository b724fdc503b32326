/*
 * Keeps an 8192-byte image of the radio memory in one shared static buffer and converts between it
 * and typed settings and channel records. Init fills the image with 0xFF, writes two fixed model
 * bytes and selects frequency range 1, which also sets Common.freqRange. Channel frequency
 * decoding checks values against Common.freqRange. The Load/Save pairs read and write whole bytes
 * or bit fields of the settings block at addrModel, some through a mapping between the UI index
 * and the stored code. LoadCH and SaveCH convert a 16-byte channel record at addrCh through the
 * private BCD frequency and tone helpers, and keep the name in a separate 10-byte slot near the
 * start of the image.
 */
using System;
using System.Text;
using Ku.util;

namespace A588
{
    /// <summary>
    /// 原始数据处理
    /// </summary>
    class ModData
    {
        public static byte[] dataBuffer = new byte[8192];
        /// <summary>
        /// addrChName serves as both the offset of the first 10-byte name slot and the 16-byte
        /// stride of channel records, so channel 3 starts at 4096 + 48 = 4144 and its name at 16 +
        /// 30 = 46. The other constants work out to addrMainSet 2064, addrFreqRange 4080 and addrCh
        /// 4096.
        /// </summary>
        public const int addrChName = 16;
        public const int addrModel = 2048;
        public const int addrMainSet = addrModel + 16;
        public const int addrFreqRange = addrModel + 2032;
        public const int addrCh = addrModel + 2048;

        /// <summary>
        /// 初始化基础参数
        /// </summary>
        internal static void Init()
        {
            // 0xFF is the blank value the rest of this class expects: it ends a channel name and
            // makes a tone read back as QtDqtCode[0].
            for (int i = 0; i < dataBuffer.Length; i++)
            {
                dataBuffer[i] = 0xff;
            }
            dataBuffer[addrModel+10] = 0xef;
            dataBuffer[addrModel + 11] = 0x38;
            // Writes the range byte and sets Common.freqRange together; FreqFromData range-checks
            // against the latter, so channels are decoded correctly only after this or another
            // SaveFreqRange call.
            SaveFreqRange(1);
        }

        #region 读取或保存基础参数

        /// <summary>
        /// The SQL value is the whole byte at model offset 19, stored and returned unchanged.
        /// </summary>
        internal static int LoadSQL()
        {
            return dataBuffer[addrModel + 19];
        }

        internal static void SaveSQL(int v)
        {
            dataBuffer[addrModel + 19] = (byte)v;
        }

        internal static int LoadTOT()
        {
            // Stored codes 2, 4 and 6 map to indexes 0, 1 and 2; any other byte, including 0xFF
            // left by Init, reads as 0.
            switch (dataBuffer[addrModel + 20])
            {
                case 2:
                    return 0;
                case 4:
                    return 1;
                case 6:
                    return 2;
            }
            return 0;
        }

        internal static void SaveTOT(int v)
        {
            // Inverse of LoadTOT, so index 1 is stored as 4; a value outside 0–2 skips the switch
            // and is stored as given, which LoadTOT then reads back as 0.
            switch (v)
            {
                case 0:
                    v = 2;
                    break;
                case 1:
                    v = 4;
                    break;
                case 2:
                    v = 6;
                    break;
            }
            dataBuffer[addrModel + 20] = (byte)v;
        }

        internal static int LoadVoice()
        {
            // The byte at model offset 18 is shared by several settings through start and width
            // arguments: PowSaveMode at start 0 (width 2), NOAA at 2, Voice at 4, Lang at 5 and
            // Beep at 6.
            return KuFunction.GetBit(dataBuffer[addrModel + 18], 4, 1);
        }

        internal static void SaveVoice(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 18], 4, v, 1);
        }

        internal static int LoadLang()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 18], 5, 1);
        }

        internal static void SaveLang(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 18], 5, v, 1);
        }

        internal static int LoadRogerTone()
        {
            // The field is read four bits wide but any value above 1 is returned as 1.
            int v = KuFunction.GetBit(dataBuffer[addrModel + 26], 4, 4);
            if (v > 1) v = 1;
            return v;
        }

        internal static void SaveRogerTone(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 26], 4, v, 4);
        }

        internal static int LoadSideKey()
        {
            // SideKey uses start 0, width 3 of model offset 26, below the RogerTone field at start
            // 4.
            return KuFunction.GetBit(dataBuffer[addrModel + 26], 0, 3);
        }

        internal static void SaveSideKey(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 26], 0, v, 3);
        }

        internal static int LoadWorkMode()
        {
            // The stored value is the index plus one, so a stored 2 reads as 1, and a stored 0
            // reads as 0 rather than -1.
            int v = KuFunction.GetBit(dataBuffer[addrMainSet], 0, 2);
            if (v > 0) v--;
            return v;
        }

        internal static void SaveWorkMode(int v)
        {
            // Offset by one to match LoadWorkMode: index 0 is stored as 1.
            v++;
            KuFunction.SetBit(ref dataBuffer[addrMainSet], 0, v, 2);
        }

        internal static int LoadScanMode()
        {
            // Model offset 17 holds ScanMode at start 6, width 2, next to ElectronicClock at start
            // 5.
            return KuFunction.GetBit(dataBuffer[addrModel + 17], 6, 2);
        }

        internal static void SaveScanMode(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 17], 6, v, 2);
        }

        internal static int LoadPowSaveMode()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 18], 0, 2);
        }

        internal static void SavePowSaveMode(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 18], 0, v, 2);
        }

        internal static int LoadBackLightDuration()
        {
            // Backlight duration is two bits starting at bit 4 of model offset 22.
            return KuFunction.GetBit(dataBuffer[addrModel + 22], 4, 2);
        }

        internal static void SaveBackLightDuration(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 22], 4, v, 2);
        }

        internal static int LoadAlarmType()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 21], 7, 1);
        }

        internal static void SaveAlarmType(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 21], 7, v, 1);
        }

        internal static int LoadBeep()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 18], 6, 1);
        }

        internal static void SaveBeep(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 18], 6, v, 1);
        }

        internal static int LoadDualWatch()
        {
            // addrMainSet, model offset 16, packs WorkMode at start 0 (width 2), DualWatch at 2,
            // Whisper at 4 and HouseMonitor at 5.
            return KuFunction.GetBit(dataBuffer[addrMainSet], 2, 1);
        }

        internal static void SaveDualWatch(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrMainSet], 2, v, 1);
        }

        internal static int LoadWhisper()
        {
            return KuFunction.GetBit(dataBuffer[addrMainSet], 4, 1);
        }

        internal static void SaveWhisper(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrMainSet], 4, v, 1);
        }

        internal static int LoadNOAA()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 18], 2, 1);
        }

        internal static void SaveNOAA(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 18], 2, v, 1);
        }

        internal static int LoadHouseMonitor()
        {
            return KuFunction.GetBit(dataBuffer[addrMainSet], 5, 1);
        }

        internal static void SaveHouseMonitor(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrMainSet], 5, v, 1);
        }

        internal static int LoadElectronicClock()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 17], 5, 1);
        }

        internal static void SaveElectronicClock(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 17], 5, v, 1);
        }

        internal static int LoadVoxLevel()
        {
            // VoxLevel (start 0, width 4), VoxDelay (start 4, width 3) and AlarmType (start 7,
            // width 1) together use all eight bits of model offset 21.
            return KuFunction.GetBit(dataBuffer[addrModel + 21], 0, 4);
        }

        internal static void SaveVoxLevel(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 21], 0, v, 4);
        }

        internal static int LoadVoxDelay()
        {
            return KuFunction.GetBit(dataBuffer[addrModel + 21], 4, 3);
        }

        internal static void SaveVoxDelay(int v)
        {
            KuFunction.SetBit(ref dataBuffer[addrModel + 21], 4, v, 3);
        }

        internal static int LoadKeyLock()
        {
            // KeyLock is a whole byte at model offset 28, with no mapping.
            return dataBuffer[addrModel + 28];
        }

        internal static void SaveKeyLock(int v)
        {
            dataBuffer[addrModel + 28] = (byte)v;
        }

        internal static int LoadFreqRange()
        {
            // Returns only the stored index; Common.freqRange is not updated here, so FreqFromData
            // keeps using the range SaveFreqRange last set.
            return dataBuffer[addrFreqRange];
        }

        internal static void SaveFreqRange(int freqIndex)
        {
            // The byte is written before the lookup, so an index outside Common.freqRanges throws
            // after the buffer has already changed.
            dataBuffer[addrFreqRange] = (byte)freqIndex;
            Common.freqRange = Common.freqRanges[freqIndex];
        }

        #endregion

        /// <summary>
        /// 加载指定地址的通道
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal static Model.MemoryChannel LoadCH(int index)
        {
            // The index is not checked here; an offset past the buffer makes BlockCopy throw, and
            // the catch turns that into a cleared channel.
            int addr = addrCh + addrChName * index;
            byte[] data;
            Model.MemoryChannel ch = new Model.MemoryChannel();
            try
            {
                data = new byte[4];
                Buffer.BlockCopy(dataBuffer, addr, data, 0, 4);
                // Record layout: bytes 0–3 receive frequency, 4–7 transmit frequency, 8–9 decode
                // tone, 10–11 encode tone, 12 and 13 packed flags.
                ch.RxFreq = FreqFromData(data);

                //接收频率退出
                if (string.IsNullOrEmpty(ch.RxFreq))
                {
                    // An undecodable or out-of-range receive frequency means an empty slot, so the
                    // rest of the record is not read.
                    return ch.Clear();
                }

                Buffer.BlockCopy(dataBuffer, addr + 4, data, 0, 4);
                ch.TxFreq = FreqFromData(data);

                // QtDqtFromData subtracts the digital flag from data[1] in place, so the Enc read
                // below refills the array with BlockCopy before decoding again.
                data = new byte[2];
                Buffer.BlockCopy(dataBuffer, addr + 8, data, 0, 2);
                ch.Dec = QtDqtFromData(data);

                if (string.IsNullOrEmpty(ch.TxFreq))
                {
                    // Without a transmit frequency the encode tone is left blank and not decoded,
                    // while Dec is still read.
                    ch.Enc = "";
                }
                else
                {
                    Buffer.BlockCopy(dataBuffer, addr + 10, data, 0, 2);
                    ch.Enc = QtDqtFromData(data);
                }

                // Power and Opt clamp stored values above 1 to 1, matching SaveCH, which writes
                // item index 1 as 2.
                int v = KuFunction.GetBit(dataBuffer[addr + 12], 0, 2);
                if (v > 1) v = 1;
                ch.Power = Model.MemoryChannel.PowerItems[v];

                v = KuFunction.GetBit(dataBuffer[addr + 12], 2, 2);
                if (v > 1) v = 1;
                ch.Opt = Model.MemoryChannel.OptionItems[v];

                v = KuFunction.GetBit(dataBuffer[addr + 12], 4, 3);
                // These fields are not clamped: a stored value the item arrays don't cover throws,
                // and the catch returns the whole channel cleared.
                ch.ScrbGroup = Model.MemoryChannel.ScrbGroupItems[v];

                v = KuFunction.GetBit(dataBuffer[addr + 13], 0, 2);
                ch.Bcl = Model.MemoryChannel.BclItems[v];

                v = KuFunction.GetBit(dataBuffer[addr + 13], 3, 1);
                ch.Scan = Model.MemoryChannel.ScanItems[v];

                v = KuFunction.GetBit(dataBuffer[addr + 13], 4, 1);
                ch.Wide = Model.MemoryChannel.WideItems[v];

                ch.ChName = LoadChName(index);
            }
            catch (Exception)
            {
                // Any failure gives a cleared channel rather than a partly filled one.
                return ch.Clear();
            }
            return ch;
        }

        /// <summary>
        /// 保存通道到指定地址
        /// </summary>
        /// <param name="index"></param>
        /// <param name="ch"></param>
        internal static void SaveCH(int index, Model.MemoryChannel ch)
        {
            int addr = addrCh + addrChName * index;
            // An empty receive frequency marks the slot unused: all 16 record bytes become 0xFF
            // and the name slot is blanked, the same state Init leaves.
            if (string.IsNullOrEmpty(ch.RxFreq))
            {
                for (int i = 0; i < addrChName; i++)
                {
                    dataBuffer[addr + i] = 0xff;
                }
                SaveChName(index, "");
                return;
            }

            // For example "146.52000" becomes 14652000 and is written as four BCD bytes at record
            // offsets 0–3.
            byte[] data = FreqToData(ch.RxFreq);
            for (int i = 0; i < data.Length; i++)
            {
                dataBuffer[addr + i] = data[i];
            }

            // FreqToData returns four 0xFF bytes if parsing fails, such as for an empty TxFreq.
            data = FreqToData(ch.TxFreq);
            for (int i = 0; i < data.Length; i++)
            {
                dataBuffer[addr + 4 + i] = data[i];
            }
            data = QtDqtToData(ch.Dec);
            for (int i = 0; i < data.Length; i++)
            {
                dataBuffer[addr + 8 + i] = data[i];
            }
            data = QtDqtToData(ch.Enc);
            for (int i = 0; i < data.Length; i++)
            {
                dataBuffer[addr + 10 + i] = data[i];
            }

            // Item index 1 is written as 2, which LoadCH clamps back to 1; if no item matches, the
            // field keeps its previous bits.
            for (int i = 0; i < Model.MemoryChannel.PowerItems.Length; i++)
            {
                if (ch.Power.Equals(Model.MemoryChannel.PowerItems[i]))
                {
                    if (i == 1) i++;
                    KuFunction.SetBit(ref dataBuffer[addr + 12], 0, i, 2);
                    break;
                }
            }
            for (int i = 0; i < Model.MemoryChannel.OptionItems.Length; i++)
            {
                if (ch.Opt.Equals(Model.MemoryChannel.OptionItems[i]))
                {
                    if (i == 1) i++;
                    KuFunction.SetBit(ref dataBuffer[addr + 12], 2, i, 2);
                    break;
                }
            }
            // The remaining fields store the item index directly. Byte 12 bit 7 and byte 13 bits 2
            // and 5 are not set by any call here, so they keep their previous value.
            for (int i = 0; i < Model.MemoryChannel.ScrbGroupItems.Length; i++)
            {
                if (ch.ScrbGroup.Equals(Model.MemoryChannel.ScrbGroupItems[i]))
                {
                    KuFunction.SetBit(ref dataBuffer[addr + 12], 4, i, 3);
                    break;
                }
            }
            for (int i = 0; i < Model.MemoryChannel.BclItems.Length; i++)
            {
                if (ch.Bcl.Equals(Model.MemoryChannel.BclItems[i]))
                {
                    KuFunction.SetBit(ref dataBuffer[addr + 13], 0, i, 2);
                    break;
                }
            }
            for (int i = 0; i < Model.MemoryChannel.ScanItems.Length; i++)
            {
                if (ch.Scan.Equals(Model.MemoryChannel.ScanItems[i]))
                {
                    KuFunction.SetBit(ref dataBuffer[addr + 13], 3, i, 1);
                    break;
                }
            }
            for (int i = 0; i < Model.MemoryChannel.WideItems.Length; i++)
            {
                if (ch.Wide.Equals(Model.MemoryChannel.WideItems[i]))
                {
                    KuFunction.SetBit(ref dataBuffer[addr + 13], 4, i, 1);
                    break;
                }
            }

            // double.Parse is not caught here, so text that FreqToData turned into 0xFF bytes
            // throws at this point, after the record bytes are written and before the name is
            // saved.
            byte sh;
            // The two bits record the offset direction: 2 when transmit is above receive, 1 when
            // below, 0 when equal or when there is no transmit frequency.
            if (string.IsNullOrEmpty(ch.TxFreq))
                sh = 0;
            else if (double.Parse(ch.RxFreq) < double.Parse(ch.TxFreq))
                sh = 2;
            else if (double.Parse(ch.RxFreq) > double.Parse(ch.TxFreq))
                sh = 1;
            else
                sh = 0;
            KuFunction.SetBit(ref dataBuffer[addr + 13], 6, sh, 2);

            //保存通道名称
            SaveChName(index, ch.ChName);
        }

        /// <summary>
        /// 加载通道名称
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal static string LoadChName(int index)
        {
            // Names are in 10-byte slots from offset 16, apart from the channel records; index 5
            // reads bytes 66–75.
            int addr = addrChName + index * 10;
            byte[] bs = new byte[10];
            int length = 0;
            for (int i = 0; i < 0x0A; i++)
            {
                // 0xFF ends the name.
                if (dataBuffer[addr + i] == 0xFF)
                {
                    break;
                }
                // Bytes are copied from the start, so bs holds length contiguous bytes; a full
                // 10-byte name has no terminator.
                bs[i] = dataBuffer[addr + i];
                length++;
            }
            // Encoding.Default is UTF-8 on .NET, the same encoding SaveChName writes with.
            return Encoding.Default.GetString(bs, 0, length);
        }

        /// <summary>
        /// 保存指定的通道名称
        /// </summary>
        /// <param name="index"></param>
        /// <param name="name"></param>
        internal static void SaveChName(int index, string name)
        {
            int addr = addrChName + index * 10;
            // A null or empty name leaves bs empty, so every byte of the slot becomes 0xFF.
            byte[] bs = new byte[0];
            if (!string.IsNullOrEmpty(name))
            {
                bs = Encoding.Default.GetBytes(name);
            }
            // Only the first 10 encoded bytes are kept, and the rest of the slot is filled with
            // 0xFF, which LoadChName treats as the end of the name.
            for (int i = 0; i < 0x0A; i++)
            {
                if (i < bs.Length)
                {
                    dataBuffer[addr + i] = bs[i];
                }
                else
                {
                    dataBuffer[addr + i] = 0xFF;
                }
            }
        }

        /// <summary>
        /// 从数据转换成频率
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string FreqFromData(byte[] data)
        {
            try
            {
                // The BCD value counts hundred-thousandths: a decoded 14652000 divided by 100000
                // gives 146.52, which must lie within Common.freqRange.
                decimal v = (decimal)KuConvert.BcdToDec(data) / 100000;
                if (v < (decimal)Common.freqRange[0] || v > (decimal)Common.freqRange[1])
                {
                    // Out-of-range values and decoding errors both reach the catch and return "",
                    // which LoadCH treats as an empty frequency.
                    throw new Exception("Frequency out of range!");
                }
                //修改频率的小数点后数值为普通模式
                v = Model.MemoryChannel.FixFreq(v);
                // F5 always gives five decimals, for example 146.52000.
                return v.ToString("F5");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 从频率转换成数据
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static byte[] FreqToData(string text)
        {
            byte[] data = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            try
            {
                // Multiplying by 100000 and casting to int drops any digits past the fifth
                // decimal; if parsing fails, the four 0xFF bytes are kept.
                data = KuConvert.BcdFromDec((int)(decimal.Parse(text) * 100000), 4);
            }
            catch (Exception)
            { }
            return data;
        }

        /// <summary>
        /// 从数据转换成亚音
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string QtDqtFromData(byte[] data)
        {
            string v;
            string head = "";
            string body = "";
            try
            {
                // 0xFF in either byte means an unset tone, returned as QtDqtCode[0]; QtDqtToData
                // maps that same value back to 0xFF 0xFF.
                if (data[1] == 255 || data[0] == 255)
                {
                    return Model.MemoryChannel.QtDqtCode[0];
                }

                if (data[1] >= 192)
                {
                    head = "D";
                    body = "I";
                    data[1] -= 192;
                }
                else if (data[1] >= 128)
                {
                    head = "D";
                    body = "N";
                    data[1] -= 128;
                }
                int i = KuConvert.BcdToDec(data);

                if (string.IsNullOrEmpty(head))
                {
                    // Without a flag the BCD value is in tenths, so 885 becomes "88.5"; with a
                    // flag, 23 becomes "D023N" or "D023I".
                    v = ((double)i / 10).ToString("F1");
                }
                else
                {
                    v = head + i.ToString().PadLeft(3, '0') + body;
                }
                return v;
            }
            catch (Exception)
            {
                return Model.MemoryChannel.QtDqtCode[0];
            }
        }

        /// <summary>
        /// 从亚音转换成数据
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static byte[] QtDqtToData(string value)
        {
            if (string.IsNullOrEmpty(value)
                || value.Equals(Model.MemoryChannel.QtDqtCode[0]))
            {
                return new byte[] { 0xFF, 0xFF };
            }

            byte head;
            int i;

            // Digital codes are recognised only by their suffix and read from characters 1–3, so
            // "D023N" gives 23 with flag 128; anything else must parse as a decimal tone, so
            // "88.5" gives 885.
            if (value.EndsWith("N"))
            {
                head = 128;
                i = int.Parse(value.Substring(1, 3));
            }
            else if (value.EndsWith("I"))
            {
                head = 192;
                i = int.Parse(value.Substring(1, 3));
            }
            else
            {
                head = 0;
                i = (int)(double.Parse(value) * 10);
            }

            byte[] data = KuConvert.BcdFromDec(i, 2);
            // The flag is added to the second byte, undoing the subtraction done in QtDqtFromData.
            data[1] += head;
            return data;
        }
    }
}
