/*
 * Holds a ratio as a fraction and prints it as a whole-number percent. A denominator of zero or
 * less counts as 100%, so 1 of 3 prints "33%" and 5 of 0 prints "100%".
 */
using System;

namespace RtuAdmin.App.Framework
{
    public class Percentage
    {
        private readonly double _value;

        public Percentage(double numerator, double denominator)
        {
            _value = (denominator > 0)
                         ? numerator/denominator
                         : 1;
        }

        public override String ToString()
        {
            return String.Format("{0:F0}%", _value*100);
        }

        public static implicit operator double(Percentage rhs)
        {
            return rhs._value;
        }
    }
}
