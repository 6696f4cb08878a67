// Stand-in for the MMC console's managed wrapper library (its Ironring.UI part): loading the
// icons and bitmaps a snap-in embeds in its assembly.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Ironring.UI
{
    public static class ResourceImage
    {
        /// <summary>
        /// The icon embedded in assembly under the manifest name resourceName.
        /// </summary>
        public static Icon LoadIcon(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                return new Icon(stream);
            }
        }

        /// <summary>
        /// The bitmap embedded in assembly under the manifest name resourceName, with maskColor
        /// made transparent.
        /// </summary>
        public static Bitmap LoadBitmap(Assembly assembly, string resourceName, Color maskColor)
        {
            Bitmap bitmap;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (Bitmap loaded = new Bitmap(stream))
            {
                // A copy, so that the bitmap does not depend on the stream once it is closed.
                bitmap = new Bitmap(loaded);
            }
            bitmap.MakeTransparent(maskColor);
            return bitmap;
        }
    }
}
