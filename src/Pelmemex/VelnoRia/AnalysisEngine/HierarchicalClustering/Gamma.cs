/*
 * Computes the digamma function (Psi) and ln|Γ(x)| (Log), with Log returning the sign of Γ(x)
 * through its ref argument. Both first move the argument into a small core interval. Psi uses
 * reflection, the step Psi(x) = Psi(x+1) - 1/x and a halving formula, then a 29-term Chebyshev
 * sum. Log uses reflection or multiplies out recurrence factors, then a rational fit on [2,3), or
 * Stirling's series from 13 up, through EvaluatePolynomial. Psi reads the instance field Kncoe, so
 * it needs a Gamma object, while Log is static.
 */
using System;

namespace Pelmemex.VelnoRia.AnalysisEngine.HierarchicalClustering
{
    public class Gamma
    {
        #region Public Methods

        /// <summary>
        /// Example: Psi(0.5) becomes Psi(1.5) - 2, and Psi(1.5) goes to the series with t = -0.5.
        /// Psi(8) becomes 0.5*(Psi(4)+Psi(4.5)) + LN_2, and halving repeats until arguments are at
        /// most 3, since x/2 and (x+1)/2 both stay above 1. At x = 0 the result is Psi(1) - 1/0,
        /// which is negative infinity.
        /// </summary>
        public double Psi(double x)
        {
            if (x < 0.0)
            {
                return Psi(1.0 - x) + PI / Math.Tan(PI * (1.0 - x));
            }
            if (x < 1.0)
            {
                return Psi(1.0 + x) - 1.0 / x;
            }
            if (x == 1.0)
            {
                return -GAMMA;
            }
            if (x == 2.0)
            {
                return 1.0 - GAMMA;
            }
            if (x == 3.0)
            {
                return 1.5 - GAMMA;
            }
            if (x > 3.0)
            {
                return 0.5 * (Psi(x / 2.0) + Psi((x + 1.0) / 2.0)) + LN_2;
            }

            // Here 1 < x < 3 and x is not 2, so t = x - 2 lies in (-1, 1); term and result hold
            // the two previous Chebyshev polynomials, starting from T0 = 1 and T1 = t.
            double term = 1.0;
            double result = x - 2.0;
            double psi = Kncoe[0] + Kncoe[1] * result;

            x = x - 2.0;
            for (int i = 2; i < 29; i++)
            {
                // Recurrence T(n+1) = 2t·T(n) - T(n-1); i runs to 28, so all 29 Kncoe entries are
                // used.
                double new_term = 2 * x * result - term;
                psi += Kncoe[i] * new_term;
                term = result;
                result = new_term;
            }
            return psi;
        }

        /// <summary>
        /// sgngam is overwritten on every call, so its incoming value does not matter. Arguments
        /// below -34 use reflection, those below 13 are shifted into [2,3), and larger ones use
        /// Stirling's series.
        /// </summary>
        public static double Log(double x, ref double sgngam)
        {
            const double LOG_PI = 1.1447298858494002;
            const double LOG_SQRT_2PI = 0.9189385332046728;

            sgngam = 1.0;

            // Uses ln|Γ(x)| = ln π - ln(q·|sin(πq)|) - ln Γ(q) with q = -x; the inner sign is not
            // needed because Γ(q) is positive. Γ(x) is negative when floor(q) is even, e.g. x =
            // -34.5 gives floor 34 and sign -1.
            if (x < -34.0)
            {
                double q = -x;
                double innerSign = 0.0;
                double logGammaQ = Log(q, ref innerSign);
                double floorQ = (int)Math.Floor(q);
                int integerPart = (int)Math.Round(floorQ);
                if (integerPart % 2 == 0)
                {
                    sgngam = -1.0;
                }
                else
                {
                    sgngam = 1.0;
                }

                // fraction becomes the distance from q to its nearest integer, at most 0.5. At an
                // integer q it is 0, Math.Log(0) is negative infinity, and the result is positive
                // infinity.
                double fraction = q - floorQ;
                if (fraction > 0.5)
                {
                    floorQ = floorQ + 1.0;
                    fraction = floorQ - q;
                }
                fraction = q * Math.Sin(PI * fraction);
                return LOG_PI - Math.Log(fraction) - logGammaQ;
            }

            if (x < 13.0)
            {
                double product = 1.0;
                double shift = 0.0;
                double shifted = x;

                // Examples: x = 5.5 gives product 4.5·3.5·2.5 with shifted ending at 2.5; x = 0.5
                // gives product 1/(0.5·1.5), also ending at 2.5. Either way Γ(x) =
                // product·Γ(shifted).
                while (shifted >= 3.0)
                {
                    shift = shift - 1.0;
                    shifted = x + shift;
                    product = product * shifted;
                }
                while (shifted < 2.0)
                {
                    product = product / shifted;
                    shift = shift + 1.0;
                    shifted = x + shift;
                }

                // Dividing by negative shifted values can flip the sign, which becomes the sign of
                // Γ(x); only the magnitude goes into the log.
                if (product < 0.0)
                {
                    sgngam = -1.0;
                    product = -product;
                }
                else
                {
                    sgngam = 1.0;
                }

                // ln Γ(2) is 0, so the product alone gives the answer.
                if (shifted == 2.0)
                {
                    return Math.Log(product);
                }

                // x becomes shifted - 2, which lies in (0,1), and ln Γ(2 + x) is approximated as x
                // times the ratio of the two polynomials.
                shift = shift - 2.0;
                x = x + shift;

                double numerator = EvaluatePolynomial(x, LogGammaNumerator);
                double denominator = EvaluatePolynomial(x, LogGammaDenominator);
                return Math.Log(product) + x * numerator / denominator;
            }

            double stirling = (x - 0.5) * Math.Log(x) - x + LOG_SQRT_2PI;
            // Above 1e8 the correction term is left out.
            if (x > 1e+08)
            {
                return stirling;
            }

            double inverseSquare = 1.0 / (x * x);
            // From 1000 up, a short series in inverseSquare is written inline; below 1000 the
            // StirlingCorrection table is used.
            if (x >= 1000.0)
            {
                stirling += ((0.0007936507936507938 * inverseSquare - 0.002777777777777778) * inverseSquare + 0.08333333333333333) / x;
            }
            else
            {
                double correction = EvaluatePolynomial(inverseSquare, StirlingCorrection);
                stirling += correction / x;
            }
            return stirling;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Horner's rule with the highest power first, so {a, b, c} gives (a·x + b)·x + c; the
        /// array needs at least one entry.
        /// </summary>
        private static double EvaluatePolynomial(double x, double[] coefficients)
        {
            double value = coefficients[0];
            for (int i = 1; i < coefficients.Length; i++)
            {
                value = coefficients[i] + x * value;
            }
            return value;
        }

        #endregion

        const double PI = 3.14159265358979323846;      /* Pi.			  */
        const double GAMMA = 0.5772156649015328606065;  /* Euler's constant.      */
        const double LN_2 = 0.6931471805599453094172;   /* ln 2			  */

        /// <summary>
        /// Numerator and denominator of the rational fit Log uses for 0 &lt; x &lt; 1, highest
        /// power first.
        /// </summary>
        private static readonly double[] LogGammaNumerator = {
            -1378.2515256912086,
            -38801.631513463784,
            -331612.9927388712,
            -1.162370974927623e+06,
            -1.7217370082083966e+06,
            -853555.6642457654
        };

        private static readonly double[] LogGammaDenominator = {
            1.0,
            -351.81570143652345,
            -17064.210665188115,
            -220528.59055385445,
            -1.1393344436798252e+06,
            -2.5325230717758294e+06,
            -2.0188914143353277e+06
        };

        /// <summary>
        /// Used by Log for 13 ≤ x &lt; 1000, evaluated in 1/x² and then divided by x.
        /// </summary>
        private static readonly double[] StirlingCorrection = {
            0.0008116141674705084,
            -0.0005950619042843014,
            0.0007936503404577169,
            -0.002777777777300997,
            0.0833333333333332
        };

        /// <summary>
        /// Chebyshev coefficients for Psi's series in t = x - 2, leading term first; unlike the
        /// other tables this is a non-static instance field.
        /// </summary>
        private double[] Kncoe = {
		    /* .30459198558715155634315638246624251 */
                    0.30459198558715155634315638246624251,
            /* .72037977439182833573548891941219706 */
                    0.72037977439182833573548891941219706,
            /*-.12454959243861367729528855995001087 */
                   -0.12454959243861367729528855995001087,
            /* .27769457331927827002810119567456810e-1 */
                    0.27769457331927827002810119567456810e-1,
            /*-.67762371439822456447373550186163070e-2 */
                   -0.67762371439822456447373550186163070e-2,
            /* .17238755142247705209823876688592170e-2 */
                    0.17238755142247705209823876688592170e-2,
            /*-.44817699064252933515610844678755010e-3 */
                   -0.44817699064252933515610844678755010e-3,
            /* .11793660000155572716272710617753373e-3 */
                    0.11793660000155572716272710617753373e-3,
            /*-.31253894280980134452454847526631929e-4 */
                   -0.31253894280980134452454847526631929e-4,
            /* .8317399701217328e-5 */
                    0.8317399701217328e-5,
            /*-.22191427643780045431149221890172210e-5 */
                   -0.22191427643780045431149221890172210e-5,
            /* .59302266729329346291029599913617915e-6 */
                    0.59302266729329346291029599913617915e-6,
            /*-.15863051191470655433559920279603632e-6 */
                   -0.15863051191470655433559920279603632e-6,
            /* .42459203983193603241777510648681429e-7 */
                    0.42459203983193603241777510648681429e-7,
            /*-.11369129616951114238848106591780146e-7 */
                   -0.11369129616951114238848106591780146e-7,
            /* .304502217295931698401459168423403510e-8 */
                    0.304502217295931698401459168423403510e-8,
            /*-.81568455080753150840215400094022420e-9 */
                   -0.81568455080753150840215400094022420e-9,
            /* .21852324749975455125278739442166073e-9 */
                    0.21852324749975455125278739442166073e-9,
            /*-.58546491441689515680751900276454407e-10 */
                   -0.58546491441689515680751900276454407e-10,
            /* .15686348450871204869813086262399616e-10 */
                    0.15686348450871204869813086262399616e-10,
            /*-.42029496273143231373796179302407726e-11 */
                   -0.42029496273143231373796179302407726e-11,
            /* .11261435719264907097227520956710715e-11 */
                    0.11261435719264907097227520956710715e-11,
            /*-.30174353636860279765375177200637590e-12 */
                   -0.30174353636860279765375177200637590e-12,
            /* .80850955256389526647406571868193768e-13 */
                    0.80850955256389526647406571868193768e-13,
            /*-.21663779809421233144009565199997351e-13 */
                   -0.21663779809421233144009565199997351e-13,
            /* .58047634271339391495076374966835526e-14 */
                    0.58047634271339391495076374966835526e-14,
            /*-.15553767189204733561108869588173845e-14 */
                   -0.15553767189204733561108869588173845e-14,
            /* .41676108598040807753707828039353330e-15 */
                    0.41676108598040807753707828039353330e-15,
            /*-.1116706506422131709473423573465907e-15 */
                   -0.1116706506422131709473423573465907e-15
		    };
    }
}
