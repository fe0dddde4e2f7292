using System.Text;
using Motoblast;
using Xunit;

namespace Motoblast.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// AppendNumber writes the digits after what the builder holds, zero-padded to the
        /// digit count, and hands back the same builder.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "score 0")]
        [InlineData(-42, 0, "score -42")]
        [InlineData(42, 9, "score 000000042")]
        [InlineData(123456, 3, "score 123456")]
        public void AppendNumberAppendsPaddedDigitsInPlace(int number, int digits, string expected)
        {
            StringBuilder builder = new StringBuilder("score ");

            // A digit count of 0 picks the overload without one. A count shorter than the number,
            // like 3 for 123456, does not cut digits, and the minus sign is kept.
            StringBuilder result = digits == 0
                ? Util.AppendNumber(builder, number)
                : Util.AppendNumber(builder, number, digits);

            Assert.Same(builder, result);
            Assert.Equal(expected, builder.ToString());
        }
    }
}
