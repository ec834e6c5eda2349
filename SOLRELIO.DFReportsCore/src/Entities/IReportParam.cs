/*
 * Read-only contract shared by report parameters: position, name, label, description, value and
 * two string forms.
 */
namespace SOLRELIO.DFReportsCore.Entities
{
    public interface IReportParam
    {
        int Index { get; }

        string Name { get; }

        string Label { get; }

        string Description { get; }

        object Value { get; }

        string ToNameValueString();

        string ToStringInvariant();
    }
}
