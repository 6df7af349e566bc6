/*
 * Holds the FTP server address, port and login that FTPAgent puts into every request.
 */
namespace MPhoto.Utilities
{
    public class FTPSettings
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int NumOfThreads { get; set; }
    }
}
