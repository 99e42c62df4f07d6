// Example host: does the host program's part for the report plug-in. It offers the report, runs it on pole
// files and writes the PDF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MigraDocCore.Rendering;
using PPL_Lib;

namespace Example
{
    public static class Program
    {
        public static int Main(String[] pArgs)
        {
            List<String> lArgs = new List<String>(pArgs);
            bool lMetric = lArgs.Remove("--metric");
            if (lArgs.Count < 2) { Console.Error.WriteLine("usage: Example.exe [--metric] OUTPUT.pdf POLEFILE..."); return (1); }

            PPLGridModel.Attribute.UnitsConvention = lMetric ? PPLGridModel.Attribute.UNITS_CONVENTION.METRIC : PPLGridModel.Attribute.UNITS_CONVENTION.IMPERIAL;
            PPLMain lPPLMain = new PPLMain();
            ReportTemplate lReport = new OCalcProReporting.Report();
            Console.WriteLine(lReport.Name);
            if (!lReport.IsApplicable(lPPLMain, lPPLMain.GetPole())) { Console.Error.WriteLine("The report is not offered."); return (1); }

            List<FileInfo> lFiles = lArgs.GetRange(1, lArgs.Count - 1).ConvertAll(lPath => new FileInfo(lPath));
            lReport.CreateReport(lPPLMain, lFiles);
            foreach (FileInfo lFile in lFiles)
            {
                LoadPole(lPPLMain, lFile.FullName);
                lReport.AddPole(lPPLMain.GetPole(), Path.GetFileNameWithoutExtension(lFile.Name));
            }

            PdfDocumentRenderer lRenderer = new PdfDocumentRenderer(true);
            lRenderer.Document = lReport.GetReport();
            lRenderer.RenderDocument();
            lRenderer.PdfDocument.Save(lArgs[0]);
            lReport.Reset();
            Console.WriteLine(Path.GetFullPath(lArgs[0]));
            return (0);
        }
        /// <summary>
        /// Loads a pole file as the host loads a pole: the pole, its path and its load case. The first line is
        /// "LoadCase,name,wind pressure (psf),wind angle (degrees)", then one line an element: "name,parent's
        /// name (empty for a child of the pole),height (in),force along axis A (lbs),along axis B (lbs),vertical
        /// (lbs)". A parent comes before its children.
        /// </summary>
        private static void LoadPole(PPLMain pPPLMain, String pPath)
        {
            String[] lLines = File.ReadAllLines(pPath);
            String[] lLoadCase = lLines[0].Split(',');
            PoleLoadInfo lPoleLoadInfo = new PoleLoadInfo();
            lPoleLoadInfo.cLAC.cEnvironment.cName = lLoadCase[1];
            lPoleLoadInfo.cLAC.cWindPressure = Number(lLoadCase[2]);
            lPoleLoadInfo.cLAC.cWindAngle = Number(lLoadCase[3]) * Math.PI / 180;

            PPLPole lPole = new PPLPole();
            Dictionary<String, PPLElement> lElements = new Dictionary<String, PPLElement>();
            lElements[String.Empty] = lPole;
            for (int i = 1; i < lLines.Length; i++)
            {
                if (lLines[i].Trim().Length == 0) { continue; }
                String[] lFields = lLines[i].Split(',');
                PPLElement lElement = new PPLElement();
                lElement.cName = lFields[0];
                lElement.cLoad.cHeightOfForceApplicationAboveGLinInches = Number(lFields[2]);
                lElement.cLoad.ForceAxisA = Number(lFields[3]);
                lElement.cLoad.ForceAxisB = Number(lFields[4]);
                lElement.cLoad.ForceVertical = Number(lFields[5]);
                lElements[lFields[1]].Children.Add(lElement);
                lElements[lFields[0]] = lElement;
            }
            pPPLMain.cPole = lPole;
            pPPLMain.ReportingLoadedPolePath = pPath;
            pPPLMain.CurrentPoleLoadInfo = lPoleLoadInfo;
        }
        private static double Number(String pText) { return (Double.Parse(pText, CultureInfo.InvariantCulture)); }
    }
}
