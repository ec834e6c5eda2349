/*
 * Provides company parameters through IParamSocRepository by passing the injected context's
 * dossier name and connection string to ParamSocDao. Any failure, whether from the registry or
 * SQL, is rethrown as an ApplicationException that keeps the cause as its inner exception.
 */
using SOLRELIO.DFReportsCore.DAL;
using SOLRELIO.DFReportsCore.Entities;
using SOLRELIO.DFReportsCore.Interfaces;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Repository;

public class ParamSocRepository(IDfrContext context) : IParamSocRepository
{
    private readonly IDfrContext _context = context;

    // Méthodes -------------------------------------------------------------------------------------------------------

    public ParamSoc Get()
    {
        try
        {
            return ParamSocDao.Get(_context.RegName, _context.ConnectionString);
        }
        catch (Exception ex)
        {
            throw new ApplicationException(string.Format(Resources.ErrOpenEntity, Resources.ParamSoc), ex);
        }
    }
}
