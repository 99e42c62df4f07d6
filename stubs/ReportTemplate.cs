// Stand-in for the host program's library PPL_Lib: the base class that the host loads report plug-ins through.
using System;
using System.Collections.Generic;
using System.IO;
using MigraDocCore.DocumentObjectModel;

namespace PPL_Lib
{
    public enum REPORT_TYPE { STANDALONE }

    public abstract class ReportTemplate
    {
        /// <summary>
        /// Set by the host to hide the report from its menus.
        /// </summary>
        public bool Filtered { get; set; }

        public abstract int SubtypesCount { get; }
        public abstract REPORT_TYPE Type { get; }
        public abstract String Name { get; }
        public abstract String Description { get; }

        public abstract bool IsApplicable(PPLMain pPPLMain, PPLPole pPole);
        public abstract bool IsApplicableForType(PPLMain.POLE_TYPE pType);
        public abstract void CreateReport(PPLMain pPPLMain, List<FileInfo> pSelectedFiles);
        public abstract void AddPole(PPLPole pPole, String pPoleName);
        public abstract Document GetReport();
        public abstract void ShowReport(PPLMain pPPLMain, PPLPole pPole);
        public abstract void Reset();
    }
}
