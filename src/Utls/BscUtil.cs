/*
 * Maps brightness, saturation and contrast slider values in the range BscMin to BscMax onto filter
 * factors by linear interpolation in Fx.
 */
namespace MovieMaker.Common.Utls
{

    /// <summary>
    /// Bsc 参数转换
    /// </summary> 
    public sealed class BscUtil
    {
        public static int BscMax { get; private set; } = 100;

        public static int BscMin { get; private set; } = -100;


        static double m_cValMin = 0.8;

        static double m_cValMax = 1.2;

        static double m_bValMin = -0.3;

        static double m_bValMax = 0.3;

        public static double BrightnessConverter(double brightness)
        {
            // The slider is normalized to 0..1 over its 200-step span; e.g. 0 gives 0.5 and a
            // brightness of -0.3 + 0.6 × 0.5 = 0.
            return Fx(m_bValMin, m_bValMax, (brightness - BscMin) / (BscMax - BscMin));
        }
        public static double SaturationConverter(double saturation)
        {
            // Negative values map onto 0..1 and positive ones onto 1..3, so -50 gives 0.5, 50
            // gives 2 and 0 stays at 1.
            if (saturation != 0)
            {
                if (saturation < 0)
                {
                    return Fx(0, 1, (saturation - BscMin) / 100);
                }
                else
                {
                    return Fx(1, 3, (saturation - 0) / 100);
                }
            }

            return 1;
        }

        public static double ContrastConverter(double contrast)
        {
            if (contrast != 0)
            {
                // e.g. 50 gives (50 + 100) / 200 = 0.75, and 0.8 + 0.4 × 0.75 = 1.1.
                return Fx(m_cValMin, m_cValMax, (contrast - BscMin) / (BscMax - BscMin));
            }
            return 1;
        }

        private static double Fx(double newMin, double newMax, double percent)
        {
            // There is no clamping: a percent outside 0..1 extrapolates past newMin or newMax.
            return (newMax - newMin) * percent + newMin;
        }

    }
}
