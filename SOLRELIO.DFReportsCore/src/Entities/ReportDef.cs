/*
 * Carries one report definition: identity, title, typed parameters and SQL command, settable only
 * inside this assembly.
 */
namespace SOLRELIO.DFReportsCore.Entities;

public class ReportDef
{
    public string Id { get; internal set; } = "";
    public string Name { get; internal set; } = "";
    public string Title { get; internal set; } = "";
    public IReportParam[] Parameters { get; internal set; } = [];
    public string SqlCommand { get; internal set; } = "";
}
