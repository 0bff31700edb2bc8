/*
 * Redundancy levels with aliases. None and Unknown are 0, RTU_REDUNDANT_1 and RTU_REDUNDANT_2
 * equal Primary and Secondary, and Redundant equals Dual.
 */
namespace RtuAdmin.App.Framework
{
    public enum RedundancyLevel
    {
        UNKNOWN = 0,
        PRIMARY = 1,
        SECONDARY = 2,
        Unknown = UNKNOWN,
        None = UNKNOWN,
        Primary = PRIMARY,
        RTU_REDUNDANT_1 = PRIMARY,
        Secondary = SECONDARY,
        RTU_REDUNDANT_2 = SECONDARY,
        Legacy = 3,
        Dual = 4,
        Redundant = Dual
    }
}
