/*
 * Enumerates a folder's entries one at a time as AbstractFile objects, from either the live file
 * system or a loaded analysis. Find picks the source from the parent's root volume and creates the
 * underlying enumerator on the first call. Repeated Find calls then continue the same enumeration
 * until it returns null. Dispose releases whichever enumerator was created, while the finalizer
 * only marks the object disposed.
 */
using System;
using System.IO;

namespace MelsaRa.DiskStat.FileSystem
{
    public class AbstractFiles : IDisposable
    {
        private bool UseGetFileInformationByHandleEx;
        private bool ReadAhead;
        private AbstractObject Parent { get; set; }
        private NativeFiles NativeFiles;
        private VirtualFiles VirtualFiles;

        /// <summary>
        /// Enumeration of the files in the current folder for different AbstractTypes
        /// </summary>
        /// <param name="parent">Parent folder - if root volume = native or virtual</param>
        public AbstractFiles(AbstractObject parent, bool useGetFileInformationByHandleEx, bool readAhead)
        {
            Parent = parent;
            UseGetFileInformationByHandleEx = useGetFileInformationByHandleEx;
            ReadAhead = readAhead;
        }

        public AbstractFile Find()
        {
            // Only a root volume of type Virtual selects the virtual source; native and disk-image
            // volumes, and a parent with no root volume, go to the native enumerator.
            return Parent?.RootVolume?.IsVirtual == true ? FindVirtual() : FindNative();
        }

        private AbstractFile FindNative()
        {
            // Created once and reused so later Find calls continue the same enumeration; the
            // parent's full path is fixed at this point.
            NativeFiles ??= new NativeFiles(Parent?.FullPath, UseGetFileInformationByHandleEx);

            NativeFile nativeFile = NativeFiles.Find();
            if (nativeFile == default) return default;

            return new AbstractFile(nativeFile.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, Parent, nativeFile);
        }

        private AbstractFile FindVirtual()
        {
            VirtualFiles ??= new VirtualFiles(Parent, ReadAhead);

            VirtualFile virtualFile = VirtualFiles.Find();
            if (virtualFile == default) return default;

            return new AbstractFile(virtualFile.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, Parent, virtualFile);
        }

        ~AbstractFiles()
        {
            Dispose(false);
        }

        /// <summary>
        /// Looks up a single path without an instance or enumeration state, and classifies the
        /// result as Folder or File by its directory attribute.
        /// </summary>
        public static AbstractFile FindOneFile(string fullPath, AbstractObject parent, bool useGetFileInformationByHandleEx)
        {
            NativeFile nativeFile = NativeFiles.FindOneFile(fullPath, useGetFileInformationByHandleEx);
            if (nativeFile == default) return default;

            return new AbstractFile(nativeFile.IsDirectory ? AbstractObjectType.Folder : AbstractObjectType.File, parent, nativeFile);
        }

        #region dispose

        private bool Disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (Disposed) return;

            if (disposing)
            {
                NativeFiles?.Dispose();
                VirtualFiles?.Dispose();
            }

            Disposed = true;
        }

        #endregion dispose
    }
}
