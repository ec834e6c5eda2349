namespace SOLRELIO.DFReportsCore.Entities;

public abstract partial class ReportParam<T>
{
    // Constructeur ---------------------------------------------------------------------------------------------------
    protected ReportParam(int index, string name, string label, string description)
    {
        Index = index;
        Name = name;
        Label = label;
        Description = description;
    }
}
