namespace A588
{
    /// <summary>
    /// 公共参数
    /// </summary>
    internal class Common
    {
        /// <summary>
        /// 可选的频率范围（MHz，最小值和最大值）
        /// </summary>
        public static double[][] freqRanges = new double[][]
        {
            new double[] { 136, 174 },
            new double[] { 136, 520 }
        };

        /// <summary>
        /// 当前使用的频率范围
        /// </summary>
        public static double[] freqRange = freqRanges[0];
    }
}
