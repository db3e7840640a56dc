/*
 * Two enums classify a file-system node: what kind of object it is, and whether it is native,
 * virtual or from a disk image.
 */
namespace MelsaRa.DiskStat.FileSystem
{
    public enum AbstractObjectType
    {
        None,
        Root,
        Folder,
        File,
        Volume,
        Computer,
        LocalDrives,
        NetworkDrives,
        CloudRootFolder,
        LoadedDrives,
        DiskImageDrives
    }

    public enum AbstractType
    {
        Native,
        Virtual,
        DiskImage
    }
}
