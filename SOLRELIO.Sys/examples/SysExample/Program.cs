// Exemple : montant en toutes lettres, évaluation d'une expression et contrôle d'un EAN-13.
// dotnet run --project SOLRELIO.Sys/examples/SysExample -- 1973.45 "round(10/3, 2) + 1" 400638133393
using System.Globalization;
using SOLRELIO.Sys;
using SOLRELIO.Sys.Expressions;
using SOLRELIO.Sys.Special;

if (args.Length < 3)
{
    Console.Error.WriteLine("Usage : SysExample <montant> <expression> <ean13>");
    return 1;
}

var money = new MoneyLiteral { CurSubRank = 2, CurUnit = "euro", CurUnits = "euros", CurSubUnit = "cent", CurSubUnits = "cents" };
Console.WriteLine(money.ToLiteral(decimal.Parse(args[0], CultureInfo.InvariantCulture)));

Console.WriteLine(new InfixSolver().Eval(args[1])?.ToString(CultureInfo.InvariantCulture) ?? "null");

Console.WriteLine(Ean13.TryParse(args[2], out var ean) ? $"EAN-13 valide : {ean}" : $"EAN-13 invalide : {args[2]}");
return 0;
