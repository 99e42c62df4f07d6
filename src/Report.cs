/*
 * Builds a MigraDoc report document that, for each pole handed in, lists the load case, wind
 * pressure and wind angle, then a four-column table of each attached element's non-zero horizontal
 * load with its height and vertical force, and then a chart of those heights. CreateReport must
 * run first: it stores the host object and creates the document, and AddPole appends to that
 * document's last section. GetReport hands the document out, and Reset drops it. Table building
 * runs through shared state: CreateTable sets cCurrentTable, AddRow appends rows from
 * CellDefinition records made by Cell, and FinalizeTable sets keep-with and clears the table.
 * Heights and forces appear in metres and newtons or in feet and pounds, following the global
 * units convention.
 */
extern alias MigraDocPort;
using System;
using System.Collections.Generic;
using System.Text;
using MigraDocPort::MigraDocCore.DocumentObjectModel;
using MigraDocPort::MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDoc = MigraDocPort::MigraDocCore;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using PPL_Lib;

namespace OCalcProReporting
{
    /// <summary>
    /// Static layout settings shared by the report. The page width is in inches and sets both the
    /// column widths and the chart height.
    /// </summary>
    public static class ReportFont
    {
        /// <summary>
        /// CreateTable splits this width evenly, so four columns come out at 6.5 / 4 = 1.625 inches
        /// each.
        /// </summary>
        public static double cPageWidth = 6.5;
        public static String cFontName = "Arial";
        /// <summary>
        /// The large size backs StandardFont and the small size backs SmallFont.
        /// </summary>
        public static MigraDoc.DocumentObjectModel.Unit cFontSizeLarge = MigraDoc.DocumentObjectModel.Unit.FromPoint(9.75);
        public static MigraDoc.DocumentObjectModel.Unit cFontSizeSmall = MigraDoc.DocumentObjectModel.Unit.FromPoint(7.85);
    }
    public class Report : ReportTemplate
    {
        /// <summary>
        /// Value cells get this background, and AddRow also bolds the text of any cell whose
        /// background is not White.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Color Yellow = MigraDoc.DocumentObjectModel.Colors.LightYellow;
        private MigraDoc.DocumentObjectModel.Color White = MigraDoc.DocumentObjectModel.Colors.White;

        private MigraDoc.DocumentObjectModel.ParagraphAlignment JustifyLeft = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
        private MigraDoc.DocumentObjectModel.ParagraphAlignment JustifyRight = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
        private MigraDoc.DocumentObjectModel.ParagraphAlignment JustifyCenter = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

        private MigraDoc.DocumentObjectModel.Font SmallFont = new MigraDoc.DocumentObjectModel.Font(ReportFont.cFontName, ReportFont.cFontSizeSmall);
        private MigraDoc.DocumentObjectModel.Font StandardFont = new MigraDoc.DocumentObjectModel.Font(ReportFont.cFontName, ReportFont.cFontSizeLarge);

        /// <summary>
        /// Passed to Cell, this sets bold only, with underline and italic off.
        /// </summary>
        private FontModifier Bold = new FontModifier(true, false, false);

        /// <summary>
        /// Created by CreateReport and filled by each AddPole call. It is null before CreateReport
        /// and after Reset.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Document cDocument;
        private PPLMain cPPLMain;
        /// <summary>
        /// Set by CreateTable and cleared by FinalizeTable. AddRow writes into whatever table this
        /// holds.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Tables.Table cCurrentTable;
        private MigraDoc.DocumentObjectModel.Tables.Row cCurrentRow;
        /// <summary>
        /// Backing value for cIndent, which never lets it go below zero.
        /// </summary>
        private int cIndentStore = 0;
        private MigraDoc.DocumentObjectModel.Unit cMaxRowHeight = 0;

        public override int SubtypesCount { get { return 0; } }
        public override REPORT_TYPE Type { get { return REPORT_TYPE.STANDALONE; } }

        public override string Name { get { return ("Applied Loads Summary"); } }
        /// <summary>
        /// The report name also serves as the description, as ToString, and as the title given to
        /// the standard header.
        /// </summary>
        public override string Description { get { return (Name); } }

        public override string ToString() { return (Name); }
        public override bool IsApplicable(PPLMain pPPLMain, PPLPole pPole) //Return whether this report should be in the popup menu
        {
            // A filtered report is kept out of the menu. Otherwise it is always offered.
            if (Filtered) { return false; }
            return true; // Always display in 'Standalone Reports' popup menu list
        }
        public override bool IsApplicableForType(PPLMain.POLE_TYPE pType) //Return whether this report should be in the popup menu
        {
            // Uses the same rule as IsApplicable: the pole type is not consulted.
            if (Filtered) { return false; }
            return true;
        }
        /// <summary>
        /// Starts a fresh document and must run before any AddPole call. The header builder returns
        /// the section that the pole tables are later added to through LastSection.
        /// </summary>
        public override void CreateReport(PPLMain pPPLMain, List<FileInfo> pSelectedFiles)
        {
            cPPLMain = pPPLMain;
            cDocument = new MigraDoc.DocumentObjectModel.Document();

            MigraDoc.DocumentObjectModel.Section lSection = cPPLMain.BuildStandardReportHeader(cDocument, Name, true);
            // Both the default setup and the section the header just created are set to portrait.
            cDocument.DefaultPageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Portrait;
            cDocument.LastSection.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Portrait;

            // An empty paragraph with a blue top border 0.025 inch wide draws a rule between the
            // header and the first pole's table.
            MigraDoc.DocumentObjectModel.Paragraph lParagraph = lSection.AddParagraph("\n");
            lParagraph.Format.Borders.Top.Color = MigraDoc.DocumentObjectModel.Colors.Blue;
            lParagraph.Format.Borders.Top.Width = new MigraDoc.DocumentObjectModel.Unit(0.025, MigraDoc.DocumentObjectModel.UnitType.Inch);
        }
        /// <summary>
        /// Drops direction and keeps only size, so -12.5 becomes 12.5. It is applied to the two
        /// horizontal columns but not to the vertical force.
        /// </summary>
        private double AdjustSign(double pVal) { return Math.Abs(pVal); }
        /// <summary>
        /// Appends one pole to the document: three header rows, a column header, one row per loaded
        /// element in descending height order, and then a centred chart image in a new paragraph.
        /// </summary>
        public override void AddPole(PPLPole pPole, string pPoleName) //called for each pole
        {
            PoleLoadInfo lPoleLoadInfo = cPPLMain.CurrentPoleLoadInfo;
            // This is a new table with four equal columns of 1.625 inches each. The table's font
            // is later overridden per cell by AddRow.
            CreateTable(ReportFont.cPageWidth, 4);

            // A copy is assigned, so the shared SmallFont object is not attached to this table.
            cCurrentTable.Format.Font = SmallFont.Clone();
            cCurrentTable.Borders.Visible = true;

            List<ForceSummary> lForceList = new List<ForceSummary>();
            foreach (PPLElement lChild in pPole.Children)
            {
                // Each direct child is summarized together with its own children under the current
                // load case. The two horizontal axes decide whether the child is listed.
                ForceSummary lFS = lChild.BuildForceSummaryIncludingChildren(lPoleLoadInfo.cLAC, PPLElement.FORCE_SUMMARY_MODE.LOAD);
                // An element whose two horizontal axes are both zero is left out, even if it
                // carries vertical force.
                if (lFS.ForceAxisA != 0 || lFS.ForceAxisB != 0)
                { lForceList.Add(lFS); }
            }
            // Comparing f2 to f1 sorts by descending height: 420, 300 and 360 inches become 420,
            // 360 and 300. List.Sort is not stable, so elements at equal heights may come out in
            // any order.
            lForceList.Sort(
                delegate(ForceSummary f1, ForceSummary f2) { return f2.cHeightOfForceApplicationAboveGLinInches.CompareTo(f1.cHeightOfForceApplicationAboveGLinInches); }
            );

            LoadComponent lLC;

            String lPolePath = cPPLMain.ReportingLoadedPolePath;
                 // Keeps only the file name. If GetFileName throws, the path stays as it was.
                 try { lPolePath = Path.GetFileName(lPolePath); }
                 catch {};
            // Only the wind pressure and its unit label are read from these parameters here.
            ReportItems lReportItems = new ReportItems(lPoleLoadInfo, cPPLMain, lPolePath);

            ReportItems.ReportParameters lParms = lReportItems.cReportParameters;

              // The label sits right-aligned in the first column. The value is given a width of 3,
              // so AddRow merges it across the other three columns, and its yellow background
              // makes it bold.
              CellDefinition[] lLoadCaseRow = {
                                  Cell("LoadCase ", JustifyRight),
                                  Cell(cPPLMain.CurrentPoleLoadInfo.cLAC.cEnvironment.DisplayedName(PPLElement.DISPLAY_NAME_MODE.COMBINED), 3, Yellow, JustifyLeft)
                              }; AddRow(lLoadCaseRow);

                // The pressure is shown with two decimals, so 4 prints as 4.00.
                CellDefinition[] lWindPressureRow = {
                                  Cell("Wind Pressure (" + lParms.Units_Press_Large + ")  ", JustifyRight),
                                  Cell((lParms.Pole_Wind_Pressure).ToString("0.00"), 3, Yellow, JustifyLeft)}; AddRow(lWindPressureRow);

                // The wind angle is in radians. It is shown in degrees ("0.##" turns π/2 into 90),
                // and it is the reference direction for splitting each horizontal force.
                double lAng = cPPLMain.CurrentPoleLoadInfo.cLAC.cWindAngle;
                CellDefinition[] lWindAngleRow = {
                                  Cell("Wind Angle (degrees) ", JustifyRight),
                                  Cell((PPLGridModel.Attribute.RadiansToDegrees(lAng)).ToString("0.##"), 3, Yellow, JustifyLeft)}; AddRow(lWindAngleRow);

                // The metric branch converts heights from inches to metres and forces from pounds
                // to newtons. The other branch shows feet and leaves forces as they are.
                if (PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.METRIC)
                {
                    // The AliceBlue background makes AddRow shade and bold every column header.
                    AddRow(new CellDefinition[]{
                                      Cell("Load Height (M)", Colors.AliceBlue),
                                      Cell("Force Perpendicular to Wind (N)", Colors.AliceBlue),
                                      Cell("Force Parallel to Wind (N)", Colors.AliceBlue),
                                      Cell("Force Vertical (N)", Colors.AliceBlue)});

                    foreach (ForceSummary lFS in lForceList)
                    {
                        // A fresh component carries only the two horizontal axes. Its magnitude
                        // taken at the wind angle fills the parallel column, and at 90 degrees
                        // beyond it fills the perpendicular column.
                        lLC = new LoadComponent();
                        lLC.cForceAxisA = lFS.ForceAxisA;
                        lLC.cForceAxisB = lFS.ForceAxisB;

                        // Values pass to Cell as strings. A numeric string longer than eight
                        // characters is switched to scientific notation, so 123456.78 would print
                        // as 1.23e+5.
                        AddRow(Cell(PPLGridModel.Attribute.InchesToMeters(lFS.cHeightOfForceApplicationAboveGLinInches).ToString("0.##")),
                            Cell(PPLGridModel.Attribute.PoundsToNewtons(AdjustSign(lLC.RelativeMagnitude(lAng + Math.PI / 2))).ToString("0.##")),
                            Cell(PPLGridModel.Attribute.PoundsToNewtons(AdjustSign(lLC.RelativeMagnitude(lAng))).ToString("0.##")),
                            Cell(PPLGridModel.Attribute.PoundsToNewtons(lFS.ForceVertical).ToString("0.##"))
                            );
                    }
                                 }
                else
                {
                    AddRow(new CellDefinition[]{
                                      Cell("Load Height (ft)", Colors.AliceBlue),
                                      Cell("Force Perpendicular to Wind (lbs)", Colors.AliceBlue),
                                      Cell("Force Parallel to Wind (lbs)", Colors.AliceBlue),
                                      Cell("Force Vertical (lbs)", Colors.AliceBlue)});

                    foreach (ForceSummary lFS in lForceList)
                    {
                        // This is the same split as the metric branch, with heights in feet and
                        // forces left in pounds.
                        lLC = new LoadComponent();
                        lLC.cForceAxisA = lFS.ForceAxisA;
                        lLC.cForceAxisB = lFS.ForceAxisB;

                        AddRow(Cell(PPLGridModel.Attribute.InchesToFeet(lFS.cHeightOfForceApplicationAboveGLinInches).ToString("0.##")),
                            Cell(AdjustSign(lLC.RelativeMagnitude(lAng + Math.PI / 2)).ToString("0.##")),
                            Cell(AdjustSign(lLC.RelativeMagnitude(lAng)).ToString("0.##")),
                            Cell(lFS.ForceVertical.ToString("0.##"))
                            );
                    }
                }
                // Padding of 0.03 inch at the top and bottom applies to every cell in the table.
                cCurrentTable.BottomPadding = MigraDoc.DocumentObjectModel.Unit.FromInch(0.03);
                cCurrentTable.TopPadding = MigraDoc.DocumentObjectModel.Unit.FromInch(0.03);

                // Keeps the first row with up to twenty following rows on one page, then clears
                // cCurrentTable so the next pole starts its own table.
                FinalizeTable();

                // This paragraph becomes the section's last paragraph, and the chart image is
                // added into it further down.
                cDocument.LastSection.AddParagraph("\n");

                // The chart control is only used to render an image and is never shown. The outer
                // finally disposes it.
                ZedGraph.ZedGraphControl lZGC = new ZedGraph.ZedGraphControl();
                
                try
                    {
                        ZedGraph.GraphPane lPane = lZGC.GraphPane;
                        lPane.CurveList.Clear();
                        lPane.Title.Text = "Load Heights";
                        // The X title is blank because every point sits at x = 0. Only height
                        // carries meaning.
                        lPane.XAxis.Title.Text = " ";
                        if (PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.METRIC) { lPane.YAxis.Title.Text = "Height Meters"; }
                        else { lPane.YAxis.Title.Text = "Height Feet"; }

                        // After the scale is restored, both axes are made linear with magnitude 0
                        // and no power-of-ten scaling, so tick labels show plain heights rather
                        // than values scaled by 10^n.
                        lZGC.RestoreScale(lPane);
                        lPane.YAxis.Type = ZedGraph.AxisType.Linear;
                        lPane.YAxis.Scale.Mag = 0;
                        lPane.YAxis.Scale.MagAuto = false;
                        lPane.YAxis.Scale.IsUseTenPower = false;

                        lPane.XAxis.Type = ZedGraph.AxisType.Linear;
                        lPane.XAxis.Scale.Mag = 0;
                        lPane.XAxis.Scale.MagAuto = false;
                        lPane.XAxis.Scale.IsUseTenPower = false;
                        lPane.XAxis.MinorGrid.IsVisible = false;
                        lPane.YAxis.MinorGrid.IsVisible = false;

                        // Each force becomes the point (0, height) in the displayed unit. The
                        // points follow the sorted list from top to bottom.
                        ZedGraph.PointPairList lListAttachmentPoints = new ZedGraph.PointPairList();

                        ZedGraph.PointPair lPairAttachmentPoint;
                        foreach (ForceSummary lFS in lForceList)
                        {
                            if (PPLGridModel.Attribute.UnitsConvention == PPLGridModel.Attribute.UNITS_CONVENTION.METRIC)
                            { lPairAttachmentPoint = new ZedGraph.PointPair(0, PPLGridModel.Attribute.InchesToMeters(lFS.cHeightOfForceApplicationAboveGLinInches)); }
                            else { lPairAttachmentPoint = new ZedGraph.PointPair(0, PPLGridModel.Attribute.InchesToFeet(lFS.cHeightOfForceApplicationAboveGLinInches)); }
                            lListAttachmentPoints.Add(lPairAttachmentPoint);
                        }
                        // The final ground point (0, 0) makes the line run down to ground level
                        // and brings zero into the axis range.
                        lListAttachmentPoints.Add(0, 0);

                        ZedGraph.LineItem lCurve = lPane.AddCurve("Attachment Points", lListAttachmentPoints, System.Drawing.Color.Blue, ZedGraph.SymbolType.Star);
                        lCurve.Line.Width = 2F;

                        // The chart renders at 640 by 500 pixels.
                        lZGC.Width = 1280/2;
                        lZGC.Height = 1000/2;

                        // The scales are recomputed for the new points before the image is taken,
                        // so the axes fit the data.
                        lZGC.AxisChange();
                        Image lImage = lZGC.GetImage();
                        // The chart reaches MigraDoc through a file, which AddImage reads at once as an
                        // image source; the file and the empty one that named it are deleted after.
                        String lTempFileName = Path.GetTempFileName();
                        String lTempFilePath = lTempFileName + ".jpg";
                        lImage.Save(lTempFilePath);
                        // Only the saved file is used from here on, so the in-memory image is
                        // released.
                        lImage.Dispose();

                        try
                        {

                            Double lWidth = 0;
                            Double lHeight = 0;
                            // If reading the saved file back throws, the empty catch below skips
                            // the chart, the pole's table stays in the report, and the temporary
                            // files are still deleted.
                            using (Image lSavedImage = PPL_CorvusImageViewer.CorvusBitmap.FromFile(lTempFilePath))
                            {
                                lWidth = lSavedImage.Width;
                                lHeight = lSavedImage.Height;
                            }
                            MigraDoc.DocumentObjectModel.Section lSection = cDocument.LastSection;
                            MigraDoc.DocumentObjectModel.Paragraph lParagraph = lSection.LastParagraph;
                            // The chart height is three quarters of the page width: 6.5 × 3 / 4 =
                            // 4.875 inches.
                            Double lH = ReportFont.cPageWidth * 3 / 4;

                            // The image source reads files through ImageSharp unless the host set its own.
                            if (ImageSource.ImageSourceImpl == null) { ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>(); }
                            MigraDoc.DocumentObjectModel.Shapes.Image lDocumentImage = lParagraph.AddImage(ImageSource.FromFile(lTempFilePath));
                            lParagraph.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

                            lDocumentImage.Height = new Unit(lH, UnitType.Inch);
                        }
                        catch {}
                        finally { File.Delete(lTempFilePath); File.Delete(lTempFileName); }
                    }
                finally
                    {
                       // The control is disposed whether or not the chart setup threw. Errors from
                       // the chart setup still propagate after this runs.
                       if (lZGC != null) { lZGC.Dispose(); }
                    }

        }
        /// <summary>
        /// Returns the document built so far, which is null before CreateReport and after Reset.
        /// </summary>
        public override MigraDoc.DocumentObjectModel.Document GetReport() { return cDocument; }
        /// <summary>
        /// Per-pole display is not offered. The report is produced only through CreateReport,
        /// AddPole and GetReport.
        /// </summary>
        public override void ShowReport(PPLMain pPPLMain, PPLPole pPole) { throw new NotImplementedException("Report is not REPORT_TYPE.STANDALONE"); }
        /// <summary>
        /// After this, CreateReport must run again before AddPole, because AddPole reads cPPLMain
        /// and cDocument.
        /// </summary>
        public override void Reset() { cPPLMain = null; cDocument = null; }

        #region private functions
        /// <summary>
        /// Negative settings are clamped, so setting -2 stores 0.
        /// </summary>
        int cIndent { get { return (cIndentStore); } set { cIndentStore = Math.Max(0, value); } }
        /// <summary>
        /// Each indent level adds three non-breaking spaces, so level 2 gives six. Being
        /// non-breaking, they are not broken across a line.
        /// </summary>
        private String Indent() { return (new String('\u00A0', cIndentStore * 3)); }
        /// <summary>
        /// Collects in depth-first pre-order, starting with the element itself. It appends to the
        /// caller's list without removing duplicates.
        /// </summary>
        private void GetNotes(PPLElement pElem, List<PPLNotes> pNotes)
        {
            if (pElem is PPLNotes) { pNotes.Add(pElem as PPLNotes); }
            foreach (PPLElement lChild in pElem.Children) { GetNotes(lChild, pNotes); }
        }
        /// <summary>
        /// Turns identifiers into spaced words. Spaces and underscores become spaces, and a space
        /// goes before a capital that follows a non-capital.
        /// </summary>
        private String ScrubLabel(String pLabel)
        {
            // Starting as true prevents a leading space, so "PoleHeight_ft" becomes "Pole Height
            // ft". A run of capitals stays together, so "GPSData" is unchanged, and a digit counts
            // as a non-capital, so "A1B" becomes "A1 B".
            Boolean lPriorUpper = true;
            StringBuilder lStringBuilder = new StringBuilder();

            foreach (Char lChar in pLabel)
            {
                if (lChar == ' ' || lChar == '_') { lStringBuilder.Append(' '); lPriorUpper = true; }
                else if (lChar >= 'A' && lChar <= 'Z')
                {
                    if (!lPriorUpper) { lStringBuilder.Append(' '); }
                    lStringBuilder.Append(lChar);
                    lPriorUpper = true;
                }
                else { lStringBuilder.Append(lChar); lPriorUpper = false; }
            }

            return (lStringBuilder.ToString());
        }
        /// <summary>
        /// Renders the current pole's first photo, rotated according to its .imcl side file, into a
        /// 480 by 480 JPEG in the temp folder. It returns that path, or an empty string when
        /// nothing could be drawn.
        /// </summary>
        private String PoleImage()
        {
            // The name is fixed, so each call replaces the previous output.
            String lOutputPath = Path.GetTempPath() + "OCalc_Pole_Image.jpg";

            //delete existing file to see if a new one is created
            try { PPLMain.FileDelete(lOutputPath); } catch { }

            int lImageIndex = 0;
            int lWidth = 480;
            int lHeight = 480;

            RectangleF lPageSize = new RectangleF(0, 0, lWidth, lHeight);
            PPLPole lPPLPole = cPPLMain.GetPole();
            // With no current pole nothing is drawn, and the result depends only on whether a file
            // already sits at the output path.
            if (lPPLPole != null)
            {
                if (lPPLPole.cImages.cImages.Count > lImageIndex)
                {
                    PPLPole.PoleImageSet.PoleImage lPoleImage = lPPLPole.cImages.cImages[lImageIndex];
                    using (Image lImage = PPL_CorvusImageViewer.CorvusBitmap.FromFile(lPoleImage.cImagePath))
                    {
                        int lIndex = lPoleImage.cImagePath.LastIndexOf('.');
                        // The side file shares the photo's path with its extension replaced, so
                        // pole1.jpg pairs with pole1.imcl.
                        String lImageConfigPath = lPoleImage.cImagePath.Substring(0, lIndex) + ".imcl";

                        if (File.Exists(lImageConfigPath))
                        {
                            try
                            {
                                using (StreamReader lStreamReader = new StreamReader(lImageConfigPath))
                                {
                                    // Only the first line is read. It must split into six or eight
                                    // comma-separated fields, and only the first six are used as
                                    // three points.
                                    String lLine = lStreamReader.ReadLine();
                                    String[] lLineSplit = lLine.Split(',');

                                    if (lLineSplit.Length == 6 || lLineSplit.Length == 8)
                                    {
                                        PointF lOldUpperLeft = new PointF();
                                        PointF lOldUpperRight = new PointF();
                                        PointF lNewUpperLeft = new PointF();

                                        lOldUpperLeft.X = (float)Convert.ToDouble(lLineSplit[0]);
                                        lOldUpperLeft.Y = (float)Convert.ToDouble(lLineSplit[1]);
                                        lOldUpperRight.X = (float)Convert.ToDouble(lLineSplit[2]);
                                        lOldUpperRight.Y = (float)Convert.ToDouble(lLineSplit[3]);
                                        lNewUpperLeft.X = (float)Convert.ToDouble(lLineSplit[4]);
                                        lNewUpperLeft.Y = (float)Convert.ToDouble(lLineSplit[5]);

                                        // Rules are checked in order: a negative old upper-left X
                                        // gives 90 degrees, otherwise a negative old upper-left Y
                                        // gives 180, otherwise a negative new upper-left X gives
                                        // 270. A line starting "-5,10" therefore rotates by 90.
                                        int lRotationAngle = 0;
                                        if (lOldUpperLeft.X < 0) { lRotationAngle = 90; }
                                        else if (lOldUpperLeft.Y < 0) { lRotationAngle = 180; }
                                        else if (lNewUpperLeft.X < 0) { lRotationAngle = 270; }

                                        switch (lRotationAngle)
                                        {
                                            case 90:
                                                lImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                                break;
                                            case 180:
                                                lImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                                break;
                                            case 270:
                                                lImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                        // The photo is stretched to fill the full 480 by 480 square whatever its
                        // shape. If drawing or saving fails, the method returns an empty string,
                        // and the finally block still disposes the bitmap.
                        Bitmap lBitmap = new Bitmap((int)lPageSize.Width, (int)lPageSize.Height);
                        try
                        {
                            try
                            {
                                using (Graphics lGraphics = Graphics.FromImage(lBitmap))
                                {
                                    if (lImage != null)
                                    {
                                        lGraphics.DrawImage(lImage, 0, 0, lWidth, lHeight);
                                        lBitmap.Save(lOutputPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    }
                                }
                            }
                            catch
                            {
                                return (String.Empty);//failed to render image
                            }
                        }
                        finally { if (lBitmap != null) { lBitmap.Dispose(); } }
                    }
                }
                else { return (String.Empty); }
            }
            // Success is judged only by whether the output file exists.
            if (File.Exists(lOutputPath)) { return (lOutputPath); }
            else { return (String.Empty); }
        }
        /// <summary>
        /// Builds a cell from arguments given in any order, each dispatched by its type. An int
        /// sets the width, a string the text, a Color the background, a ParagraphAlignment the
        /// alignment, a Font the font, a FontModifier the style flags, and a TextColor the text
        /// colour. Later arguments of the same type win, and arguments of other types are ignored.
        /// </summary>
        private CellDefinition Cell(params Object[] pParams)
        {
            CellDefinition lDefinition = new CellDefinition(1);

            foreach (Object lObj in pParams)
            {
                if (lObj is int) { lDefinition.cWidthInCells = (int)lObj; }

                else if (lObj is String)
                {
                    Double lVal = 0;
                    String lText = (String)lObj;
                    // Only strings longer than eight characters that parse as numbers are
                    // reformatted. Negatives keep one decimal, so "-123456.7" becomes -1.2e+5,
                    // while positives keep two, so "123456.78" becomes 1.23e+5.
                    if (lText.Length > 8 && Double.TryParse(lText, out lVal))
                    {
                        if (lVal < 0) { lText = lVal.ToString("0.0e+0"); }
                        else { lText = lVal.ToString("0.00e+0"); }
                    }
                    lDefinition.cText = lText;
                }
                else if (lObj is MigraDoc.DocumentObjectModel.Color) { lDefinition.cBackgroundColor = (MigraDoc.DocumentObjectModel.Color)lObj; }
                else if (lObj is MigraDoc.DocumentObjectModel.ParagraphAlignment) { lDefinition.cAllignment = (MigraDoc.DocumentObjectModel.ParagraphAlignment)lObj; }
                else if (lObj is MigraDoc.DocumentObjectModel.Font) { lDefinition.cFont = (MigraDoc.DocumentObjectModel.Font)lObj; }
                else if (lObj is FontModifier)
                {
                    FontModifier lFM = (FontModifier)lObj;
                    lDefinition.cFontBold = lFM.cFontBold;
                    lDefinition.cFontUnderline = lFM.cFontUnderline;
                    lDefinition.cFontItalic = lFM.cFontItalic;
                }
                else if (lObj is TextColor)
                {
                    TextColor lTextColor = (TextColor)lObj;
                    lDefinition.cTextColor = lTextColor.cColor;
                }
            }
            return (lDefinition);
        }
        /// <summary>
        /// Adds the table to the document's last section, with pWidth inches split evenly across
        /// pColumns equal columns.
        /// </summary>
        private void CreateTable(double pWidth, int pColumns)
        {
            cCurrentTable = cDocument.LastSection.AddTable(); //MigraDoc.DocumentObjectModel.Tables.Table

            for (int i = 0; i < pColumns; i++)
            {
                cCurrentTable.AddColumn(new MigraDoc.DocumentObjectModel.Unit(pWidth / pColumns, UnitType.Inch));
            }
        }
        private void FinalizeTable(int pKeepWith = 20)
        {
            // The first row is kept with min(20, rows - 1) rows. A nine-row table gets 8, which
            // holds the whole table on one page. The table needs at least one row here.
            cCurrentTable.Rows[0].KeepWith = Math.Min(pKeepWith, cCurrentTable.Rows.Count - 1);
            cCurrentTable = null;
        }
        /// <summary>
        /// Fills one row. Each definition writes into the cell at a running index that advances by
        /// its width, so widths of 1 and 3 use cells 0 and 1, with cell 1 merged right by 2. The
        /// widths must not add up to more than the table's column count.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Tables.Table AddRow(params CellDefinition[] pItems)
        {
            int lColumns = 0;
            foreach (CellDefinition lDefinition in pItems)
            {
                lColumns += lDefinition.cWidthInCells;
            }

            cCurrentRow = cCurrentTable.AddRow(); //MigraDoc.DocumentObjectModel.Tables.Row

            int lCount = 0;
            foreach (CellDefinition lDefinition in pItems)
            {
                if (lDefinition.cWidthInCells > 1)
                {
                    cCurrentRow.Cells[lCount].MergeRight = lDefinition.cWidthInCells - 1;
                }

                MigraDoc.DocumentObjectModel.Paragraph lParagraph = cCurrentRow.Cells[lCount].AddParagraph();
                MigraDoc.DocumentObjectModel.FormattedText lFormattedText = lParagraph.AddFormattedText(lDefinition.cText);
                lFormattedText.Bold = lDefinition.cFontBold;
                lFormattedText.Italic = lDefinition.cFontItalic;

                if (lDefinition.cFontUnderline) { lFormattedText.Underline = MigraDoc.DocumentObjectModel.Underline.Single; }
                // The cell text takes its size and name from the definition's font, which defaults
                // to 10 pt, rather than from the table's font.
                lFormattedText.Font.Size = lDefinition.cFont.Size;
                lFormattedText.Font.Name = lDefinition.cFont.Name;
                // A shaded cell is always bold, whatever its FontModifier says.
                if (lDefinition.cBackgroundColor != Colors.White)
                {
                    cCurrentRow.Cells[lCount].Shading.Color = lDefinition.cBackgroundColor;
                    lFormattedText.Bold = true;
                }
                // The underline ends as Single only when the definition asks for it. Otherwise it
                // is set to None.
                if (lDefinition.cFontUnderline)
                {
                    lFormattedText.Underline = MigraDoc.DocumentObjectModel.Underline.Single;
                }
                else { lFormattedText.Underline = MigraDoc.DocumentObjectModel.Underline.None; }
                lFormattedText.Color = lDefinition.cTextColor;
                cCurrentRow.Cells[lCount].Format.Alignment = lDefinition.cAllignment;
                lCount = lCount + lDefinition.cWidthInCells;
            }
            return (cCurrentTable);
        }
        /// <summary>
        /// Thresholds are checked in ascending order with strict less-than. With tolerances 0.5,
        /// 0.8 and 1.0, a value of 0.7 is Goldenrod and 1.0 is DarkRed.
        /// </summary>
        private TextColor GetColorFromValueAndTolerance(Double pValue, Double pToleranceGreen, Double pToleranceYellow, Double pToleranceOrange)
        {
            if (pValue < pToleranceGreen) { return (new TextColor(Colors.DarkGreen)); }
            if (pValue < pToleranceYellow) { return (new TextColor(Colors.Goldenrod)); }
            if (pValue < pToleranceOrange) { return (new TextColor(Colors.DarkOrange)); }
            return (new TextColor(Colors.DarkRed));
        }

        /// <summary>
        /// Returns the text unchanged if it is narrower than the cell. Otherwise it drops
        /// characters from the end and appends three bullets until the measured width plus 0.15
        /// inch is less than the cell width.
        /// </summary>
        private String AddEllipses(String sInputString, MigraDoc.DocumentObjectModel.Font textFont, Double cellWidth)
        {
            String sOutputString = String.Empty;
            // The tiny measuring context exists only to measure text in this font. Nothing is
            // drawn on it.
            MigraDoc.DocumentObjectModel.TextMeasurement textMeasurement = new MigraDoc.DocumentObjectModel.TextMeasurement(PdfSharpCore.Drawing.XGraphics.CreateMeasureContext(new PdfSharpCore.Drawing.XSize(1, 1), PdfSharpCore.Drawing.XGraphicsUnit.Point, PdfSharpCore.Drawing.XPageDirection.Downwards), textFont);
            PdfSharpCore.Drawing.XSize lSize = textMeasurement.MeasureString(sInputString, UnitType.Inch);
            if (cellWidth <= lSize.Width)
            {
                Int32 nStringLength = sInputString.Length;

                // The first candidate is the whole string plus bullets. If even the bare bullets
                // don't fit, the loop ends on them and they are what gets returned.
                for (Int32 i = nStringLength; i >= 0; i--)
                {
                    sOutputString = sInputString.Substring(0, i);
                    for (Int32 j = 0; j < 3; j++) { sOutputString += '•'; }
                    lSize = textMeasurement.MeasureString(sOutputString, UnitType.Inch);
                    if (lSize.Width + .15 < cellWidth)
                    {
                        return (sOutputString);
                    }
                }
            }
            if (sOutputString != String.Empty) { return (sOutputString); }
            return (sInputString);
        }
        /// <summary>
        /// Sets the document's Normal style to the report font at 10 points.
        /// </summary>
        private void SetDocumentStyles() //Application-wide document style
        {
            Style lStyle = cDocument.Styles["Normal"];
            lStyle.Font.Name = ReportFont.cFontName;
            lStyle.Font.Size = new MigraDoc.DocumentObjectModel.Unit(10, UnitType.Point);
        }
        private String ScrubOwner(String pInput)
        {
            // The test uses an upper-cased, trimmed copy, so " <Und> " yields an empty string. Any
            // other input comes back exactly as given, untrimmed.
            String lInput = pInput.ToUpper().Trim();
            if (lInput.StartsWith("<") && lInput.EndsWith(">") && lInput.Contains("UND")) { return (String.Empty); }
            return (pInput);
        }
        /// <summary>
        /// One cell's content and formatting as read by AddRow. By default it is one column wide,
        /// 10 pt black text on a White background, and White means no shading or forced bold.
        /// </summary>
        private class CellDefinition
        {
            public String cText = String.Empty;
            public Boolean cFontBold = false;
            public Boolean cFontUnderline = false;
            public Boolean cFontItalic = false;
            public int cWidthInCells = 1;
            public MigraDoc.DocumentObjectModel.Font cFont = new MigraDoc.DocumentObjectModel.Font(ReportFont.cFontName, MigraDoc.DocumentObjectModel.Unit.FromPoint(10));
            public MigraDoc.DocumentObjectModel.Color cTextColor = MigraDoc.DocumentObjectModel.Colors.Black;
            public MigraDoc.DocumentObjectModel.Color cBackgroundColor = MigraDoc.DocumentObjectModel.Colors.White;
            /// <summary>
            /// When Cell is given no alignment, this keeps the enum's default value.
            /// </summary>
            public ParagraphAlignment cAllignment;

            public CellDefinition(int pWidthInCells) { cWidthInCells = pWidthInCells; }
        }

        /// <summary>
        /// Bundles the three style flags, which Cell copies into a CellDefinition.
        /// </summary>
        private class FontModifier
        {
            public Boolean cFontBold;
            public Boolean cFontUnderline;
            public Boolean cFontItalic;

            public FontModifier(Boolean pFontBold, Boolean pFontUnderline, Boolean pFontItalic)
            {
                cFontBold = pFontBold;
                cFontUnderline = pFontUnderline;
                cFontItalic = pFontItalic;
            }
        }
        /// <summary>
        /// Wraps a colour so that Cell can tell a text colour from a background colour, since both
        /// are MigraDoc Color values.
        /// </summary>
        private class TextColor
        {
            public MigraDoc.DocumentObjectModel.Color cColor = MigraDoc.DocumentObjectModel.Colors.Black;

            public TextColor(MigraDoc.DocumentObjectModel.Color pColor) { cColor = pColor; }
        }
        #endregion private functions

    }
}
