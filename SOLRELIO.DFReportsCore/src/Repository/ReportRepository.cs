/*
 * Backs the report screens. It lists reports from the company's report folder, loads one
 * definition, builds a report file from it, and hands files to the shell or another folder.
 * GetList and GetReportDef turn any failure into an ApplicationException naming the entity and
 * keep the cause; the other methods let exceptions pass through unchanged.
 */
using SOLRELIO.DFReportsCore.DAL;
using SOLRELIO.DFReportsCore.Entities;
using SOLRELIO.DFReportsCore.Interfaces;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Repository;

public class ReportRepository(IParamSocRepository paramSocRepo) : IReportRepository
{
    private readonly IParamSocRepository _paramSocRepo = paramSocRepo;

    // Méthodes -------------------------------------------------------------------------------------------------------

    public IList<ReportInfo> GetList()
    {
        try
        {
            // Company parameters are read again on every call, so each listing queries the
            // registry and the database before ReportDefDao.GetList receives the folder path.
            var paramSoc = _paramSocRepo.Get();
            return ReportDefDao.GetList(paramSoc.DFReportPath);
        }
        catch (Exception ex)
        {
            throw new ApplicationException(string.Format(Resources.ErrOpenEntity, Resources.ReportList), ex);
        }
    }

    public ReportDef GetReportDef(string file)
    {
        try
        {
            return ReportDefDao.GetReportDef(file);
        }
        catch (Exception ex)
        {
            throw new ApplicationException(string.Format(Resources.ErrOpenEntity, Resources.Report), ex);
        }
    }

    public string GetUniqueFilePathName(string baseName, string extension)
    {
        return FileHelper.GetUniqueFilePathName(baseName, extension);
    }

    public void BuildReport(ReportDef reportDef, string fileName, string connectionString)
    {
        // The builder also receives the company parameters; the connection string comes from the
        // caller, not from the context used by the parameter repository.
        var paramSoc = _paramSocRepo.Get();
        var reportBuilder = new ReportBuilder
        {
            ParamSoc = paramSoc,
            Title = reportDef.Title,
            Parameters = reportDef.Parameters,
            SqlCommand = reportDef.SqlCommand
        };
        reportBuilder.Execute(connectionString, fileName);
    }

    public void ShellUri(string uri)
    {
        FileHelper.ShellUri(uri);
    }

    public void CopyToSpooler(string fileName, string outputDir)
    {
        // An existing file of the same name is kept, and the copy gets a numbered name instead.
        FileHelper.CopyFile(fileName, outputDir);
    }
}
