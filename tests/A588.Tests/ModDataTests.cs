/*
 * Checks ModData through round trips and through the raw bytes in ModData.dataBuffer, using
 * KuFunction and small helpers to read fields out of the image. Because the image lives in static
 * state, every test starts from ModData.Init in the constructor, and test parallelization is
 * turned off. The first region checks that saved values load back unchanged. The second pins down
 * byte layout: BCD frequencies, tone flags, offset direction, the 10-byte name table, and how
 * invalid or blank data loads.
 */
using System;
using A588.Model;
using Ku.util;
using Xunit;

// ModData keeps its image in static state, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace A588.Tests
{
    public class ModDataTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test begins from a freshly
        /// initialized image.
        /// </summary>
        public ModDataTests()
        {
            ModData.Init();
        }

        /// <summary>
        /// Channel records are 16 bytes each, laid out one after another from addrCh.
        /// </summary>
        private static int ChAddr(int index)
        {
            return ModData.addrCh + 16 * index;
        }

        /// <summary>
        /// Copies length bytes so a whole field can be compared as one array.
        /// </summary>
        private static byte[] Image(int addr, int length)
        {
            byte[] bs = new byte[length];
            Buffer.BlockCopy(ModData.dataBuffer, addr, bs, 0, length);
            return bs;
        }

        /// <summary>
        /// Every field gets a non-default item, so a field that failed to round-trip would fall
        /// back to its default and fail the test.
        /// </summary>
        private static MemoryChannel FullChannel()
        {
            MemoryChannel ch = new MemoryChannel();
            ch.RxFreq = "146.52500";
            ch.TxFreq = "147.12500";
            ch.Dec = "88.5";
            ch.Enc = "D023N";
            ch.Power = "Low";
            ch.Opt = "ON";
            ch.ScrbGroup = "3";
            ch.Bcl = "QT/DQT";
            ch.Scan = "ON";
            ch.Wide = "Wide";
            ch.ChName = "REPEATER";
            return ch;
        }

        #region 任务

        [Fact]
        public void Init_FillsImageWritesModelAndSelectsRange1()
        {
            // Clears a byte first so the next assertion proves Init fills the image rather than
            // leaving old data.
            ModData.dataBuffer[0] = 0;
            ModData.Init();
            Assert.Equal(0xFF, ModData.dataBuffer[0]);
            Assert.Equal(1, ModData.LoadFreqRange());
            Assert.Equal(0xEF, ModData.dataBuffer[ModData.addrModel + 10]);
            Assert.Equal(0x38, ModData.dataBuffer[ModData.addrModel + 11]);
            // Assert.Same checks that Common.freqRange is the very array of the second range, 136
            // to 520 MHz.
            Assert.Same(Common.freqRanges[1], Common.freqRange);
        }

        [Fact]
        public void BasicSettings_ReadBackWhatWasSaved()
        {
            ModData.SaveSQL(5);
            ModData.SaveTOT(1);
            ModData.SaveVoice(0);
            ModData.SaveLang(1);
            ModData.SaveRogerTone(0);
            ModData.SaveSideKey(3);
            ModData.SaveWorkMode(0);
            ModData.SaveScanMode(2);
            ModData.SavePowSaveMode(1);
            ModData.SaveBackLightDuration(2);
            ModData.SaveAlarmType(0);
            ModData.SaveBeep(0);
            ModData.SaveDualWatch(0);
            ModData.SaveWhisper(1);
            ModData.SaveNOAA(0);
            ModData.SaveHouseMonitor(0);
            ModData.SaveElectronicClock(0);
            ModData.SaveVoxLevel(7);
            ModData.SaveVoxDelay(2);
            ModData.SaveKeyLock(1);
            ModData.SaveFreqRange(0);

            Assert.Equal(5, ModData.LoadSQL());
            Assert.Equal(1, ModData.LoadTOT());
            Assert.Equal(0, ModData.LoadVoice());
            Assert.Equal(1, ModData.LoadLang());
            Assert.Equal(0, ModData.LoadRogerTone());
            Assert.Equal(3, ModData.LoadSideKey());
            Assert.Equal(0, ModData.LoadWorkMode());
            Assert.Equal(2, ModData.LoadScanMode());
            Assert.Equal(1, ModData.LoadPowSaveMode());
            Assert.Equal(2, ModData.LoadBackLightDuration());
            Assert.Equal(0, ModData.LoadAlarmType());
            Assert.Equal(0, ModData.LoadBeep());
            Assert.Equal(0, ModData.LoadDualWatch());
            Assert.Equal(1, ModData.LoadWhisper());
            Assert.Equal(0, ModData.LoadNOAA());
            Assert.Equal(0, ModData.LoadHouseMonitor());
            Assert.Equal(0, ModData.LoadElectronicClock());
            Assert.Equal(7, ModData.LoadVoxLevel());
            Assert.Equal(2, ModData.LoadVoxDelay());
            Assert.Equal(1, ModData.LoadKeyLock());
            Assert.Equal(0, ModData.LoadFreqRange());
        }

        [Fact]
        public void Channel_LoadsBackWhatWasSaved()
        {
            MemoryChannel saved = FullChannel();
            ModData.SaveCH(3, saved);
            MemoryChannel loaded = ModData.LoadCH(3);

            Assert.Equal(saved.RxFreq, loaded.RxFreq);
            Assert.Equal(saved.TxFreq, loaded.TxFreq);
            Assert.Equal(saved.Dec, loaded.Dec);
            Assert.Equal(saved.Enc, loaded.Enc);
            Assert.Equal(saved.Power, loaded.Power);
            Assert.Equal(saved.Opt, loaded.Opt);
            Assert.Equal(saved.ScrbGroup, loaded.ScrbGroup);
            Assert.Equal(saved.Bcl, loaded.Bcl);
            Assert.Equal(saved.Scan, loaded.Scan);
            Assert.Equal(saved.Wide, loaded.Wide);
            Assert.Equal(saved.ChName, loaded.ChName);
            // Transmit above receive: offset direction 2; power and option store item 1 as 2.
            Assert.Equal(2, KuFunction.GetBit(ModData.dataBuffer[ChAddr(3) + 13], 6, 2));
            // Bits 0–1 of byte 12 hold power and bits 2–3 hold option.
            Assert.Equal(2, KuFunction.GetBit(ModData.dataBuffer[ChAddr(3) + 12], 0, 2));
            Assert.Equal(2, KuFunction.GetBit(ModData.dataBuffer[ChAddr(3) + 12], 2, 2));
        }

        [Fact]
        public void ChannelName_LoadsBackAndStandsInTheNameTable()
        {
            ModData.SaveChName(2, "CALL");
            // Names sit in 10-byte slots from offset 16, so slot 2 starts at 16 + 2 × 10 = 36.
            // After the four letters, the rest of the slot is 0xFF.
            Assert.Equal((byte)'C', ModData.dataBuffer[16 + 20]);
            Assert.Equal(0xFF, ModData.dataBuffer[16 + 24]);
            Assert.Equal("CALL", ModData.LoadChName(2));
        }

        #endregion

        #region 规则

        [Fact]
        public void Settings_EncodeTotAndWorkModeAsTheDeviceStoresThem()
        {
            ModData.SaveTOT(2);
            // TOT item 2 is stored as byte 6, and a stored 9 is expected to load as item 0.
            Assert.Equal(6, ModData.dataBuffer[ModData.addrModel + 20]);
            ModData.dataBuffer[ModData.addrModel + 20] = 9;
            Assert.Equal(0, ModData.LoadTOT());

            ModData.SaveWorkMode(1);
            // Work mode 1 is stored as 2 in bits 0–1 of the main settings byte.
            Assert.Equal(2, KuFunction.GetBit(ModData.dataBuffer[ModData.addrMainSet], 0, 2));
            Assert.Equal(1, ModData.LoadWorkMode());
        }

        [Fact]
        public void Frequency_IsFourBcdBytesLowFirstAndSnapsToTheRaster()
        {
            MemoryChannel ch = new MemoryChannel();
            ch.RxFreq = "446.00630";
            ch.TxFreq = "146.52500";
            ModData.SaveCH(0, ch);
            // The bytes at +4 hold the transmit frequency in 10 Hz units, BCD with the low byte
            // first. Read from the end, 14 65 25 00 gives 14652500, that is 146.52500 MHz.
            Assert.Equal(new byte[] { 0x00, 0x25, 0x65, 0x14 }, Image(ChAddr(0) + 4, 4));
            // Transmit below receive: offset direction 1.
            Assert.Equal(1, KuFunction.GetBit(ModData.dataBuffer[ChAddr(0) + 13], 6, 2));

            // 446.00630 was snapped by FixFreq to the nearer 6.25K step.
            Assert.Equal("446.00625", ModData.LoadCH(0).RxFreq);
        }

        [Fact]
        public void Frequency_OutsideTheRangeInUseLoadsAsEmptyChannel()
        {
            MemoryChannel ch = FullChannel();
            ch.RxFreq = "446.00625";
            ch.TxFreq = "446.00625";
            ModData.SaveCH(0, ch);
            Assert.Equal("446.00625", ModData.LoadCH(0).RxFreq);

            // Range 0 (136 to 174 MHz) puts the saved 446 MHz channel out of range, so it loads as
            // a cleared channel, name included.
            ModData.SaveFreqRange(0);
            MemoryChannel loaded = ModData.LoadCH(0);
            Assert.Equal("", loaded.RxFreq);
            Assert.Equal("", loaded.ChName);
        }

        [Fact]
        public void Tones_CarryDcsFlagsInTheHighByteAndNoToneAsFF()
        {
            MemoryChannel ch = FullChannel();
            ch.Dec = "D754I";
            ch.Enc = MemoryChannel.QtDqtCode[0];
            ModData.SaveCH(1, ch);
            int addr = ChAddr(1);
            // Dec occupies +8 and +9 and Enc +10 and +11, each with the low byte first. D754I
            // keeps the code in BCD as 0x54 and 0x07 and adds 0xC0 to the high byte; OFF is 0xFF
            // 0xFF.
            Assert.Equal(new byte[] { 0x54, 0xC7, 0xFF, 0xFF }, Image(addr + 8, 4));

            ch.Dec = "D023N";
            ch.Enc = "254.1";
            ModData.SaveCH(1, ch);
            Assert.Equal(new byte[] { 0x23, 0x80, 0x41, 0x25 }, Image(addr + 8, 4));

            // Overwriting only the low byte with 0xFF is expected to make Dec load as OFF, while
            // Enc still loads as 254.1.
            ModData.dataBuffer[addr + 8] = 0xFF;
            MemoryChannel loaded = ModData.LoadCH(1);
            Assert.Equal("OFF", loaded.Dec);
            Assert.Equal("254.1", loaded.Enc);
        }

        [Fact]
        public void Channel_WithFieldPastItsItemListLoadsCleared()
        {
            ModData.SaveCH(0, FullChannel());
            // Puts 3 into bits 0–1 of byte 13, past the three Bcl items, so the whole channel is
            // expected to load cleared.
            KuFunction.SetBit(ref ModData.dataBuffer[ChAddr(0) + 13], 0, 3, 2);

            MemoryChannel loaded = ModData.LoadCH(0);
            Assert.Equal("", loaded.RxFreq);
            Assert.Equal("OFF", loaded.Bcl);
        }

        [Fact]
        public void EmptyChannel_IsWrittenAsFFWithBlankName()
        {
            ModData.SaveCH(4, FullChannel());
            // Saving a cleared channel over a full one must overwrite all 16 record bytes and the
            // name slot with 0xFF.
            ModData.SaveCH(4, new MemoryChannel());

            for (int i = 0; i < 16; i++)
            {
                Assert.Equal(0xFF, ModData.dataBuffer[ChAddr(4) + i]);
            }
            Assert.Equal(0xFF, ModData.dataBuffer[16 + 40]);
            Assert.Equal("", ModData.LoadCH(4).RxFreq);
        }

        [Fact]
        public void ReceiveOnlyChannel_SavesBlankTxAndItsName()
        {
            ModData.SaveCH(5, FullChannel());
            MemoryChannel ch = new MemoryChannel();
            ch.RxFreq = "162.55000";
            ch.ChName = "WX1";
            ModData.SaveCH(5, ch);

            // With TX blank, the transmit bytes are 0xFF and the offset direction is 0, yet the
            // channel and its name still load.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, Image(ChAddr(5) + 4, 4));
            Assert.Equal(0, KuFunction.GetBit(ModData.dataBuffer[ChAddr(5) + 13], 6, 2));
            MemoryChannel loaded = ModData.LoadCH(5);
            Assert.Equal("162.55000", loaded.RxFreq);
            Assert.Equal("", loaded.TxFreq);
            Assert.Equal("WX1", loaded.ChName);
        }

        [Fact]
        public void ChannelName_IsCutAtTenBytes()
        {
            ModData.SaveChName(1, "NEXT");
            // Slot 1 is written first, so the test shows the 12-character name is cut to 10 bytes
            // without spilling into the next slot.
            ModData.SaveChName(0, "ABCDEFGHIJKL");
            Assert.Equal("ABCDEFGHIJ", ModData.LoadChName(0));
            Assert.Equal("NEXT", ModData.LoadChName(1));
        }

        #endregion
    }
}
