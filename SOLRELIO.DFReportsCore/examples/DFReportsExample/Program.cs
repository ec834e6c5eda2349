// Exemple : un programme hôte enregistre la bibliothèque, ouvre un dossier et produit
// chaque état valide en classeur .xlsx.
// dotnet run --project SOLRELIO.DFReportsCore/examples/DFReportsExample -- <dossier> <utilisateur> <mot de passe>
using Microsoft.Extensions.DependencyInjection;
using SOLRELIO.DFReportsCore;
using SOLRELIO.DFReportsCore.Interfaces;

if (args.Length < 3)
{
    Console.Error.WriteLine("Usage : DFReportsExample <dossier> <utilisateur> <mot de passe>");
    return 1;
}

try
{
    using var services = new ServiceCollection().UseDFReports().BuildServiceProvider();
    var context = services.GetRequiredService<IDfrContext>();
    Console.WriteLine("Dossiers : " + string.Join(", ", context.GetDossiersRegNames()));
    if (!context.Login(args[0], args[1], args[2]))
    {
        Console.Error.WriteLine($"Connexion refusée : utilisateur ou mot de passe incorrect pour le dossier « {args[0]} ».");
        return 2;
    }

    var reports = services.GetRequiredService<IReportRepository>();
    foreach (var info in reports.GetList())
    {
        if (!info.IsValid)
        {
            Console.Error.WriteLine($"État « {info.Title} » non valide : {info.Description}");
            continue;
        }
        var reportDef = reports.GetReportDef(info.Id);
        var fileName = reports.GetUniqueFilePathName(reportDef.Name, "xlsx");
        reports.BuildReport(reportDef, fileName, context.ConnectionString);
        Console.WriteLine(fileName);
    }
    return 0;
}
catch (Exception ex)
{
    for (var e = ex; e != null; e = e.InnerException) Console.Error.WriteLine(e.Message);
    return 2;
}
