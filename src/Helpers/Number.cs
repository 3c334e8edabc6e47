/*
 * Reads single digits out of the numbers that pack level and category into node and lesson ids.
 */
namespace Template.Helpers
{
    public static class Number
    {
        /// <summary>
        /// The digit at position, counted from the right and starting at 1: Digit(305, 1) is 5,
        /// Digit(305, 3) is 3, and a position past the number's length gives 0.
        /// </summary>
        public static int Digit(int number, int position)
        {
            for (int i = 1; i < position; i++)
            {
                number /= 10;
            }
            return System.Math.Abs(number % 10);
        }
    }
}
