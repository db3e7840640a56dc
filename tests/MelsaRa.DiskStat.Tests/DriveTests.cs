/*
 * Checks that AbstractVolumes, with removable drives disallowed and unready drives hidden, lists
 * the same names in the same order as ready DriveInfo drives that are neither removable nor
 * CD-ROM, marks each as Native, and reports sizes matching DriveInfo.
 */
using MelsaRa.DiskStat.FileSystem;

using System.IO;
using System.Linq;

using Xunit;

namespace MelsaRa.DiskStat.Tests;

public class DriveTests
{
    [Fact]
    public void AbstractVolumes_ListReadyNonRemovableDrivesOfDriveInfo()
    {
        var expected = DriveInfo.GetDrives()
            .Where(d => d.IsReady && d.DriveType != DriveType.Removable && d.DriveType != DriveType.CDRom)
            .Select(d => d.Name);

        var volumes = new AbstractVolumes(allowRemovableDrives: false, hideDrivesNotReady: true);

        Assert.Equal(expected, volumes.Select(v => v.Name));
        Assert.All(volumes, v => Assert.Equal(AbstractType.Native, v.AbstractType));
        // Single requires the temp folder's root to appear exactly once among the listed volumes.
        var root = volumes.Single(v => v.Name == Path.GetPathRoot(Path.GetTempPath()));
        Assert.Equal(new DriveInfo(root.Name).TotalSize, root.TotalSize);
        Assert.InRange(root.AvailableFreeSpace, 1, root.TotalSize);
    }
}
