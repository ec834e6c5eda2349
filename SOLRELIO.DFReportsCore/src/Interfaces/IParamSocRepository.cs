/*
 * Contract for a source that supplies a single ParamSoc entity.
 */
using SOLRELIO.DFReportsCore.Entities;

namespace SOLRELIO.DFReportsCore.Interfaces
{
    public interface IParamSocRepository
    {
        ParamSoc Get();
    }
}
