// Substitut du registre Windows (stand-in), compilé seulement hors Windows.
// Le registre est un arbre de dossiers dont la racine est nommée par la variable
// d'environnement REGISTRY_ROOT : HKEY_CURRENT_USER en est le sous-dossier de ce nom,
// chaque clé un sous-dossier et chaque valeur texte un fichier portant le nom de la valeur.
namespace Microsoft.Win32;

internal static class Registry
{
    /// <summary>
    /// Relue à chaque appel ; sans REGISTRY_ROOT, la clé ne mène nulle part.
    /// </summary>
    public static RegistryKey CurrentUser
    {
        get
        {
            var root = Environment.GetEnvironmentVariable("REGISTRY_ROOT");
            return new RegistryKey(string.IsNullOrEmpty(root) ? null : Path.Combine(root, "HKEY_CURRENT_USER"));
        }
    }
}

internal sealed class RegistryKey(string? folder) : IDisposable
{
    private readonly string? _folder = folder;

    /// <summary>
    /// Les parties du chemin sont séparées par '\' ; une clé absente donne null.
    /// </summary>
    public RegistryKey? OpenSubKey(string name)
    {
        if (_folder == null) return null;
        var parts = name.Split('\\', StringSplitOptions.RemoveEmptyEntries);
        var folder = Path.Combine([_folder, .. parts]);
        return Directory.Exists(folder) ? new RegistryKey(folder) : null;
    }

    /// <summary>
    /// Le texte du fichier, sans le saut de ligne final ; une valeur absente donne null.
    /// </summary>
    public object? GetValue(string name)
    {
        if (_folder == null) return null;
        var file = Path.Combine(_folder, name);
        return File.Exists(file) ? File.ReadAllText(file).TrimEnd('\r', '\n') : null;
    }

    public string[] GetValueNames()
    {
        if (_folder == null || !Directory.Exists(_folder)) return [];
        return Directory.GetFiles(_folder).Select(Path.GetFileName).OfType<string>().ToArray();
    }

    /// <summary>
    /// Rien à libérer : la clé n'est qu'un dossier.
    /// </summary>
    public void Dispose() { }
}
