/*
 * Manages a DFReports folder under the user's temp path, where generated files get timestamped
 * names. It also opens a file or URI through the shell and copies a file into another folder
 * without overwriting. GetUniqueFilePathName combines EnsureTmpDir with a timestamped name, so the
 * folder exists before anything is written there.
 */
using System.Diagnostics;
using System.IO;

namespace SOLRELIO.DFReportsCore.DAL;

public static class FileHelper
{
    public static string EnsureTmpDir()
    {
        var tmpDir = Path.Combine(Path.GetTempPath(), "DFReports");
        if(!Directory.Exists(tmpDir)) Directory.CreateDirectory(tmpDir);
        return tmpDir;
    }
    
    public static string GetUniqueFileName(string baseName, string extension)
    {
        // The extension is given without its dot. The stamp has one-second precision, so two calls
        // with the same base name in the same second return the same name.
        return $"{baseName}_{DateTime.Now:yyMMddHHmmss}.{extension}";
    }

    public static string GetUniqueFilePathName(string baseName, string extension)
    {
        return Path.Combine(EnsureTmpDir(), GetUniqueFileName(baseName, extension));
    }
    
    public static void ShellUri(string uri)
    {
        using var prc = new Process
        {
            EnableRaisingEvents = false,
            StartInfo = { FileName = uri, UseShellExecute = true }
        };
        prc.Start();
    }

    public static void ClearTempFiles()
    {
        var tmpDir = EnsureTmpDir();
        var files = Directory.GetFiles(tmpDir);
        foreach (var file in files)
        {
            try
            {
                // Files still open elsewhere fail to delete and are skipped silently, which leaves
                // them for a later call.
                File.Delete(file);
            }
            catch (Exception)
            {
            }
        }
    }

    public static void CopyFile(string fileName, string outputDir)
    {
        var baseName = Path.GetFileNameWithoutExtension(fileName);
        var extension = Path.GetExtension(fileName);
        var outFile = baseName + extension;
        var destination = Path.Combine(outputDir, outFile);

        // Numbering starts at 2: if report.pdf exists, the copy becomes report copie(2).pdf, then
        // report copie(3).pdf and so on.
        var nb = 1;
        while (File.Exists(destination))
        {
            nb += 1;
            outFile = $"{baseName} copie({nb}){extension}";
            destination = Path.Combine(outputDir, outFile);
        }

        File.Copy(fileName, destination);
    }
}
