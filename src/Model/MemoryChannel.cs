/*
 * Holds one memory channel as display strings, each option field being one entry of a fixed item
 * list whose index 0 is the default. Clear, which the constructor runs, resets a channel to blank
 * frequencies and those defaults. QtDqtCode is built once, when the class is first used. FixFreq
 * snaps a frequency in MHz onto the nearer tuning raster.
 */
using System;

namespace A588.Model
{
    /// <summary>
    /// 存储通道
    /// </summary>
    internal class MemoryChannel
    {
        public static readonly string[] PowerItems = { "High", "Low" };
        public static readonly string[] OptionItems = { "OFF", "ON" };
        public static readonly string[] ScrbGroupItems = { "OFF", "1", "2", "3", "4", "5", "6", "7" };
        public static readonly string[] BclItems = { "OFF", "Carrier", "QT/DQT" };
        public static readonly string[] ScanItems = { "OFF", "ON" };
        public static readonly string[] WideItems = { "Narrow", "Wide" };

        /// <summary>
        /// 亚音列表：关闭、CTCSS 模拟亚音、DCS 数字亚音（正码 N 和反码 I）
        /// </summary>
        public static readonly string[] QtDqtCode = BuildQtDqtCode();

        /// <summary>
        /// Frequencies are MHz text such as "146.52500"; an empty string means the frequency is not
        /// set.
        /// </summary>
        public string RxFreq { get; set; }
        public string TxFreq { get; set; }
        /// <summary>
        /// Dec and Enc each hold one entry of QtDqtCode, "OFF" by default.
        /// </summary>
        public string Dec { get; set; }
        public string Enc { get; set; }
        public string Power { get; set; }
        public string Opt { get; set; }
        public string ScrbGroup { get; set; }
        public string Bcl { get; set; }
        public string Scan { get; set; }
        public string Wide { get; set; }
        public string ChName { get; set; }

        public MemoryChannel()
        {
            Clear();
        }

        /// <summary>
        /// 清空通道，返回本通道
        /// </summary>
        public MemoryChannel Clear()
        {
            RxFreq = "";
            TxFreq = "";
            Dec = QtDqtCode[0];
            Enc = QtDqtCode[0];
            Power = PowerItems[0];
            Opt = OptionItems[0];
            ScrbGroup = ScrbGroupItems[0];
            Bcl = BclItems[0];
            Scan = ScanItems[0];
            Wide = WideItems[0];
            ChName = "";
            return this;
        }

        /// <summary>
        /// 把频率修正到 2.5K 或 6.25K 步进中较近的一个
        /// </summary>
        public static decimal FixFreq(decimal freq)
        {
            // Both candidates use Math.Round on decimal, so exact halves round to the even
            // multiple. Example: 446.00630 gives 446.00750 on the 2.5K raster (0.0012 away) and
            // 446.00625 on the 6.25K raster (0.00005 away), so the 6.25K value is returned.
            decimal step25 = Math.Round(freq / 0.0025m) * 0.0025m;
            decimal step625 = Math.Round(freq / 0.00625m) * 0.00625m;
            // On a tie the 2.5K value wins.
            if (Math.Abs(freq - step25) <= Math.Abs(freq - step625))
            {
                return step25;
            }
            return step625;
        }

        private static string[] BuildQtDqtCode()
        {
            string[] tones = ("67.0 69.3 71.9 74.4 77.0 79.7 82.5 85.4 88.5 91.5 94.8 97.4 100.0 103.5 107.2"
                + " 110.9 114.8 118.8 123.0 127.3 131.8 136.5 141.3 146.2 151.4 156.7 159.8 162.2 165.5 167.9"
                + " 171.3 173.8 177.3 179.9 183.5 186.2 189.9 192.8 196.6 199.5 203.5 206.5 210.7 218.1 225.7"
                + " 229.1 233.6 241.8 250.3 254.1").Split(' ');
            string[] codes = ("023 025 026 031 032 036 043 047 051 053 054 065 071 072 073 074 114 115 116 122"
                + " 125 131 132 134 143 145 152 155 156 162 165 172 174 205 212 223 225 226 243 244 245 246"
                + " 251 252 255 261 263 265 266 271 274 306 311 315 325 331 332 343 346 351 356 364 365 371"
                + " 411 412 413 423 431 432 445 446 452 454 455 462 464 465 466 503 506 516 523 526 532 546"
                + " 565 606 612 624 627 631 632 654 662 664 703 712 723 731 732 734 743 754").Split(' ');
            // One slot for OFF, then the tones, then every code twice: 1 + 50 + 104 × 2 = 259
            // entries.
            string[] list = new string[1 + tones.Length + codes.Length * 2];
            list[0] = "OFF";
            tones.CopyTo(list, 1);
            for (int i = 0; i < codes.Length; i++)
            {
                list[1 + tones.Length + i] = "D" + codes[i] + "N";
                list[1 + tones.Length + codes.Length + i] = "D" + codes[i] + "I";
            }
            return list;
        }
    }
}
