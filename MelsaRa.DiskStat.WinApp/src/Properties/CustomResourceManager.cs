/*
 * A ResourceManager subclass that only passes its base name and assembly to the base constructor.
 */
using System.Reflection;
using System.Resources;

namespace MelsaRa.DiskStat.WinApp.Properties
{
    public class CustomResourceManager : ResourceManager
    {
        public CustomResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
        {
        }
    }
}
