/*
 * Holds one undo snapshot. A copied base bitmap keeps the cut result, and a list of element states
 * keeps each element's Canvas position, size, font size and z-index. The element itself is stored
 * by reference, so restoring means writing the saved numbers back onto the live element.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace ImageEditorEx.ImgEditorControl
{
    public class OneRecord
    {
        /// <summary>
        /// 该记录纪录下的底图，只记录底图，它就是记录的每一刀的区域直接抠过的最终图内容；
        /// 但是里面操作期间涂抹留下的画笔线段没有记录；
        /// 但画笔线段把涂抹宽高属性记录了，redo的时候，再让那个绘制过函数再调一遍一样的便可以了（假设绘制过函数不依赖上一个runtime期间已经发生的线段状态、而是依赖线段属性的话）；
        /// </summary>
        public Bitmap mainBitmap { get; set; }
        /// <summary>
        /// The constructor only copies the bitmap; ElementList stays null until the caller assigns
        /// it.
        /// </summary>
        public OneRecord(Bitmap _btmp)
        {
            // Cloning the full rectangle gives a separate bitmap, so later drawing on the source
            // leaves this record unchanged; converting to 24bpp RGB drops any alpha channel.
            mainBitmap =_btmp.Clone(new Rectangle(0,0,_btmp.Width,_btmp.Height), PixelFormat.Format24bppRgb);
        }
        /// <summary>
        /// 本element此刻的状态快照
        /// </summary>
        public List<ElementState> ElementList;
    }
    /// <summary>
    /// 过程快照，单个element的属性
    /// 作为快照操作之用
    /// </summary>
    public class ElementState
    {
        /// <summary>
        /// 引用传递，不是新实例
        /// </summary>
        public FrameworkElement Element { get; set; }
        /// <summary>
        /// 以下是继承了Control的element的属性，方便撤销时回复它的大小位置信息
        /// </summary>
        public double ECanvasTop;
        public double ECanvasLeft;
        public double EWidth;
        public double EHeight;
        public double EFontSize;
        /// <summary>
        /// 图层ZIndex属性
        /// </summary>
        public int EZidex;
    }
}
