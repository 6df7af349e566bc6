using System.IO;
using System.Windows.Forms;

namespace MPhoto.Files
{
    public static class FileSupport
    {
        // The main application may start us from any folder; downloads and the installer's run belong beside the program
        public static void ResolveWorkingDir()
        {
            // This changes the current folder for the whole process, for all threads and for later
            // relative paths.
            Directory.SetCurrentDirectory(Application.StartupPath);
        }
    }
}
