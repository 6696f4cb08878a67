// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// an image list the console draws scope and result items with.
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using Ironring.UI;

namespace Ironring.Management.MMC
{
    public class ImageList
    {
        #region Data Member Declaration
        private ArrayList m_Images = new ArrayList();
        #endregion

        #region Constructor
        public ImageList()
        {
        }
        #endregion

        #region Properties
        public int Count
        {
            get { return m_Images.Count; }
        }

        /// <summary>
        /// The image at index, in the order the images were added.
        /// </summary>
        public Image this[int index]
        {
            get { return (Image)m_Images[index]; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the bitmap embedded under the manifest name resourceName in the calling assembly
        /// and appends it, with maskColor made transparent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(string resourceName, Color maskColor)
        {
            m_Images.Add(ResourceImage.LoadBitmap(Assembly.GetCallingAssembly(), resourceName, maskColor));
        }

        internal void AddImage(Image image)
        {
            m_Images.Add(image);
        }
        #endregion
    }
}
