/*
 * Defines a cut-region classification, inside or outside the cut block, and the delegate
 * signatures for the editor's events: cut confirmed or cancelled, doodle confirmed, drag changed,
 * colour picked and image edit confirmed.
 */
using System.Windows.Controls;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 裁切后块内外
    /// </summary>
    public enum CutInnerOrOutter
    {
        /// <summary>
        /// Unknow is the first member, so it is the value of any unset field of this enum type.
        /// </summary>
        Unknow,
        Inner,Outter
    }
    //----EventHandlers
    public delegate void CutAreaOkEventHandler(object Sender,CutAreaOkEventArgs e);
    public delegate void CutAreaCancelEventHandler(object Sender, CutAreaCancelEventArgs e);
    public delegate void TuyaOkEventHandler(object Sender,TuyaOkEventArgs e);
    public delegate void DragChangedEventHandler(object Sender,DragChangedEventArgs e);
    public delegate void DipColorEventHandler(object Sender,DipColorEventArgs e);
    public delegate void EditImgOkEventHandler(object Sender,EditImgOkEventArgs e);
}
