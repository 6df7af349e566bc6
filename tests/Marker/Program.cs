// Test data: stands for the update installer and for the main application. It leaves "<its own file name>.ran"
// in the folder it was started in, so a test can see that it ran, as what, and where.
using System.IO;
using System.Reflection;

internal static class Program
{
    private static void Main()
    {
        // Named after the copy's own file, so Setup.exe leaves Setup.exe.ran and MainApp.exe
        // leaves MainApp.exe.ran, in the current folder.
        File.WriteAllText(Path.GetFileName(Assembly.GetEntryAssembly().Location) + ".ran", string.Empty);
    }
}
