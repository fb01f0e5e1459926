/*
 * An Image control that also holds a plain file path string.
 */
using System.Windows.Controls;

namespace ImageEditorEx.ImgEditorControl
{
    class MImage : Image
    {
        public string filePath;
    }
}
