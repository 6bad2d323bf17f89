using System;

namespace TORSATRA.Framework.SDK
{
    /// <summary>
    /// Provides methods used to perform some simple mathematical functions.
    /// </summary>
    internal static class MathUtility
    {
        /// <summary>
        /// Round up to the nearest whole interval.
        /// </summary>
        /// <param name="value">The value to round up.</param>
        /// <param name="interval">The interval that the value is rounded up to.</param>
        /// <returns>Value rounded up to the nearest whole interval</returns>
        public static int RoundUpToNearest(int value, int interval)
        {
            // A zero interval would divide by zero below, so the value is returned unchanged.
            if (interval == 0)
            {
                return value;
            }

            // Values already on a multiple pass through, so 30 with interval 15 stays 30 rather
            // than becoming 45.
            if (value % interval == 0)
            {
                return value;
            }

            // Integer division truncates toward zero, so 31 with interval 15 gives (2 + 1) * 15 =
            // 45. For negative values truncation moves toward zero first, so -31 gives (-2 + 1) *
            // 15 = -15.
            return (value / interval + 1) * interval;
        }

        /// <summary>
        /// Round a decimal to 2 places.
        /// </summary>
        public static decimal RoundDecimal(decimal value)
        {
            // Math.Round without a MidpointRounding argument rounds half to even, so 2.345 becomes
            // 2.34, not 2.35.
            return Math.Round(value, 2);
        }

        /// <summary>
        /// Round a double to X places.
        /// </summary>
        public static double RoundDouble(double value, int digits)
        {
            // Same half-to-even rule as above, applied to a double that may already hold a binary
            // approximation of the decimal value.
            return Math.Round(value, digits);
        }

        /// <summary>
        /// Test a bit in a 32-bit field.
        /// </summary>
        /// <param name="bitField">32-bit field.</param>
        /// <param name="position">Position to test in the field.</param>
        public static bool TestBit(int bitField, int position)
        {
            // The shift is on a 32-bit int, so C# uses only the low five bits of position, and 33
            // tests the same bit as 1. At position 31 the mask is int.MinValue, and the uint and
            // int operands widen to long, which keeps the sign.
            return (((uint)bitField) & (1 << position)) > 0;
        }

        /// <summary>
        /// Test a bit in a 64-bit field.
        /// </summary>
        /// <param name="bitField">64-bit field.</param>
        /// <param name="position">Position to test in the field.</param>
        public static bool TestBit(long bitField, int position)
        {
            // The shift count is masked to the low six bits, so position 64 tests bit 0. The != 0
            // test keeps bit 63 working even though that mask is negative.
            return (((long)bitField) & ((long)1 << position)) != 0;
        }

        /// <summary>
        /// Set a bit in a 32-bit field.
        /// </summary>
        /// <param name="bitField">32-bit field.</param>
        /// <param name="position">Position to test in the field (from 0 to 31).</param>
        /// <returns>True if the position is valid, otherwise false and the method does nothing.</returns>
        public static bool SetBit(ref int bitField, int position)
        {
            // Range checked here because C# would wrap an out-of-range shift count onto another
            // bit instead of failing.
            if (position >= 0 && position < 32)
            {
                bitField |= 1 << position;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set a bit in a 64-bit field.
        /// </summary>
        /// <param name="bitField">64-bit field.</param>
        /// <param name="position">Position to test in the field (from 0 to 63).</param>
        /// <returns>True if the position is valid, otherwise false and the method does nothing.</returns>
        public static bool SetBit(ref long bitField, int position)
        {
            if (position >= 0 && position < 64)
            {
                bitField |= (long)1 << position;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clear a bit in a 32-bit field.
        /// </summary>
        /// <param name="bitField">32-bit field.</param>
        /// <param name="position">Position to test in the field (from 0 to 31).</param>
        /// <returns>True if the position is valid, otherwise false and the method does nothing.</returns>
        public static bool ClearBit(ref int bitField, int position)
        {
            if (position >= 0 && position < 32)
            {
                bitField &= ~(1 << position);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clear a bit in a 64-bit field.
        /// </summary>
        /// <param name="bitField">64-bit field.</param>
        /// <param name="position">Position to test in the field (from 0 to 63).</param>
        /// <returns>True if the position is valid, otherwise false and the method does nothing.</returns>
        public static bool ClearBit(ref long bitField, int position)
        {
            if (position >= 0 && position < 64)
            {
                bitField &= ~((long)1 << position);
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for zero and for negative even numbers, since the remainder of -4 divided by 2 is
        /// 0.
        /// </summary>
        public static bool IsEven(int value)
        {
            // does it divide evenly by 2?
            int remainder = 0;
            Math.DivRem(value, 2, out remainder);
            if (remainder == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Two null arrays compare equal, and one null against a non-null array compares unequal.
        /// Otherwise arrays must match in length and in every byte.
        /// </summary>
        public static bool CompareByteArray(byte[] a, byte[] b)
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return false;
            }

            if (a.Length < b.Length)
            {
                return false;
            }

            if (a.Length > b.Length)
            {
                return false;
            }

            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] < b[i])
                {
                    return false;
                }

                if (a[i] > b[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get the pay amoubt the the hourly cost and hours worked.
        /// </summary>
        /// <param name="hourlyCost">Hourly cost of the employee.</param>
        /// <param name="workDuration">Hours worked.</param>
        /// <returns>The pay amount associated with the specified hourly cost, and work duration.</returns>
        public static decimal GetPayAmount(decimal hourlyCost, int workDuration)
        {
            // The work duration is in minutes and goes through double, so cost 15.00 for 90
            // minutes gives 15 * 1.5 = 22.5. The result can pick up binary rounding noise and is
            // not rounded here.
            return (decimal)((double)hourlyCost * Formatter.DurationToHours(workDuration));
        }

        /// <summary>
        /// Gets the pay amount for the specified hourly cost, rate multipler and hours worked.
        /// </summary>
        /// <param name="hourlyCost">Hourly cost of the employee.</param>
        /// <param name="rateMultiplier">Rate multiplier to use while applying the pay rate.</param>
        /// <param name="workDuration">Hours worked.</param>
        public static decimal GetPayAmount(decimal hourlyCost, double rateMultiplier, int workDuration)
        {
            // For example, cost 20.00 with multiplier 1.5 for 120 minutes gives 20 * 1.5 * 2 = 60.
            return (decimal)((double)hourlyCost * rateMultiplier * Formatter.DurationToHours(workDuration));
        }
    }
}
