/*
 * Builds a fresh radio image with ModData.Init, stores a few global settings and two memory
 * channels, then reads everything back through the matching Load calls and prints it. Init has to
 * come first because every Save and Load here works on the image it sets up.
 */
using System;
using A588.Model;

namespace A588.Example
{
    /// <summary>
    /// 示例：新建镜像，修改设置，保存并读回两个通道
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            ModData.Init();
            ModData.SaveSQL(3);
            ModData.SaveTOT(1);
            ModData.SaveBeep(0);
            ModData.SaveVoxLevel(5);

            MemoryChannel simplex = new MemoryChannel();
            simplex.RxFreq = "146.52500";
            simplex.TxFreq = "146.52500";
            simplex.Dec = "88.5";
            simplex.Enc = "D023N";
            simplex.ChName = "CALL";
            ModData.SaveCH(0, simplex);

            MemoryChannel repeater = new MemoryChannel();
            repeater.RxFreq = "439.95000";
            repeater.TxFreq = "430.55000";
            repeater.Power = "Low";
            ModData.SaveCH(1, repeater);

            Console.WriteLine("SQL " + ModData.LoadSQL() + ", TOT " + ModData.LoadTOT()
                + ", Beep " + ModData.LoadBeep() + ", VOX " + ModData.LoadVoxLevel());
            // Only channels 0 and 1 were saved. They print as CH1 and CH2, and the repeater shows
            // the default Narrow because its Wide was never set.
            for (int i = 0; i < 2; i++)
            {
                MemoryChannel ch = ModData.LoadCH(i);
                Console.WriteLine("CH" + (i + 1) + ": RX " + ch.RxFreq + ", TX " + ch.TxFreq
                    + ", Dec " + ch.Dec + ", Enc " + ch.Enc + ", " + ch.Power + ", " + ch.Wide
                    + ", name \"" + ch.ChName + "\"");
            }
        }
    }
}
