using System;
using System.IO;
using System.Linq;

namespace GenshinCompanion.Resources
{
    /// <summary>Reads the images embedded in this assembly.</summary>
    public static class ResourceAccess
    {
        /// <summary>The stream of the embedded image whose file name is <paramref name="name"/>, or null.</summary>
        public static Stream GetImageStream(string name)
        {
            var assembly = typeof(ResourceAccess).Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
            return resource == null ? null : assembly.GetManifestResourceStream(resource);
        }
    }
}
