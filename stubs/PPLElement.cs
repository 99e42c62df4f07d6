// Stand-in for the host program's library PPL_Lib: the elements of a pole and the loads on them.
using System;
using System.Collections.Generic;

namespace PPL_Lib
{
    public class PPLElement
    {
        public enum DISPLAY_NAME_MODE { COMBINED }
        public enum FORCE_SUMMARY_MODE { LOAD }

        public String cName = String.Empty;
        public List<PPLElement> Children = new List<PPLElement>();
        // The element's own load and the height it is applied at.
        public ForceSummary cLoad = new ForceSummary();

        public String DisplayedName(DISPLAY_NAME_MODE pMode) { return (cName); }

        /// <summary>
        /// The element's own load plus that of all its descendants, at the element's own height. The loads
        /// are given per element, so the load case does not change them.
        /// </summary>
        public ForceSummary BuildForceSummaryIncludingChildren(LoadCase pLoadCase, FORCE_SUMMARY_MODE pMode)
        {
            ForceSummary lSummary = new ForceSummary();
            lSummary.cHeightOfForceApplicationAboveGLinInches = cLoad.cHeightOfForceApplicationAboveGLinInches;
            AddLoads(lSummary);
            return (lSummary);
        }
        private void AddLoads(ForceSummary pSummary)
        {
            pSummary.ForceAxisA += cLoad.ForceAxisA;
            pSummary.ForceAxisB += cLoad.ForceAxisB;
            pSummary.ForceVertical += cLoad.ForceVertical;
            foreach (PPLElement lChild in Children) { lChild.AddLoads(pSummary); }
        }
    }

    public class PPLPole : PPLElement
    {
        public PoleImageSet cImages = new PoleImageSet();

        public class PoleImageSet
        {
            public List<PoleImage> cImages = new List<PoleImage>();

            public class PoleImage { public String cImagePath; }
        }
    }

    public class PPLNotes : PPLElement { }

    public class ForceSummary
    {
        // Forces in lbs.
        public double ForceAxisA;
        public double ForceAxisB;
        public double ForceVertical;
        public double cHeightOfForceApplicationAboveGLinInches;
    }

    public class LoadComponent
    {
        public double cForceAxisA;
        public double cForceAxisB;

        /// <summary>
        /// The component of the horizontal force along the direction at pAngle (radians) from axis A.
        /// </summary>
        public double RelativeMagnitude(double pAngle) { return (cForceAxisA * Math.Cos(pAngle) + cForceAxisB * Math.Sin(pAngle)); }
    }
}
