/*
 * Downloads one remote file over FTP on a background thread, optionally resuming at a byte offset,
 * while the caller polls the public properties for progress and outcome. StartTransfering stops
 * any earlier transfer, resets every property and starts Download, which asks the server for the
 * file size and then copies the response stream into the local file chunk by chunk. A failure ends
 * up as a Status text instead of an exception. CreateRequest records each request it builds in
 * m_Request, so StopTransfering can abort the one in flight before it aborts the thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace MPhoto.Utilities
{
    public class FTPAgent
    {
        #region Consts

        /// <summary>
        /// Size of each read from the server; BytesCompleted grows by at most this much per step.
        /// </summary>
        private const int CFG_BUFFER_SIZE = 8192;

        #endregion

        #region Members

        private FTPSettings m_Settings;
        private Thread m_TransferThread;
        /// <summary>
        /// Volatile because the transfer thread sets it and StopTransfering reads it on the
        /// caller's thread; it holds the latest request, either the size query or the download.
        /// </summary>
        private volatile FtpWebRequest m_Request;

        // Written last by the transfer thread, so that a reader who sees it false sees the outcome too
        private volatile bool m_IsRunning = false;

        #endregion

        #region Properties

        public bool IsRunning { get { return m_IsRunning; } }
        /// <summary>
        /// True only when the whole response stream was copied without an exception.
        /// </summary>
        public bool Completed { get; private set; }
        /// <summary>
        /// Empty unless the run failed; then it holds the server's status line or the exception
        /// message.
        /// </summary>
        public string Status { get; private set; }
        /// <summary>
        /// Counts only the bytes written in this run, starting at the offset, not the bytes already
        /// in the file.
        /// </summary>
        public ulong BytesCompleted { get; private set; }
        public ulong FileSize { get; private set; }
        public DateTime TimeTransferStarted { get; private set; }

        #endregion

        #region Operations

        public FTPAgent(FTPSettings Settings)
        {
            m_Settings = Settings;
            Status = string.Empty;
        }

        public void StartTransfering(string RemoteFile, string LocalFile, long Offset, bool EnableSsl, bool UseBinary)
        {
            // Stopping first means no two transfer threads ever write the same properties.
            StopTransfering();

            Completed = false;
            Status = string.Empty;
            BytesCompleted = 0;
            FileSize = 0;
            TimeTransferStarted = DateTime.Now;
            // Set before the thread starts, so IsRunning is already true when this method returns,
            // even if Download has not begun.
            m_IsRunning = true;

            m_TransferThread = new Thread(() => Download(RemoteFile, LocalFile, Offset, EnableSsl, UseBinary));
            // A background thread does not keep the process alive if the transfer is still running
            // when the application exits.
            m_TransferThread.IsBackground = true;
            m_TransferThread.Start();
        }

        public void StopTransfering()
        {
            // Does nothing if no transfer was started or the last one already finished.
            if ((m_TransferThread != null) && (m_TransferThread.IsAlive))
            {
                // Aborting the request frees a thread that waits on a stalled server
                if (m_Request != null)
                {
                    m_Request.Abort();
                }
                // The abort reaches Download's catch, which records the message, and its finally,
                // which clears m_IsRunning. Join waits for both before a new start resets the
                // state.
                m_TransferThread.Abort();
                m_TransferThread.Join();
            }
        }

        /// <summary>
        /// For example, 512 of 2048 gives 25. An unknown size (0) gives 0 instead of dividing by
        /// zero.
        /// </summary>
        public static float RawToPercentage(ulong Raw, ulong Total)
        {
            if (Total == 0)
            {
                return 0;
            }

            return (Raw * 100f) / Total;
        }

        private void Download(string RemoteFile, string LocalFile, long Offset, bool EnableSsl, bool UseBinary)
        {
            try
            {
                // Asked first, so pollers can show a total while the download runs; it is 0 if the
                // server gave none.
                FileSize = GetRemoteFileSize(RemoteFile, EnableSsl, UseBinary);

                Directory.CreateDirectory(Path.GetDirectoryName(LocalFile));

                FtpWebRequest Request = CreateRequest(RemoteFile, WebRequestMethods.Ftp.DownloadFile, EnableSsl, UseBinary);
                // Makes the server start sending at Offset, so only the missing tail of the file
                // is fetched.
                Request.ContentOffset = Offset;
                using (WebResponse Response = Request.GetResponse())
                using (Stream Source = Response.GetResponseStream())
                using (FileStream Target = new FileStream(LocalFile, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // Cuts off any bytes past Offset left by an earlier attempt, so no stale tail
                    // remains; an offset of 0 empties an existing file.
                    Target.SetLength(Offset);
                    Target.Seek(Offset, SeekOrigin.Begin);

                    byte[] Buffer = new byte[CFG_BUFFER_SIZE];
                    int Read;
                    while ((Read = Source.Read(Buffer, 0, Buffer.Length)) > 0)
                    {
                        Target.Write(Buffer, 0, Read);
                        // Updated after each chunk so a poller sees steady progress.
                        BytesCompleted += (ulong)Read;
                    }
                }

                Completed = true;
            }
            catch (Exception e)
            {
                // Show the server's own answer where there is one
                FtpWebResponse Response = (e is WebException) ? ((WebException)e).Response as FtpWebResponse : null;
                // For example, "550 No such file or directory." for a missing file; Trim drops the
                // line break that ends the server's reply.
                Status = (Response != null) ? Response.StatusDescription.Trim() : e.Message;
            }
            finally
            {
                // In finally, and written after Completed or Status, so a reader who sees false
                // also sees the outcome.
                m_IsRunning = false;
            }
        }

        private ulong GetRemoteFileSize(string RemoteFile, bool EnableSsl, bool UseBinary)
        {
            try
            {
                FtpWebRequest Request = CreateRequest(RemoteFile, WebRequestMethods.Ftp.GetFileSize, EnableSsl, UseBinary);
                using (WebResponse Response = Request.GetResponse())
                {
                    // ContentLength is -1 when unknown; Math.Max turns that into 0 before the
                    // cast, which would otherwise wrap to a huge value.
                    return (ulong)Math.Max(0, Response.ContentLength);
                }
            }
            catch (WebException)
            {
                // Some servers refuse SIZE; the size stays unknown (0) and the download goes on
                return 0;
            }
        }

        private FtpWebRequest CreateRequest(string RemoteFile, string Method, bool EnableSsl, bool UseBinary)
        {
            Uri Address = new UriBuilder(Uri.UriSchemeFtp, m_Settings.Server, m_Settings.Port, RemoteFile).Uri;
            FtpWebRequest Request = (FtpWebRequest)WebRequest.Create(Address);
            // Each new request replaces the one that StopTransfering would abort.
            m_Request = Request;
            Request.Method = Method;
            Request.Credentials = new NetworkCredential(m_Settings.UserName, m_Settings.Password);
            Request.EnableSsl = EnableSsl;
            Request.UseBinary = UseBinary;
            return Request;
        }

        #endregion
    }
}
