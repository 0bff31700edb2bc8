/*
 * Turns categories into an int bit mask, value n setting bit n-1: values 1 and 3 give 5.
 */
namespace RtuAdmin.App.Framework
{
    public class PortCategoryMask
    {
        public static int From(params PortCategory[] portCategories)
        {
            var mask = 0;
            foreach (var portCategory in portCategories)
            {
                mask = mask | (1 << (((int) portCategory) - 1));
            }
            return mask;
        }
    }
}
