/*
 * One favourites entry: text, image file and command strings default to empty, and the icon image
 * to null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Sage.UI.WorkingArea
{
    [Guid("ca5ff7e2-98cd-474c-b937-0a9798bdb485")]
    public class FavoritesItem
    {
        public string Text = "";
        public string ImageFile = "";
        public string Command = "";
        public Image Icon = null;
    }
}
