/*
 * Returns the current user's desktop path and copies a file block by block, reporting progress to
 * subscribers, who can stop the copy partway.
 */
using System;
using System.IO;

namespace RALLAZO
{
    public class FileManagement
    {
        public static string GetDesktopDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        /// <summary>
        /// Copies a file in blocks and raises OnProgressChanged after each block with the percentage
        /// done and the bytes copied; the last block gives 100. A handler that sets Cancel stops the
        /// copy.
        /// </summary>
        public class FileCopyProgress
        {
            /// <summary>
            /// Cancel is passed by ref, so a handler that sets it to true changes the copy loop's
            /// own flag.
            /// </summary>
            public delegate void ProgressChangeDelegate(double Persentage, double size, ref bool Cancel);
            public event ProgressChangeDelegate OnProgressChanged;
            private string source;
            private string destination;

            public FileCopyProgress(string source, string destination)
            {
                this.source = source;
                this.destination = destination;
            }

            public void Copy()
            {
                byte[] buffer = new byte[1024 * 1024];
                bool cancel = false;
                // FileMode.Create overwrites an existing destination, so a cancelled copy leaves a
                // shortened file behind.
                using (FileStream source_stream = new FileStream(source, FileMode.Open, FileAccess.Read))
                using (FileStream destination_stream = new FileStream(destination, FileMode.Create, FileAccess.Write))
                {
                    long length = source_stream.Length;
                    long copied = 0;
                    int read;
                    // The flag is checked before each read, so a cancel stops the loop only after
                    // the current block has been written.
                    while (!cancel && (read = source_stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        destination_stream.Write(buffer, 0, read);
                        copied += read;
                        // For a 3 MiB source, the first 1 MiB block reports 1048576 * 100 /
                        // 3145728 = 33.33. An empty source never enters the loop, so no event is
                        // raised.
                        OnProgressChanged?.Invoke(copied * 100.0 / length, copied, ref cancel);
                    }
                }
            }
        }
    }
}
