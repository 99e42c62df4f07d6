// Stand-in for the host program's image viewer library: loads an image through System.Drawing.
using System;
using System.Drawing;

namespace PPL_CorvusImageViewer
{
    public static class CorvusBitmap
    {
        public static Image FromFile(String pPath) { return (Image.FromFile(pPath)); }
    }
}
