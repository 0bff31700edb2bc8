/*
 * Converts a raw reading at 327.36 counts per unit: below -13094 the result is 80 + (raw +
 * 32736)/327.36, so -32736 gives 80; otherwise it is raw/327.36 - 20, so 0 gives -20.
 */
using System;

namespace RtuAdmin.App
{
    public class Ps12XTemperatureConverter
    {
        public double Convert(double raw)
        {
            double d = 0.0;
            if (raw < -13094)
            {
                d = 80 + (raw + 32736) / 327.36;
            }
            else
            {
                d = raw / 327.36 - 20;
            }
            return d;
        }
    }
}
