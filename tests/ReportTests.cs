// Runs the report as the host does: a PPLMain with the pole loaded, then CreateReport, AddPole and GetReport,
// and reads the MigraDoc document that comes back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using OCalcProReporting;
using PPL_Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test goes through the static PPLGridModel.Attribute.UnitsConvention, so each test that
    /// depends on units sets it first, and the metric test puts imperial back in a finally block so
    /// a failed assertion does not leave metric for the next test.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void IsOfferedInTheMenuUntilFiltered()
        {
            Report lReport = new Report();
            Assert.True(lReport.IsApplicable(new PPLMain(), null));
            // POLE_TYPE declares no members, so default gives the value 0; the report is expected
            // to accept it all the same.
            Assert.True(lReport.IsApplicableForType(default(PPLMain.POLE_TYPE)));

            lReport.Filtered = true;
            Assert.False(lReport.IsApplicable(new PPLMain(), null));
            Assert.False(lReport.IsApplicableForType(default(PPLMain.POLE_TYPE)));
        }

        [Fact]
        public void ListsTheLoadsHighestFirstInImperialUnitsWithTheChartAfterTheTable()
        {
            PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.IMPERIAL;
            // Snapshot of the temp folder's tmp* files, so the check below can tell files this run
            // left behind from older ones.
            String[] lTempFiles = Directory.GetFiles(Path.GetTempPath(), "tmp*");
            Document lDocument = RunReport(new Report(), SamplePole(), 30);

            List<String[]> lRows = TableRows(lDocument);
            Assert.Equal(new[] { "LoadCase ", "Heavy Loading" }, lRows[0]);
            Assert.Equal(new[] { "Wind Pressure (psf)  ", "4.00" }, lRows[1]);
            // The angle goes in as 30 degrees, is stored in radians by RunReport, and is expected
            // back as "30".
            Assert.Equal(new[] { "Wind Angle (degrees) ", "30" }, lRows[2]);
            Assert.Equal(new[] { "Load Height (ft)", "Force Perpendicular to Wind (lbs)", "Force Parallel to Wind (lbs)", "Force Vertical (lbs)" }, lRows[3]);
            // The crossarm with its child, then the cable; the streetlight has a vertical force only.
            Assert.Equal(new[] { "35", "100", "173.21", "120" }, lRows[4]);
            // The cable: 100 lbs on axis A at 240 in gives 20 ft, 100 × sin 30° = 50 perpendicular
            // and 100 × cos 30° = 86.6 parallel.
            Assert.Equal(new[] { "20", "50", "86.6", "0" }, lRows[5]);
            // The streetlight has no horizontal force and gets no row, so three header rows and
            // two load rows make six.
            Assert.Equal(6, lRows.Count);

            List<DocumentObject> lElements = lDocument.LastSection.Elements.Cast<DocumentObject>().ToList();
            // The chart is expected as the paragraph right after the table, holding one image.
            Paragraph lChart = (Paragraph)lElements[lElements.FindIndex(lElement => lElement is Table) + 1];
            MigraDocCore.DocumentObjectModel.Shapes.Image lImage = lChart.Elements.Cast<DocumentObject>().OfType<MigraDocCore.DocumentObjectModel.Shapes.Image>().Single();
            // The chart's temp files are gone once the pole is added, and its image still reads.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "tmp*").Except(lTempFiles));
            Assert.Equal(640, lImage.Source.Width);
        }

        [Fact]
        public void ListsTheLoadsInMetricUnits()
        {
            PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.METRIC;
            try
            {
                List<String[]> lRows = TableRows(RunReport(new Report(), SamplePole(), 30));
                Assert.Equal(new[] { "Load Height (M)", "Force Perpendicular to Wind (N)", "Force Parallel to Wind (N)", "Force Vertical (N)" }, lRows[3]);
                // The crossarm row converted: 420 in × 0.0254 = 10.668 m, shown as 10.67; 100,
                // 173.21 and 120 lbs × 4.448 give 444.82, 770.45 and 533.79 N.
                Assert.Equal(new[] { "10.67", "444.82", "770.45", "533.79" }, lRows[4]);
                // 240 in × 0.0254 = 6.096 m, shown as 6.1.
                Assert.Equal(new[] { "6.1", "222.41", "385.23", "0" }, lRows[5]);
            }
            finally { PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.IMPERIAL; }
        }

        [Fact]
        public void ResetDropsTheReportAndShowReportIsRejected()
        {
            Report lReport = new Report();
            // At angle 0 the pole still gets a full report, so Reset has something to drop.
            RunReport(lReport, SamplePole(), 0);
            lReport.Reset();

            Assert.Null(lReport.GetReport());
            Assert.Throws<NotImplementedException>(() => lReport.ShowReport(new PPLMain(), SamplePole()));
        }

        [Fact]
        public void LongNumbersTurnScientificAndWideCellsMergeRight()
        {
            PPLGridModel.Attribute.UnitsConvention = PPLGridModel.Attribute.UNITS_CONVENTION.IMPERIAL;
            PPLPole lPole = new PPLPole();
            lPole.Children.Add(Element("Heavy", 240, 123456.789, 0, -123456.789));
            lPole.Children.Add(Element("Eight characters", 120, 12345.67, 0, 0));
            Document lDocument = RunReport(new Report(), lPole, 0);

            List<String[]> lRows = TableRows(lDocument);
            // At angle 0 the whole axis A force is parallel and none is perpendicular; ±123456.789
            // no longer fit as plain numbers and are expected in exponent form, with the negative
            // one keeping one digit fewer.
            Assert.Equal(new[] { "20", "0", "1.23e+5", "-1.2e+5" }, lRows[4]);
            // 12345.67 is eight characters and stays as it is.
            Assert.Equal(new[] { "10", "0", "12345.67", "0" }, lRows[5]);

            Table lTable = ReportTable(lDocument);
            // The load case name in the first row spans its own cell and the two to its right,
            // while the header row's cells stay single.
            Assert.Equal(2, lTable.Rows[0].Cells[1].MergeRight);
            Assert.Equal(0, lTable.Rows[3].Cells[1].MergeRight);
        }

        /// <summary>
        /// Children given lowest first: a cable, a streetlight with a vertical force only, and a crossarm with
        /// a conductor of its own.
        /// </summary>
        private static PPLPole SamplePole()
        {
            PPLPole lPole = new PPLPole();
            lPole.Children.Add(Element("Cable", 240, 100, 0, 0));
            lPole.Children.Add(Element("Streetlight", 300, 0, 0, 75));
            // The crossarm and its conductor sum to 200 lbs on axis A and 120 lbs vertical at the
            // crossarm's 420 in, which at 30° gives the expected 35 ft, 200 × sin 30° = 100, 200 ×
            // cos 30° = 173.21 and 120.
            PPLElement lCrossarm = Element("Crossarm", 420, 10, 0, 20);
            lCrossarm.Children.Add(Element("Conductor", 420, 190, 0, 100));
            lPole.Children.Add(lCrossarm);
            return (lPole);
        }
        private static PPLElement Element(String pName, double pHeightInInches, double pForceAxisA, double pForceAxisB, double pForceVertical)
        {
            PPLElement lElement = new PPLElement();
            lElement.cName = pName;
            lElement.cLoad.cHeightOfForceApplicationAboveGLinInches = pHeightInInches;
            lElement.cLoad.ForceAxisA = pForceAxisA;
            lElement.cLoad.ForceAxisB = pForceAxisB;
            lElement.cLoad.ForceVertical = pForceVertical;
            return (lElement);
        }
        private static Document RunReport(ReportTemplate pReport, PPLPole pPole, double pWindAngleDegrees)
        {
            PPLMain lPPLMain = new PPLMain();
            lPPLMain.cPole = pPole;
            // Only the path is used; no file has to exist there, since a FileInfo can name a
            // missing file.
            lPPLMain.ReportingLoadedPolePath = Path.Combine(Path.GetTempPath(), "Pole 7.txt");
            lPPLMain.CurrentPoleLoadInfo = new PoleLoadInfo();
            lPPLMain.CurrentPoleLoadInfo.cLAC.cEnvironment.cName = "Heavy Loading";
            lPPLMain.CurrentPoleLoadInfo.cLAC.cWindPressure = 4;
            lPPLMain.CurrentPoleLoadInfo.cLAC.cWindAngle = pWindAngleDegrees * Math.PI / 180;

            // The host's order: CreateReport with the selected files, then AddPole for each pole,
            // then GetReport.
            pReport.CreateReport(lPPLMain, new List<FileInfo> { new FileInfo(lPPLMain.ReportingLoadedPolePath) });
            pReport.AddPole(lPPLMain.GetPole(), "Pole 7");
            return (pReport.GetReport());
        }
        private static Table ReportTable(Document pDocument) { return (pDocument.LastSection.Elements.Cast<DocumentObject>().OfType<Table>().Single()); }
        /// <summary>
        /// The text of each filled cell of the report's table, row by row.
        /// </summary>
        private static List<String[]> TableRows(Document pDocument)
        {
            Table lTable = ReportTable(pDocument);
            List<String[]> lRows = new List<String[]>();
            for (int i = 0; i < lTable.Rows.Count; i++)
            {
                List<String> lTexts = new List<String>();
                for (int j = 0; j < lTable.Columns.Count; j++)
                {
                    Paragraph lParagraph = lTable.Rows[i].Cells[j].Elements.Cast<DocumentObject>().OfType<Paragraph>().FirstOrDefault();
                    // A cell with no paragraph, such as one covered by a merge to its left, adds
                    // nothing, so a row can hold fewer texts than the table has columns.
                    if (lParagraph != null) { lTexts.Add(((Text)((FormattedText)lParagraph.Elements[0]).Elements[0]).Content); }
                }
                lRows.Add(lTexts.ToArray());
            }
            return (lRows);
        }
    }
}
