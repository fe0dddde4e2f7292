using System.Text;

namespace Motoblast
{
    public static class Util
    {
        /// <summary>
        /// Appends the decimal digits of a number to the builder in place, without creating garbage.
        /// </summary>
        /// <returns>The same builder.</returns>
        public static StringBuilder AppendNumber(StringBuilder builder, int number)
        {
            return AppendNumber(builder, number, 1);
        }

        /// <summary>
        /// Appends the decimal digits of a number, zero-padded to at least the given count of
        /// digits (after a minus sign), to the builder in place, without creating garbage.
        /// </summary>
        /// <returns>The same builder.</returns>
        public static StringBuilder AppendNumber(StringBuilder builder, int number, int digits)
        {
            // The value is widened to long so that negating int.MinValue does not overflow:
            // -2147483648 becomes 2147483648.
            long value = number;
            if (value < 0)
            {
                builder.Append('-');
                value = -value;
            }
            int count = 1;
            // Counts the digits: 0 gives 1, 999 gives 3, 1000 gives 4.
            for (long power = 10; power <= value; power *= 10)
                count++;
            if (digits > count)
                builder.Append('0', digits - count);
            // Reserves count zeros, then overwrites them from the end. A value of 0 leaves the
            // single '0'. For number 7 with digits 3, the result is "007".
            builder.Append('0', count);
            for (int i = builder.Length - 1; value > 0; i--, value /= 10)
                builder[i] = (char)('0' + value % 10);
            return builder;
        }
    }
}
