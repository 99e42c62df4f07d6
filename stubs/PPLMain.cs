// Stand-in for the host program's library PPL_Lib: the host's main object, the loaded pole's load case and
// the report parameters that the host derives from it.
using System;
using System.IO;
using MigraDocCore.DocumentObjectModel;

namespace PPL_Lib
{
    public class PPLMain
    {
        /// <summary>
        /// The host's pole types; the stand-in names none.
        /// </summary>
        public enum POLE_TYPE { }

        // Set by the host's caller when it loads a pole.
        public PoleLoadInfo CurrentPoleLoadInfo;
        public String ReportingLoadedPolePath;
        public PPLPole cPole;

        public PPLPole GetPole() { return (cPole); }

        /// <summary>
        /// Adds a section with the title at its head. pHostOption is an option of the host's own header that
        /// the stand-in does not draw.
        /// </summary>
        public Section BuildStandardReportHeader(Document pDocument, String pTitle, bool pHostOption)
        {
            Section lSection = pDocument.AddSection();
            lSection.AddParagraph(pTitle).Format.Font.Bold = true;
            return (lSection);
        }
        public static void FileDelete(String pPath) { File.Delete(pPath); }
    }

    public class PoleLoadInfo
    {
        public LoadCase cLAC = new LoadCase();
    }

    public class LoadCase
    {
        // The load case's name is the displayed name of its environment.
        public PPLElement cEnvironment = new PPLElement();
        public double cWindAngle = 0; // radians
        public double cWindPressure = 0; // psf
    }

    public class ReportItems
    {
        public ReportParameters cReportParameters = new ReportParameters();

        public ReportItems(PoleLoadInfo pPoleLoadInfo, PPLMain pPPLMain, String pPolePath)
        {
            cReportParameters.Pole_Wind_Pressure = pPoleLoadInfo.cLAC.cWindPressure;
            cReportParameters.Units_Press_Large = "psf";
            if (PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.METRIC)
            {
                cReportParameters.Pole_Wind_Pressure = pPoleLoadInfo.cLAC.cWindPressure * 47.880258889; // psf to Pa
                cReportParameters.Units_Press_Large = "Pa";
            }
        }

        public class ReportParameters
        {
            public double Pole_Wind_Pressure;
            public String Units_Press_Large;
        }
    }
}
