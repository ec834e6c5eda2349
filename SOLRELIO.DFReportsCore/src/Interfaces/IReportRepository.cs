/*
 * Report operations contract: list and load definitions, pick a unique output path, build a report
 * with a connection string, open a URI, and copy a file elsewhere.
 */
using SOLRELIO.DFReportsCore.Entities;
using System.Collections.Generic;

namespace SOLRELIO.DFReportsCore.Interfaces
{
    public interface IReportRepository
    {
        IList<ReportInfo> GetList();

        ReportDef GetReportDef(string file);

        string GetUniqueFilePathName(string baseName, string extension);

        void BuildReport(ReportDef reportDef, string fileName, string connectionString);

        void ShellUri(string uri);

        void CopyToSpooler(string fileName, string outputDir);
    }
}
