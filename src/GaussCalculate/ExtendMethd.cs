/*
 * Provides rounding helpers for double and decimal values. RoundWithZero rounds to a fixed number
 * of decimal places. RoundWithOutZero and RoundWithOutZeroNoRound count digits from the first
 * non-zero digit after the decimal point; the first rounds and the second cuts the text. Every
 * variant returns the value unchanged when the digit count is negative.
 */
using System;

namespace TALDAVEL.Framework.AE.GaussCalculate
{
    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class ExtendMethd
    {
        /// <summary>
        /// 保留带零的小数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static decimal RoundWithZero(this decimal value, int digits)
        {
            if (digits < 0)
            {
                return value;
            }
            // AwayFromZero sends exact midpoints outward, so 2.345m with digits 2 becomes 2.35
            // rather than the 2.34 that the default banker's rounding gives.
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 保留带零的小数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static double RoundWithZero(this double value, int digits)
        {
            if (digits < 0)
            {
                return value;
            }
            // Math.Round on double accepts at most 15 digits, so a larger digits value throws
            // here.
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }


        /// <summary>
        /// 保留不带零的小数（四舍五入）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static double RoundWithOutZero(this double value, int num)
        {
            if (num < 0)
            {
                return value;
            }
            double result = value;
            // The format writes up to 20 fractional digits without trailing zeros, and the scan
            // looks only for '.'; a whole number has no '.', so no digit is found and the value is
            // returned unchanged.
            var s = value.ToString("0.####################");
            int dotIndex = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '.')
                {
                    dotIndex = i;
                }
                else
                {
                    if (dotIndex > 0)
                    {
                        if (s[i] != '0')
                        {
                            // The number of decimal places is the position of the first non-zero
                            // fractional digit plus num minus one. For 0.0012345 with num 2, '.'
                            // is at 1 and '1' at 4, so 4-1+2-1=4 places gives 0.0012. For 12.3456
                            // this gives 2 places and 12.35.
                            int xiabiao = i - dotIndex + num - 1;
                            // Clamped to 15 because Math.Round on double rejects more digits than
                            // that.
                            if (xiabiao > 15)
                            {
                                xiabiao = 15;
                            }
                            result = Math.Round(double.Parse(s), xiabiao, MidpointRounding.AwayFromZero);
                            break;
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 保留不带零的小数（不四舍五入）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static double RoundWithOutZeroNoRound(this double value, int num)
        {
            if (num < 0)
            {
                return value;
            }
            double result = value;
            var s = value.ToString("0.####################");
            int dotIndex = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '.')
                {
                    dotIndex = i;
                }
                else
                {
                    if (dotIndex > 0)
                    {
                        if (s[i] != '0')
                        {
                            // The kept prefix ends num characters after the first non-zero
                            // fractional digit. For 0.0012345 with num 2, i=4 gives length 6 and
                            // "0.0012"; 12.3456 gives "12.34" with no rounding. The clamp keeps
                            // Substring inside the string when fewer digits remain.
                            int xiabiao = i + num;
                            if (xiabiao > s.Length)
                            {
                                xiabiao = s.Length;
                            }
                            result = double.Parse(s.Substring(0, xiabiao));
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 保留不带零的小数（四舍五入）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static decimal RoundWithOutZero(this decimal value, int num)
        {
            if (num < 0)
            {
                return value;
            }
            decimal result = value;
            // Decimal ToString keeps trailing zeros of the scale, so 1.2300m gives "1.2300"; the
            // no-round variant below can therefore return 1.230 for num 3.
            var s = value.ToString();
            int dotIndex = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '.')
                {
                    dotIndex = i;
                }
                else
                {
                    if (dotIndex > 0)
                    {
                        if (s[i] != '0')
                        {
                            int xiabiao = i - dotIndex + num - 1;
                            // Clamped to 28, the most decimal places Math.Round on decimal
                            // accepts.
                            if (xiabiao > 28)
                            {
                                xiabiao = 28;
                            }
                            result = Math.Round(decimal.Parse(s), xiabiao, MidpointRounding.AwayFromZero);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 保留不带零的小数（不四舍五入）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static decimal RoundWithOutZeroNoRound(this decimal value, int num)
        {
            if (num < 0)
            {
                return value;
            }
            decimal result = value;
            var s = value.ToString();
            int dotIndex = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '.')
                {
                    dotIndex = i;
                }
                else
                {
                    if (dotIndex > 0)
                    {
                        if (s[i] != '0')
                        {
                            int xiabiao = i + num;
                            if (xiabiao > s.Length)
                            {
                                xiabiao = s.Length;
                            }
                            result = decimal.Parse(s.Substring(0, xiabiao));
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
