// Stand-in for the host program's PPLGridModel: the units convention and the unit conversions.
using System;

namespace PPLGridModel
{
    public static class Attribute
    {
        public enum UNITS_CONVENTION { IMPERIAL, METRIC }

        public static UNITS_CONVENTION UnitsConvention = UNITS_CONVENTION.IMPERIAL;

        public static double RadiansToDegrees(double pRadians) { return (pRadians * 180 / Math.PI); }
        public static double InchesToFeet(double pInches) { return (pInches / 12); }
        public static double InchesToMeters(double pInches) { return (pInches * 0.0254); }
        public static double PoundsToNewtons(double pPounds) { return (pPounds * 4.4482216152605); }
    }
}
