/*
 * Extends the protocol symbol parameters with DNP3 settings. These cover percentage and absolute
 * ranges for maxima, minima, deadbands and limits; static, event and frozen variations and
 * classes; and trip and close mappings with their slot, card and offset. They also cover control
 * actions, hourly and daily archiving options and calculated raw values. Several absolute and
 * percentage values are wrapped in NotifyingPropertyValue, while the range values are plain
 * read-only decimals.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.Dictionary;

namespace RtuAdmin.App.Isagraf
{
    public interface IDnpSymbolParams : IProtocolSymbolParams
    {
        /// <summary>
        /// Get-only decimals; unlike the NotifyingPropertyValue members below, callers read them as
        /// plain values.
        /// </summary>
        decimal MaximumPercentage { get; }
        decimal MinimumPercentage { get; }
        decimal DeadbandRangePercentage { get; }
        decimal DeadbandRangeAbs { get; }
        decimal LimitsRangePercentage { get; }
        decimal LimitsRangeAbs { get; }
        /// <summary>
        /// Each of these is get-only, so callers work through the returned NotifyingPropertyValue
        /// object instead of assigning a new one.
        /// </summary>
        NotifyingPropertyValue<decimal> MaximumAbs { get; }
        NotifyingPropertyValue<decimal> HighLimitAbs { get; }
        NotifyingPropertyValue<decimal> LowLimitAbs { get; }
        NotifyingPropertyValue<decimal> MinimumAbs { get; }
        NotifyingPropertyValue<decimal> DeadbandAbs { get; }
        NotifyingPropertyValue<decimal> DeadbandPercent { get; }
        NotifyingPropertyValue<decimal> HighLimitPercent { get; }
        NotifyingPropertyValue<decimal> LowLimitPercent { get; }
        int StaticVariation { get; set; }
        int UseAbsoluteValue { get; set; }
        /// <summary>
        /// The int array members are get-only properties: callers cannot replace the array
        /// reference through this interface.
        /// </summary>
        int[] EventVarInts { get; }
        string FileParamString { get; set; }
        int[] FrozenEventInts { get; }
        int[] FrozenStaticVarInts { get; }
        ToolboxIoSymbol MappingClose { get; set; }
        ToolboxIoSymbol MappingTrip { get; set; }
        int OffsetClose { get; set; }
        int OffsetTrip { get; set; }
        int SlotCardClose { get; set; }
        int SlotCardTrip { get; set; }
        int[] StaticVariationInts { get; }
        bool TripCloseModeEnabled { get; }
        NotifyingPropertyValue<int> Class { get; }
        int EventVariation { get; set; }
        int FrozenClass { get; set; }
        int FrozenEventVariation { get; set; }
        int FrozenStaticVariation { get; set; }
        int SlotClose { get; set; }
        int SlotTrip { get; set; }

        int ControlActions { get; set; }
        bool HourlyArchiving { get; set; }
        int HourlyCalcOption { get; set; }
        bool DailyArchiving { get; set; }
        int DailyCalcOption { get; set; }

        /// <summary>
        /// Get-only derived values, so callers cannot set them directly.
        /// </summary>
        decimal CalcedDeadbandRaw { get; }
        decimal CalcedHighLimitRaw { get; }
        decimal CalcedLowLimitRaw { get; }
        void OnIOSymbolChanged(ToolboxIoSymbol mappedIoSymbol);
        /// <summary>
        /// Takes the mapped IO symbol together with the variation, unlike the StaticVariation
        /// setter, which takes only the int.
        /// </summary>
        void SetStaticVariation(int staticVariation, ToolboxIoSymbol mappedIoSymbol);
        /// <summary>
        /// Redeclares ToString; every class already inherits a public ToString from object, so this
        /// places no extra obligation on implementers.
        /// </summary>
        string ToString();
    }
}
