/*
 * Reports a file's length. Non-virtual files are measured live through FileInfo on the
 * long-path-prefixed full path, and any failure, such as a missing file, gives 0. Virtual files
 * report their stored Size, and the file argument must not be null because it is dereferenced.
 */
using System.IO;
using MelsaRa.Shared.Lib.Base.FileEx;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractFileInfo
    {
        public long Length { get; }

        public AbstractFileInfo(AbstractFile file)
        {
            if (!file.IsVirtual)
            {
                try
                {
                    FileInfo fileInfo = new (FileOps.PrependMaxPathPrefix(file.FullPath));
                    Length = fileInfo.Length;
                }
                catch
                {
                    Length = 0;
                }
            }
            else
            {
                Length = file.Size;
            }
        }
    }
}
