/*
 * Converts a raw reading by one of two linear formulas: raw values from -32736 to -16384 give 4.0
 * up to about 8.0, and all others use raw/32736*8 - 4, so raw 0 gives -4.0.
 */
using System;

namespace RtuAdmin.App
{
    public class Ps12XCurrentConverter
    {
        public double Convert(double raw)
        {
            double d = 0.0;
            if (raw >= -32736 &&
                raw <= -16384)
            {
                // At raw -16384 this gives 4 + 16352*8/32736 ≈ 8.0.
                d = 4 + (32736 + raw) * 8 / 32736.0;
            }
            else
            {
                d = raw / 32736.0 * 8.0 - 4.0;
            }
            return d;
        }
    }
}
