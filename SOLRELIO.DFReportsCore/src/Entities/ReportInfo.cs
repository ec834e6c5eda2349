/*
 * Describes one entry of the report list. It is either valid, with an id, name and title, or built
 * from an exception and marked invalid, with name and title repeating the id and the exception
 * text as its description.
 */
namespace SOLRELIO.DFReportsCore.Entities;

public class ReportInfo
{
    public string Id
    {
        get;
        init;
    }

    public string? Name
    {
        get;
        init;
    }

    public string Title
    {
        get;
        init;
    }

    public string Description
    {
        get;
        init;
    }

    public bool IsValid
    {
        get;
        init;
    }

    public ReportInfo(string id, string name, string title)
    {
        Id = id;
        Name = name;
        Title = title;
        Description = string.Empty;
        IsValid = true;
    }

    public ReportInfo(string id, Exception ex)
    {
        Id = id;
        Name = id;
        Title = id;
        Description = ex.ToString();
        IsValid = false;
    }

    /// <summary>
    /// List controls display the title.
    /// </summary>
    public override string ToString()
    {
        return Title;
    }
}
