// Stand-in for the VMS plug-in SDK (VideoOS.Platform.UI): the images of the VMS's own item
// kinds. The images are blank placeholders.
using System.Drawing;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    public static class Util
    {
        private static ImageList _imageList;

        /// <summary>
        /// One image each for a camera, a server and any other item, in that order.
        /// </summary>
        public static ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    _imageList = new ImageList();
                    for (int i = 0; i < 3; i++)
                    {
                        _imageList.Images.Add(new Bitmap(16, 16));
                    }
                }
                return _imageList;
            }
        }

        public static int BuiltInItemToImageIndex(Item item)
        {
            if (item.FQID.Kind == Kind.Camera)
            {
                return 0;
            }
            return item.FQID.Kind == Kind.Server ? 1 : 2;
        }
    }
}
