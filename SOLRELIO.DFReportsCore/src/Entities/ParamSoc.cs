namespace SOLRELIO.DFReportsCore.Entities;

/// <summary>
/// Paramètres société.
/// </summary>
public class ParamSoc
{
    /// <summary>
    /// Numéro de série du logiciel.
    /// </summary>
    public int NumSerie { get; internal set; }

    /// <summary>
    /// Modules installés.
    /// </summary>
    public string Modules { get; internal set; } = "";

    /// <summary>
    /// Nombre de décimales à la saisie du prix d'une quantité.
    /// </summary>
    public int NombreDecimalesPU { get; internal set; }

    /// <summary>
    /// Nombre de décimales à la saisie des quantités.
    /// </summary>
    public int NumbreDecimalesQu { get; internal set; }

    /// <summary>
    /// Nombre de décimales des montants en devise de référence.
    /// </summary>
    public int NombreDecimalesDeviseReference { get; internal set; }

    /// <summary>
    /// Nom abrégé de l'entreprise.
    /// </summary>
    public string Name { get; internal set; } = "";

    /// <summary>
    /// Nom complet de l'entreprise.
    /// </summary>
    public string FullName { get; internal set; } = "";

    /// <summary>
    /// Chemin d'accès vers le dossier des états du logiciel de facturation.
    /// </summary>
    public string DFReportPath { get; internal set; } = "";
}
