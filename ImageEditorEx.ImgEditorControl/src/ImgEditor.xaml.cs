/*
 * Hosts an image editor in which the current picture is a System.Drawing bitmap held in PreBitmap
 * and shown by PART_LayoutImage inside a Viewbox that can be dragged and zoomed, with user
 * overlays (logo, pasted images, text boxes) placed on PART_LayoutCanvas above it. Each editing
 * command (edge trims, resize, brush strokes, inner or outer mask cuts) first calls AddUndo, which
 * snapshots the bitmap and overlay states, and then replaces PreBitmap. Undo and redo move these
 * snapshots between two stacks. Brush and mask tools disable OprationPanle until their completion
 * or cancel events enable it again. Saving renders the canvas and raises the bubbling EditImgOk
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageEditorEx.ImgEditorControl;
using System.Windows.Resources;
using System.Windows.Media.Effects;
using Bitmap = System.Drawing.Bitmap;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 图片编辑器
    /// </summary>
    public partial class ImgEditor : UserControl
    {
        #region 整体图片与字体设置
        /// <summary>
        /// Static backing store, so every editor instance shares one startup directory; the logo
        /// folder path is built by appending "\\Logo" to it.
        /// </summary>
        private static string _startupdirx = "";
        /// <summary>
        /// Setting this on any instance changes the value seen by all instances, including
        /// LoadLogeImg in later constructors.
        /// </summary>
        public string Startupdirx
        {
            get { return _startupdirx; }
            set { _startupdirx = value; }
        }
        //   画布显示的缩放百分比
        public static double scaleX = 1; 
        /// <summary>
        /// Path key of the image being edited: a different path clears undo and redo history on
        /// load, and saving does nothing while it is empty.
        /// </summary>
        public string imgPath = "";
        /// <summary>
        /// Current base image; the PreBitmap setter owns its lifetime and disposes the previous
        /// bitmap when a new one is assigned.
        /// </summary>
        private Bitmap _preBitmap;
        /// <summary>
        /// Assigning a value disposes the old bitmap, converts the new one to an ImageSource, and
        /// sizes both the image and the overlay canvas to that source, so canvas coordinates follow
        /// the bitmap's size. Assigning null only disposes and leaves the display unchanged.
        /// </summary>
        public Bitmap PreBitmap
        {
            get { return _preBitmap; }
            set
            {
                if (_preBitmap != null)
                {
                    _preBitmap.Dispose();
                    _preBitmap = null;
                }
                _preBitmap = value;
                if (value != null)
                {
                    ImageSource backlogo = ConvertImage.BitmapToBitmapImage(value);
                    this.PART_LayoutImage.Source = backlogo;
                    this.PART_LayoutImage.Width = backlogo.Width;
                    this.PART_LayoutImage.Height = backlogo.Height;
                    this.PART_LayoutCanvas.Width = backlogo.Width;
                    this.PART_LayoutCanvas.Height = backlogo.Height;
                }
            }
        }

        /// <summary>
        /// Snapshot stacks for undo and redo; each OneRecord holds a bitmap plus the overlay
        /// states, and clearStock disposes the bitmaps when history is dropped.
        /// </summary>
        private Stack<OneRecord> UndoStack = new Stack<OneRecord>();
        private Stack<OneRecord> RedoStack = new Stack<OneRecord>();


        
        /// <summary>
        /// Bubbling routed event raised by the save button with the image path, the rendered canvas
        /// and the current bitmap.
        /// </summary>
        public static readonly RoutedEvent EditImgOkEvent =
          EventManager.RegisterRoutedEvent("EditImgOkEvent", RoutingStrategy.Bubble,
          typeof(EditImgOkEventHandler), typeof(ImgEditor));
        public event EditImgOkEventHandler EditImgOk
        {
            add { AddHandler(EditImgOkEvent, value); }
            remove { RemoveHandler(EditImgOkEvent, value); }
        }

        /// <summary>
        /// 默认字号
        /// </summary>
        public double defaultFontSize = 48.0;
        /// <summary>
        /// 默认字体颜色
        /// </summary>
        public System.Windows.Media.Color defaultFontColor = System.Windows.Media.Color.FromRgb(0x01, 0x01, 0x99);
        /// <summary>
        /// 默认字体
        /// </summary>
        private static System.Windows.Media.FontFamily deafultFontFmy = new System.Windows.Media.FontFamily("Verdana");
        /// <summary>
        /// 字体集合
        /// </summary>
        private static System.Collections.Generic.ICollection<System.Windows.Media.FontFamily> familyCollection = System.Windows.Media.Fonts.SystemFontFamilies;
        #endregion

        /// <summary>
        /// InitializeComponent must run first because every later step uses named parts. Controls
        /// are filled before InitEvents hooks the combo box handlers, so the initial selections do
        /// not pass through those handlers.
        /// </summary>
        public ImgEditor()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
            LoadLogeImg();
        }

        #region 当前图片编辑功能相关
        /// <summary>
        /// 初始化控件集
        /// </summary>
        private void InitControls()
        {
            InitFontSize();
            InitFontColor();
            InitFontFamily();
            // The two masks share one type; this mode choice decides which cut handler's
            // coordinate handling applies to each.
            this.PART_InnerMask.InnerOrOutter = CutInnerOrOutter.Inner;
            this.PART_OutMask.InnerOrOutter = CutInnerOrOutter.Outter;
        }

        private void InitEvents()
        {
            // Mouse down, move and up on the Viewbox make up dragging; the wheel and slider make
            // up zoom.
            this.PART_Viewbox.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(PART_Viewbox_MouseWheel);
            this.PART_Viewbox.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(PART_Viewbox_MouseLeftButtonDown);
            this.PART_Viewbox.MouseMove += new System.Windows.Input.MouseEventHandler(PART_Viewbox_MouseMove);
            this.PART_Viewbox.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(PART_Viewbox_MouseLeftButtonUp);
            this.VSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(VSlider_ValueChanged);

            this.ButtonSave.Click += new RoutedEventHandler(ButtonSave_Click);
            this.ButtonCutLeft.Click += new RoutedEventHandler(ButtonCutLeft_Click);
            this.ButtonCutRight.Click += new RoutedEventHandler(ButtonCutRight_Click);
            this.ButtonCutTop.Click += new RoutedEventHandler(ButtonCutTop_Click);
            this.ButtonCutBottom.Click += new RoutedEventHandler(ButtonCutBottom_Click);
            this.ButtonInsertImage.Click += new RoutedEventHandler(ButtonInsertImage_Click);
            this.ButtonenLarger.Click += new RoutedEventHandler(ButtonenLarger_Click);
            this.ButtonUndo.Click += new RoutedEventHandler(ButtonUndo_Click);
            this.ButtonRedo.Click += new RoutedEventHandler(ButtonRedo_Click);
            this.ButtonPant.Click += new RoutedEventHandler(ButtonPant_Click);
            this.ButtonOutterCut.Click += new RoutedEventHandler(ButtonOutterCut_Click);
            this.ButtonInnerCut.Click += new RoutedEventHandler(ButtonInnerCut_Click);
            this.PART_InnerMask.CutAreaOk += new CutAreaOkEventHandler(PART_InnerMask_CutAreaOk);
            this.PART_OutMask.CutAreaOk += new CutAreaOkEventHandler(PART_OutMask_CutAreaOk);
            this.ButtonInsertText.Click += new RoutedEventHandler(ButtonInsertText_Click);
            this.ButtonFontColor.Click += new RoutedEventHandler(ButtonFontColor_Click);
            DefaultFontColorPicker.SelectedColorChanged += new EventHandler<PropertyChangedEventArgs<System.Windows.Media.Color>>(DefaultFontColorPicker_SelectedColorChanged);
            this.comboBoxFontSize.SelectionChanged += new SelectionChangedEventHandler(ComboBoxFontSize_SelectionChanged);
            this.comboBoxFontFamily.SelectionChanged += new SelectionChangedEventHandler(ComboBoxFontFamily_SelectionChanged);
            PART_OutMask.CutAreaCancel += new CutAreaCancelEventHandler(PART_OutMask_CutAreaCancel);
            PART_InnerMask.CutAreaCancel += new CutAreaCancelEventHandler(PART_InnerMask_CutAreaCancel);
         }

        /// <summary>
        /// 添加LOGO
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonInsertLogo_Click(object sender, RoutedEventArgs e)
        {
            InsertLogo();
        }

        /// <summary>
        /// 具体插入logo的方法
        /// </summary>
        private void InsertLogo()
        {
            // Needs both a logo and a loaded image. The logo gets a quarter of the bitmap width
            // and keeps its aspect: a 1200 px wide bitmap gives 300, and a 200×100 logo then gets
            // height 150.
            if (LogoImage != null && this.PreBitmap != null)
            {
                try
                {
                    Image newImage = new Image();

                    DragControlHelper.SetIsEditable(newImage, true);
                    DragControlHelper.SetIsSelectable(newImage, true);
                    newImage.Width = this.PreBitmap.Width / 4;
                    newImage.Height = LogoImage.Height * newImage.Width / LogoImage.Width;
                    // The 30,20 position is set only once the canvas has been laid out taller than
                    // 50; otherwise Canvas.Left and Top stay unset.
                    if (PART_LayoutCanvas.ActualHeight > 50)
                    {
                        Canvas.SetLeft(newImage, 30);
                        Canvas.SetTop(newImage, 20);
                    }
                    newImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    newImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    newImage.Source = LogoImage;
                    // The snapshot is taken before the logo is added, so undo removes it.
                    AddUndo();
                    PART_LayoutCanvas.Children.Add(newImage);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// LogoImage is static, so only the first load with no cached logo reads the disk; later
        /// calls just show the cached image.
        /// </summary>
        public void LoadLogeImg()
        {
            try
            {
                if (ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage == null)
                {
                    if (System.IO.Directory.Exists(Startupdirx + "\\Logo"))
                    {
                        // Takes the last path in the array returned for the PNG files in the logo
                        // folder.
                        string[] logofiles = System.IO.Directory.GetFiles(Startupdirx + "\\Logo\\", "*.png");
                        if (logofiles.Length > 0)
                        {
                            BitmapImage newBlogo = ConvertImage.FileToBitmapImage(logofiles[logofiles.Length - 1]);
                            if (newBlogo != null)
                            {
                                // Does nothing while a brush or mask tool has the panel disabled,
                                // or when no bitmap is given. History is kept when the same path
                                // is loaded again.
                                ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage = null;
                                ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage = newBlogo;
                                this.ImageLogo.Source = newBlogo;
                            }
                        }
                    }
                }
                else
                {
                    this.ImageLogo.Source = ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage;
                }
            }
            catch
            {
            }
        }

        public void LoadMemoryImage(string _imgPath, Bitmap bt)
        {
            // A disabled panel means a brush or mask tool is active, so loading is refused.
            if (!OprationPanle.IsEnabled)
            {
                return;
            }
            if (bt == null)
            {
                return;
            }
            if (imgPath != _imgPath)
            {
                clearStock();
            }
            this.LoadBitMap(bt);
            imgPath = _imgPath;
        }
        public void LoadImage(string _imgPath)
        {
            if (!OprationPanle.IsEnabled)
            {
                return;
            }
            // Missing files are ignored silently.
            if (!File.Exists(_imgPath))
            {
                return;
            }
            // History is cleared before loading, so a new path whose file then fails to load still
            // clears history, while imgPath keeps its old value.
            if (imgPath != _imgPath)
            {
                clearStock();
            }
            Bitmap bt = ConvertImage.loadCloneBitmap(_imgPath);
            if (bt == null)
            {
                return;
            }
            this.LoadBitMap(bt);
            imgPath = _imgPath;
        }

        /// <summary>
        /// Removes user overlays, installs the bitmap, then picks a starting zoom and a 400-unit
        /// fitted Viewbox for it.
        /// </summary>
        public void LoadBitMap(Bitmap bt)
        {
            if (bt == null)
            {
                return;
            }
            ClearUserChild();
            if (PreBitmap != null)
            {
                PreBitmap.Dispose();
            }
            this.PreBitmap = bt;

            // Starting zoom in percent is 40000 divided by the longer side, clamped to 10..200,
            // then raised by one: 1600×900 gives 25, then 26, so scaleX is 0.26. A side above
            // 40000 gives 0, which clamps to 10.
            int buzhi = 40000 / ((bt.Width > bt.Height) ? bt.Width : bt.Height);
            VSlider.Value = (buzhi < 10) ? 10 : ((buzhi > 200) ? 200 : buzhi);
            // Setting VSlider.Value triggers VSlider_ValueChanged, which resizes the Viewbox. The
            // lines below then override that size.
            VSlider.Value = VSlider.Value + 1;
            scaleX = VSlider.Value / 100.0;

            // The longer side becomes 400, and the shorter side is centered by a margin. Integer
            // math for 1600×900 gives height 400*900/1600 = 225 and top margin 200 - 112.5 = 87.5.
            if (bt.Width >= bt.Height)
            {
                PART_Viewbox.Height = 400 * bt.Height / bt.Width;
                PART_Viewbox.Width = 400;
                PART_Viewbox.SetValue(Viewbox.MarginProperty, new Thickness(0, 200 - PART_Viewbox.Height / 2, 0, 0));
            }
            else
            {
                PART_Viewbox.Height = 400;
                PART_Viewbox.Width = 400 * bt.Width / bt.Height;
                PART_Viewbox.SetValue(Viewbox.MarginProperty, new Thickness(200 - PART_Viewbox.Width / 2, 0, 0, 0));
            }

        }

        /// <summary>
        /// 清空撤销与重做记录
        /// </summary>
        public void clearStock()
        {
            // Disposes every stored bitmap in both stacks before clearing them and disabling both
            // buttons, then forces a collection to release the bitmap memory.
            if (UndoStack.Count > 0)
            {
                foreach (OneRecord oner in UndoStack)
                {
                    if ((oner != null) && (oner.mainBitmap != null))
                    {
                        oner.mainBitmap.Dispose();
                        oner.mainBitmap = null;
                    }
                }
            }
            UndoStack.Clear();
            this.ButtonUndo.IsEnabled = false;

            if (RedoStack.Count > 0)
            {
                foreach (OneRecord oner in RedoStack)
                {
                    if ((oner != null) && (oner.mainBitmap != null))
                    {
                        oner.mainBitmap.Dispose();
                        oner.mainBitmap = null;
                    }
                }
            }
            RedoStack.Clear();
            this.ButtonRedo.IsEnabled = false;
            GC.Collect();
        }

        #region 核心保存
        /// <summary>
        /// 保存当前最后的图片为JPG格式，并调用EditImgOkEventArgs返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs both a bitmap and a path key.
            if (this.PreBitmap == null)
                return;
            if (string.IsNullOrEmpty(imgPath))
                return;
            // The render target takes the bitmap's pixel size at 96 dpi, and rendering the canvas
            // includes every overlay on it.
            RenderTargetBitmap rtb = new RenderTargetBitmap(PreBitmap.Width, PreBitmap.Height, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(PART_LayoutCanvas);

            this.RaiseEvent(new EditImgOkEventArgs(EditImgOkEvent, this.imgPath, rtb, PreBitmap));
        }

        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonInsertImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pastes only clipboard data present as a System.Drawing bitmap; other formats are
                // ignored.
                IDataObject iData = Clipboard.GetDataObject();
                if (iData == null)
                {
                    return;
                }
                else if (iData.GetDataPresent(typeof(System.Drawing.Bitmap)))
                {
                    using System.Drawing.Bitmap bt = (System.Drawing.Bitmap)iData.GetData(typeof(System.Drawing.Bitmap));
                    Image newImage = new Image();
                    DragControlHelper.SetIsEditable(newImage, true);
                    DragControlHelper.SetIsSelectable(newImage, true);
                    // Width is a quarter of the laid-out canvas width, and height keeps the pasted
                    // aspect. Position is a quarter in from the top-left once the canvas is taller
                    // than 50.
                    newImage.Width = this.PART_LayoutCanvas.ActualWidth / 4;
                    newImage.Height = bt.Height * newImage.Width / bt.Width;

                    if (PART_LayoutCanvas.ActualHeight > 50)
                    {
                        Canvas.SetLeft(newImage, PART_LayoutCanvas.ActualWidth / 4);
                        Canvas.SetTop(newImage, PART_LayoutCanvas.ActualHeight / 4);
                    }
                    // PNG conversion is tried first and JPG as a fallback. The source is built
                    // before the using block disposes the clipboard bitmap.
                    ImageSource backlogo = ConvertImage.BitmapPNGToBitmapImage(bt);
                    if (backlogo == null) backlogo = ConvertImage.BitmapJPGToBitmapImage(bt);
                    if (backlogo == null)
                    {
                        // Returning here comes before AddUndo, so a failed conversion leaves no
                        // history entry.
                        return;
                    }
                    newImage.Source = backlogo;
                    AddUndo();
                    PART_LayoutCanvas.Children.Add(newImage);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each edge trim keeps 95% of one side. Trimming the bottom keeps the origin, so overlays
        /// need no shift: height 1000 keeps rows 0..949.
        /// </summary>
        private void ButtonCutBottom_Click(object sender, RoutedEventArgs e)
        {
            if (PreBitmap == null)
            {
                return;
            }
            // The snapshot is taken before the bitmap is replaced, so undo returns to the
            // untrimmed state.
            AddUndo();


            int thisBmW = this.PreBitmap.Width;
            int thisBmH = (int)(this.PreBitmap.Height * 0.95);
            Bitmap kg = ConvertImage.KiCut(this.PreBitmap, 0, 0, thisBmW, thisBmH);
            if (kg != null)
            {
                PreBitmap = kg;
            }
        }

        private void ButtonCutTop_Click(object sender, RoutedEventArgs e)
        {
            if (PreBitmap == null)
            {
                return;
            }
            AddUndo();

            // The old height must be read before PreBitmap is replaced, because afterwards Height
            // reports the new size.
            int OldBmH = this.PreBitmap.Height;
            int thisBmW = this.PreBitmap.Width;
            int thisBmH = (int)(this.PreBitmap.Height * 0.95);
            // Crops from y = old height - new height: 1000 becomes 950 rows starting at row 50.
            Bitmap kg = ConvertImage.KiCut(this.PreBitmap, 0, (this.PreBitmap.Height - thisBmH), thisBmW, thisBmH);
            if (kg != null)
            {
                PreBitmap = kg;
            }

            // Overlays move up by the removed rows (50 in the example) so they stay over the same
            // pixels.
            this.adjustChildrenPos(0, OldBmH - thisBmH);
        }

        private void ButtonCutRight_Click(object sender, RoutedEventArgs e)
        {
            if (PreBitmap == null)
            {
                return;
            }
            AddUndo();


            // Trimming the right edge keeps x = 0, so overlays are not moved.
            int thisBmW = (int)(this.PreBitmap.Width * 0.95);
            int thisBmH = this.PreBitmap.Height;
            Bitmap kg = ConvertImage.KiCut(this.PreBitmap, 0, 0, thisBmW, thisBmH);
            if (kg != null)
            {
                PreBitmap = kg;
            }
        }

        private void ButtonCutLeft_Click(object sender, RoutedEventArgs e)
        {
            if (PreBitmap == null)
            {
                return;
            }
            AddUndo();
            int OldBmW = this.PreBitmap.Width;

            int thisBmW = (int)(this.PreBitmap.Width * 0.95);
            int thisBmH = this.PreBitmap.Height;
            // Crops from x = old width - new width: 1000 px wide keeps 950 columns starting at 50,
            // and overlays shift left by 50.
            Bitmap kg = ConvertImage.KiCut(this.PreBitmap, (this.PreBitmap.Width - thisBmW), 0, thisBmW, thisBmH);
            if (kg != null)
            {
                PreBitmap = kg;
            }
            this.adjustChildrenPos(OldBmW - thisBmW, 0);
        }

        /// <summary>
        /// 加大图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonenLarger_Click(object sender, RoutedEventArgs e)
        {
            // With Ctrl or Shift held, both sides shrink to 80%. Otherwise they grow to 120% and
            // are doubled again if either side is still under 500: 300×200 becomes 360×240, then
            // 720×480, while 1000×800 becomes 1200×960. Overlay positions are not changed.
            if (PreBitmap == null)
            {
                return;
            }
            AddUndo();
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                int thisBmW = (int)(this.PreBitmap.Width * 0.8);
                int thisBmH = (int)(this.PreBitmap.Height * 0.8);
                Bitmap kg = ConvertImage.KiCut(this.PreBitmap, thisBmW, thisBmH);
                if (kg != null)
                {
                    this.PreBitmap = kg;
                }
            }
            else
            {
                int thisBmW = (int)(this.PreBitmap.Width * 1.2);
                int thisBmH = (int)(this.PreBitmap.Height * 1.2);
                if (thisBmW < 500 || thisBmH < 500)
                {
                    thisBmW = thisBmW * 2;
                    thisBmH = thisBmH * 2;
                }
                Bitmap kg = ConvertImage.KiCut(this.PreBitmap, thisBmW, thisBmH);
                if (kg != null)
                {
                    PreBitmap = kg;
                }
            }

        }

        /// <summary>
        /// The button is disabled when the last entry is taken. The current state goes onto the
        /// undo stack before the redo snapshot is applied.
        /// </summary>
        private void ButtonRedo_Click(object sender, RoutedEventArgs e)
        {
            if (RedoStack.Count > 0)
            {
                if (RedoStack.Count == 1) ButtonRedo.IsEnabled = false;
                AddUndo();
                ReadOneRecord(RedoStack.Pop());
            }
        }


        /// <summary>
        /// Mirrors redo: the current state is pushed to the redo stack, then the newest undo
        /// snapshot is applied.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            if (UndoStack.Count > 0)
            {
                if (UndoStack.Count == 1) ButtonUndo.IsEnabled = false;

                AddRedo();
                ReadOneRecord(UndoStack.Pop());

            }
        }

        /// <summary>
        /// Adds a brush layer sized to the canvas on top of it and locks the panel until TuyaOk
        /// reports the result.
        /// </summary>
        private void ButtonPant_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DrawingHelper drwhp = new DrawingHelper();
                drwhp.Width = PART_LayoutCanvas.ActualWidth;
                drwhp.Height = PART_LayoutCanvas.ActualHeight;
                drwhp.TuyaOk += Drwhp_TuyaOk;
                drwhp.DipColor += Drwhp_DipColor;
                PART_LayoutCanvas.Children.Add(drwhp);
                OprationPanle.IsEnabled = false;
            }
            catch
            {
            }
        }
        #endregion

        #region 滴管涂鸦

        /// <summary>
        /// Eyedropper: renders the whole canvas, including overlays and the brush layer itself, to
        /// PNG and decodes it into a GDI+ bitmap. It then averages the pixels around the clicked
        /// point and stores the result as the shared brush colour.
        /// </summary>
        private void Drwhp_DipColor(object Sender, DipColorEventArgs e)
        {

            if (PreBitmap != null)
            {
                ((DrawingHelper)Sender).SetCursorShape(false);
                RenderTargetBitmap rtb = new RenderTargetBitmap(PreBitmap.Width, PreBitmap.Height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(PART_LayoutCanvas);
                PngBitmapEncoder pngen = new PngBitmapEncoder();
                pngen.Frames.Add(BitmapFrame.Create(rtb));
                MemoryStream ms = new MemoryStream();
                pngen.Save(ms);
                System.Drawing.Bitmap rndbit = new System.Drawing.Bitmap(ms);
                ms.Dispose();
                int iinnerPointX = (int)e.InnerPoint.X;
                int iinnerPointY = (int)e.InnerPoint.Y;

                //求左右上下相邻的两个数学表达式
                //找到点击位置的左右上下各一个像素的所有像素（除点击点及特殊位置外共9个像素）
                int iLeftJud = (iinnerPointX > 5) ? iinnerPointX - 1 : iinnerPointX;
                int iTopJud = (iinnerPointY > 5) ? iinnerPointY - 1 : iinnerPointY;
                int iRightJud = (iinnerPointX < rndbit.Width - 5) ? iinnerPointX + 1 : iinnerPointX;
                int iBottomJud = (iinnerPointY < rndbit.Height - 5) ? iinnerPointY + 1 : iinnerPointY;

                if (iLeftJud < 0)
                {
                    iLeftJud = 0;
                }
                if (iRightJud > rndbit.Width)
                {
                    iRightJud = rndbit.Width;
                }
                if (iTopJud < 0)
                {
                    iTopJud = 0;
                }
                if (iBottomJud > rndbit.Height)
                {
                    iBottomJud = rndbit.Height;
                }
                // Pixel count of the inclusive window, 3×3 = 9 away from the edges; it is the
                // divisor for the averages.
                int iNum = (iRightJud - iLeftJud + 1) * (iBottomJud - iTopJud + 1);

                int iR = 0;
                int iG = 0;
                int iB = 0;

                //把9个像素的r,g,b分别求和
                for (int i = iLeftJud; i <= iRightJud; i++)
                {
                    for (int j = iTopJud; j <= iBottomJud; j++)
                    {
                        System.Drawing.Color _color = rndbit.GetPixel(i, j);
                        iR = iR + _color.R;
                        iG = iG + _color.G;
                        iB = iB + _color.B;
                    }
                }

                //求出9个像素的平均r,g,b
                rndbit.Dispose();
                // Integer division truncates each channel's mean. Nine samples of at most 255
                // cannot overflow int.
                iR = iR / iNum;
                iG = iG / iNum;
                iB = iB / iNum;

                //最后获取颜色并保存
                DrawingHelper.Pcolor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)iR, (byte)iG, (byte)iB));
                ((DrawingHelper)Sender).SetCursorShape(true);
            }
        }

        /// <summary>
        /// The panel is enabled and the brush layer removed on every completion. A null result ends
        /// here without changing the image or history.
        /// </summary>
        private void Drwhp_TuyaOk(object Sender, TuyaOkEventArgs e)
        {
            OprationPanle.IsEnabled = true;
            if (PART_LayoutCanvas.Children.Contains((DrawingHelper)Sender))
            {
                PART_LayoutCanvas.Children.Remove((DrawingHelper)Sender);
            }
            if (e.MyRenderTargetBitmap == null)
            {
                return;
            }
            // The WPF stroke layer goes through a PNG stream into a GDI+ bitmap so that HeapBitMap
            // can combine it with PreBitmap, with the base image listed first.
            PngBitmapEncoder pngen = new PngBitmapEncoder();
            pngen.Frames.Add(BitmapFrame.Create(e.MyRenderTargetBitmap));
            using MemoryStream ms = new MemoryStream();
            pngen.Save(ms);
            using Bitmap tubit = new Bitmap(ms);
            if (PreBitmap != null)
            {
                Bitmap bhp = ConvertImage.HeapBitMap(new Bitmap[] { PreBitmap, tubit });
                if (bhp != null)
                {
                    // The undo snapshot is taken only when merging produced a bitmap.
                    AddUndo();
                    PreBitmap = bhp;
                }
            }
        }
        #endregion

        #region 裁剪直接完成层
        /// <summary>
        /// Outer cut: the mask rectangle is in PART_OutGrid units and may extend past the image.
        /// dpScalX turns display units into bitmap pixels using the Viewbox's rendered width, and
        /// ofX/ofY are the image's top-left relative to the rectangle's, in pixels.
        /// </summary>
        private void PART_OutMask_CutAreaOk(object Sender, CutAreaOkEventArgs e)
        {
            OprationPanle.IsEnabled = true;
            double dpScalX = this.PreBitmap.Width / PART_Viewbox.ActualWidth;
            Point vbxTopLeft = PART_Viewbox.TranslatePoint(new Point(0, 0), PART_OutGrid);
            double Orgil_Width = PreBitmap.Width;
            double Orgil_Height = PreBitmap.Height;
            double alpha_Width = e.CutAreaRect.Width * dpScalX;
            double alpha_Height = e.CutAreaRect.Height * dpScalX;
            double ofX = (vbxTopLeft.X - e.CutAreaRect.X) * dpScalX;
            double ofY = (vbxTopLeft.Y - e.CutAreaRect.Y) * dpScalX;
            double left_Orgil = 0;
            double top_Orgil = 0;
            double left_Alpha = 0;
            double top_Alpha = 0;
            double width_JJ = 0;
            double height_JJ = 0;
            // With dpScalX 2, Viewbox left 100, rect X 80 and width 300: ofX = 40 and the target
            // is 600 wide. A 400 px image fits, so 400 columns go to x = 40. With rect X 120, ofX
            // = -40: copying starts at image column 40 and takes 360 columns to x = 0.
            if (ofX > 0) { left_Orgil = ofX; left_Alpha = 0; if ((ofX + Orgil_Width) < (alpha_Width)) { width_JJ = Orgil_Width; } else { width_JJ = (alpha_Width - ofX); } }
            else { left_Orgil = 0; left_Alpha = -(ofX); if ((ofX + Orgil_Width) < (alpha_Width)) { width_JJ = (ofX + Orgil_Width); } else { width_JJ = (alpha_Width); } }
            // Returns before AddUndo when the horizontal overlap is empty or out of range, so
            // nothing changes. The panel has already been enabled above.
            if (width_JJ <= 0 || width_JJ > alpha_Width || left_Orgil < 0 || left_Orgil >= alpha_Width || left_Alpha < 0 || left_Alpha >= Orgil_Width) { return; }
            if (ofY > 0) { top_Orgil = ofY; top_Alpha = 0; if ((ofY + Orgil_Height) < (alpha_Height)) { height_JJ = Orgil_Height; } else { height_JJ = (alpha_Height - ofY); } }
            else { top_Orgil = 0; top_Alpha = -(ofY); if ((ofY + Orgil_Height) < (alpha_Height)) { height_JJ = (ofY + Orgil_Height); } else { height_JJ = (alpha_Height); } }
            if (height_JJ <= 0 || height_JJ > alpha_Height || top_Orgil < 0 || top_Orgil >= alpha_Height || top_Alpha < 0 || top_Alpha >= Orgil_Height) { return; }
            AddUndo();
            // New canvas size is the scaled rectangle minus one, truncated. The other values are
            // the destination offset, the source offset and the overlap size.
            Bitmap kg = ConvertImage.KiCutX(this.PreBitmap, (int)(alpha_Width - 1.0), (int)(alpha_Height - 1.0), (int)(left_Orgil), (int)(top_Orgil), (int)(left_Alpha), (int)(top_Alpha), (int)(width_JJ), (int)(height_JJ));
            if (kg != null)
            {
                PreBitmap = kg;
            }
            //调整位置
            adjustChildrenPos(left_Alpha - left_Orgil, top_Alpha - top_Orgil);
        }
        /// <summary>
        /// 裁剪区域图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_InnerMask_CutAreaOk(object Sender, CutAreaOkEventArgs e)
        {
            // The inner mask was sized to the bitmap in ButtonInnerCut, so the rectangle is used
            // directly as bitmap pixels. Overlays shift by its origin so they keep their place
            // over the image.
            OprationPanle.IsEnabled = true;
            AddUndo();
            Bitmap kg = ConvertImage.KiCut(this.PreBitmap, (int)(e.CutAreaRect.X), (int)(e.CutAreaRect.Y), (int)(e.CutAreaRect.Width), (int)(e.CutAreaRect.Height));
            if (kg != null)
            {
                PreBitmap = kg;
            }
            //调整位置
            adjustChildrenPos(e.CutAreaRect.X, e.CutAreaRect.Y);
        }

        /// <summary>
        /// Cancelling either mask only gives the panel back; image and history are untouched.
        /// </summary>
        private void PART_OutMask_CutAreaCancel(object Sender, CutAreaCancelEventArgs e)
        {
            OprationPanle.IsEnabled = true;
        }

        private void PART_InnerMask_CutAreaCancel(object Sender, CutAreaCancelEventArgs e)
        {
            OprationPanle.IsEnabled = true;
        }

        /// <summary>
        /// Shows the mask and locks the panel until CutAreaOk or CutAreaCancel arrives.
        /// </summary>
        private void ButtonOutterCut_Click(object sender, RoutedEventArgs e)
        {
            if (PreBitmap == null)
            {
                return;
            }
            PART_OutMask.isShowCuteMark = true;
            OprationPanle.IsEnabled = false;
        }

        private void ButtonInnerCut_Click(object sender, RoutedEventArgs e)
        {
            if (PreBitmap == null)
            {
                return;
            }
            PART_InnerMask.isShowCuteMark = true;
            // Sizing the mask to the bitmap makes its rectangle come out in bitmap pixels.
            PART_InnerMask.Width = PreBitmap.Width;
            PART_InnerMask.Height = PreBitmap.Height;
            OprationPanle.IsEnabled = false;
        }
        #endregion

        #region 字体
        /// <summary> 
        /// 插入文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonInsertText_Click(object sender, RoutedEventArgs e)
        {
            inputText("Text");
        }

        /// <summary>
        /// The new text box copies the current default family, size and colour at creation, so
        /// later changes to these defaults do not alter existing boxes. It is added before
        /// positioning and placed an eighth in from the top-left once the canvas is laid out. No
        /// undo snapshot is taken here.
        /// </summary>
        public void inputText(string _str)
        {
            TextBox newText = new TextBox();
            newText.Text = _str;
            newText.Background = System.Windows.Media.Brushes.Transparent;
            newText.BorderThickness = new Thickness(0);
            newText.Padding = new Thickness(4, 0, 4, 0);
            newText.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            newText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            newText.FontFamily = deafultFontFmy;
            newText.FontSize = defaultFontSize;
            newText.Foreground = new SolidColorBrush(defaultFontColor);
            DragControlHelper.SetIsEditable(newText, true);
            DragControlHelper.SetIsSelectable(newText, true);
            DragControlHelper.SetHasFontSize(newText, true);
            newText.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(myTBX_PreviewMouseLeftButtonDown);

            PART_LayoutCanvas.Children.Add(newText);
            if (PART_LayoutCanvas.ActualHeight > 50)
            {
                newText.SetValue(Canvas.LeftProperty, PART_LayoutCanvas.ActualWidth / 8);
                newText.SetValue(Canvas.TopProperty, PART_LayoutCanvas.ActualHeight / 8);
            }
        }

        /// <summary>
        /// Ctrl or Alt while clicking attaches the drag helper to this text box. The click is
        /// always re-raised on the canvas with the text box as source, so canvas-level handlers
        /// receive it.
        /// </summary>
        private void myTBX_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ||
                Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                PART_Drager.Visibility = System.Windows.Visibility.Visible;
                PART_Drager.ForceAttachParentEvents(PART_LayoutCanvas, (TextBox)sender);
            }
            MouseButtonEventArgs mEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            mEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
            mEventArgs.Source = sender;
            PART_LayoutCanvas.RaiseEvent(mEventArgs);
        }

        /// <summary>
        /// Only affects text inserted afterwards, plus the swatch on the colour button.
        /// </summary>
        private void DefaultFontColorPicker_SelectedColorChanged(object sender, PropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            ButtonFontColorTip.Fill = new SolidColorBrush(e.NewValue);
            defaultFontColor = e.NewValue;
        }

        private void InitFontColor()
        {
            ButtonFontColorTip.Fill = new SolidColorBrush(defaultFontColor);
        }

        private void ButtonFontColor_Click(object sender, RoutedEventArgs e)
        {
            DefaultFontColorContextMenu.PlacementTarget = ButtonFontColor;
            DefaultFontColorContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            DefaultFontColorContextMenu.IsOpen = true;
        }

        private void ComboBoxFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items are ints, so their text parses. A failed parse leaves defaultFontSize at 0,
            // because TryParse sets the out value to 0.
            double.TryParse(this.comboBoxFontSize.SelectedValue.ToString(), out defaultFontSize);
        }

        private void InitFontSize()
        {
            comboBoxFontSize.Items.Clear();
            comboBoxFontSize.Items.Add(6);
            comboBoxFontSize.Items.Add(8);
            comboBoxFontSize.Items.Add(12);
            comboBoxFontSize.Items.Add(18);
            comboBoxFontSize.Items.Add(24);
            comboBoxFontSize.Items.Add(48);
            comboBoxFontSize.Items.Add(72);
            comboBoxFontSize.Items.Add(120);
            comboBoxFontSize.Items.Add(180);
            // Index 5 is 48, matching the initial defaultFontSize. It is set before InitEvents, so
            // the handler is not involved.
            comboBoxFontSize.SelectedIndex = 5;
        }

        private void ComboBoxFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            deafultFontFmy = (System.Windows.Media.FontFamily)this.comboBoxFontFamily.SelectedItem;
        }

        /// <summary>
        /// Lists all system font families and selects the one equal to the default. If none
        /// matches, the first family is selected and becomes the default; the static default then
        /// carries over to later instances.
        /// </summary>
        private void InitFontFamily()
        {
            if (familyCollection != null && familyCollection.Count > 0)
            {
                this.comboBoxFontFamily.Items.Clear();

                foreach (System.Windows.Media.FontFamily indexFtFamily in familyCollection)
                {
                    this.comboBoxFontFamily.Items.Add(indexFtFamily);

                    if (indexFtFamily.Equals(deafultFontFmy))
                    {
                        this.comboBoxFontFamily.SelectedItem = deafultFontFmy;
                    }
                }

                if (comboBoxFontFamily.SelectedIndex == -1)
                {
                    comboBoxFontFamily.SelectedIndex = 0;
                    deafultFontFmy = (System.Windows.Media.FontFamily)this.comboBoxFontFamily.SelectedItem;
                }
            }
        }
        #endregion

        #region 图片编辑
        /// <summary>
        /// Viewbox drag state: vbxOldTopleft is the Viewbox's top-left in PART_OutGrid, and
        /// oldPointPos is the last pointer position there.
        /// </summary>
        bool vbxCanMove = false;
        Point vbxOldTopleft = new Point(0, 0);
        Point oldPointPos = new Point(0, 0);
        //开始移动
        private void PART_Viewbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            vbxCanMove = false;
        }

        private void PART_Viewbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            vbxOldTopleft = PART_Viewbox.TranslatePoint(new Point(0, 0), PART_OutGrid);
            oldPointPos = e.GetPosition(PART_OutGrid);
            vbxCanMove = true;
            // Marking the press handled keeps it from going further up the tree.
            e.Handled = true;
        }
        //只是移动判断
        private void PART_Viewbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (vbxCanMove)
            {
                // Left/top alignment makes the margin act as an absolute offset inside the grid.
                PART_Viewbox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                PART_Viewbox.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                Point newPointPos = e.GetPosition(PART_OutGrid);
                // Dragging stops once the pointer comes within 5 units of the grid's edge and
                // resumes only on a new press.
                if (newPointPos.X < 5 || newPointPos.Y < 5 || newPointPos.X > (PART_OutGrid.Width - 5) || newPointPos.Y > (PART_OutGrid.Height - 5))
                {
                    vbxCanMove = false;
                    //判断图片是否超出显示范围了，
                    return;
                }
                // Each move adds only the delta since the previous event to the stored top-left,
                // so the offsets accumulate step by step.
                Vector newOffset = newPointPos - oldPointPos;
                oldPointPos = e.GetPosition(PART_OutGrid);
                PART_Viewbox.SetValue(Viewbox.MarginProperty, new Thickness(vbxOldTopleft.X + newOffset.X, vbxOldTopleft.Y + newOffset.Y, 0, 0));
                vbxOldTopleft = new Point(vbxOldTopleft.X + newOffset.X, vbxOldTopleft.Y + newOffset.Y);
            }
        }

        //  图片显示大小调整到与中间画板调整
        private void PART_LayoutImage_SizeChanged1(object sender, SizeChangedEventArgs e)
        {
            // Keeps the overlay canvas the same size as the rendered image.
            PART_LayoutCanvas.Height = PART_LayoutImage.ActualHeight;
            PART_LayoutCanvas.Width = PART_LayoutImage.ActualWidth;
        }

        private void PART_LayoutImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Same sizing as the handler above, so the canvas tracks the image whichever handler
            // is wired.
            PART_LayoutCanvas.Height = PART_LayoutImage.ActualHeight;
            PART_LayoutCanvas.Width = PART_LayoutImage.ActualWidth;
        }

        private void PART_Viewbox_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Each wheel notch changes zoom by 5 percentage points, clamped to 10..200; the slider
            // handler then does the resizing.
            double newval = (e.Delta > 0) ? VSlider.Value + 5 : VSlider.Value - 5;
            VSlider.Value = ((newval > 200) ? 200 : ((newval < 10) ? 10 : newval));
        }
        //鼠标滚动放大
        private void VSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Zooms around the centre: the margin moves by half the size change. For a canvas 800
            // wide going from 100 to 110, the width grows by 80 and the left edge moves 800*10/200
            // = 40.
            Point left67Top = PART_Viewbox.TranslatePoint(new Point(0, 0), PART_OutGrid);
            double offsetval = e.NewValue - e.OldValue;
            double offsetval6 = (PART_LayoutCanvas.ActualWidth) * offsetval / 200;
            double offsetval7 = (PART_LayoutCanvas.ActualHeight) * offsetval / 200;
            PART_Viewbox.SetValue(Viewbox.MarginProperty, new Thickness((left67Top.X - offsetval6), (left67Top.Y - offsetval7), 0, 0));
            PART_Viewbox.Height = PART_LayoutCanvas.ActualHeight * (VSlider.Value) / 100;
            PART_Viewbox.Width = PART_LayoutCanvas.ActualWidth * (VSlider.Value) / 100;
            // scaleX is static, so every instance sees the last zoom set.
            scaleX = VSlider.Value / 100.0;
        }

        /// <summary>
        /// 当图片并没有位置移动，只是去掉左上像素部分或右下像素部分使得图片大小变化时，
        /// 需要调整图片布包版上其他容器的位置
        /// </summary>
        private void adjustChildrenPos(double _X, double _Y)
        {
            foreach (FrameworkElement ctr in PART_LayoutCanvas.Children)
            {
                if (!(ctr is MImage) && !(ctr is CutImageMask) && !(ctr is DragControlHelper) && !(ctr is DrawingHelper))
                {
                    double _top = Canvas.GetTop(ctr);
                    double _left = Canvas.GetLeft(ctr);
                    Canvas.SetTop(ctr, _top - _Y);
                    Canvas.SetLeft(ctr, _left - _X);
                }
            }
        }
        #endregion
        #region 插入LOGO
        //  需要显示的公司logo图片
        private static System.Windows.Media.Imaging.BitmapImage LogoImage = null;

        /// <summary>
        /// Each push also enables the matching button, since the stack now has at least one entry.
        /// </summary>
        private void AddRedo()
        {
            this.RedoStack.Push(GetOneRecord());
            this.ButtonRedo.IsEnabled = true;
        }

        private void AddUndo()
        {
            this.UndoStack.Push(GetOneRecord());
            this.ButtonUndo.IsEnabled = true;
        }

        /// <summary>
        /// 保存当前最新图片到本次对象，以备结束操作
        /// </summary>
        /// <returns></returns>
        private OneRecord GetOneRecord()
        {
            OneRecord oner = new OneRecord(this.PreBitmap);
            oner.ElementList = new List<ElementState>();
            foreach (FrameworkElement fe in this.PART_LayoutCanvas.Children)
            {
                if (!(fe is MImage || fe is CutImageMask || fe is DragControlHelper || fe is DrawingHelper))
                {
                    ElementState es = new ElementState();
                    es.Element = fe;
                    es.EWidth = fe.Width;
                    es.EHeight = fe.Height;
                    es.ECanvasTop = Canvas.GetTop(fe);
                    es.ECanvasLeft = Canvas.GetLeft(fe);
                    es.EZidex = Panel.GetZIndex(fe);
                    if (fe is TextBlock)
                    {
                        es.EFontSize = ((TextBlock)fe).FontSize;
                    }
                    if (fe is TextBox)
                    {
                        es.EFontSize = ((TextBox)fe).FontSize;
                    }
                    oner.ElementList.Add(es);
                }
            }
            return oner;
        }

        /// <summary>
        /// 上一步、下一步
        /// </summary>
        /// <param name="_Record"></param>
        private void ReadOneRecord(OneRecord _Record)
        {
            if (_Record == null)
            {
                return;
            }
            if (_Record.mainBitmap != null)
            {
                if (this.PreBitmap != null)
                {
                    this.PreBitmap.Dispose();
                    this.PreBitmap = null;
                }
                this.PreBitmap = _Record.mainBitmap;
            }
            // Removal is collected first because changing Children while enumerating it throws.
            List<FrameworkElement> deleList = new List<FrameworkElement>();
            foreach (FrameworkElement fe in this.PART_LayoutCanvas.Children)
            {
                if (!(fe is MImage || fe is CutImageMask || fe is DragControlHelper || fe is DrawingHelper))
                {
                    deleList.Add(fe);
                }
            }
            foreach (FrameworkElement fe in deleList)
            {
                this.PART_LayoutCanvas.Children.Remove(fe);
            }
            if (_Record.ElementList.Count > 0)
            {
                for (int ix = 0; ix < _Record.ElementList.Count; ix++)
                {
                    if (_Record.ElementList[ix].Element != null)
                    {
                        this.PART_LayoutCanvas.Children.Add(_Record.ElementList[ix].Element);
                        _Record.ElementList[ix].Element.Width = _Record.ElementList[ix].EWidth;
                        _Record.ElementList[ix].Element.Height = _Record.ElementList[ix].EHeight;
                        Canvas.SetTop(_Record.ElementList[ix].Element, _Record.ElementList[ix].ECanvasTop);
                        Canvas.SetLeft(_Record.ElementList[ix].Element, _Record.ElementList[ix].ECanvasLeft);
                        if (_Record.ElementList[ix].Element is TextBlock)
                        {
                            ((TextBlock)_Record.ElementList[ix].Element).FontSize = _Record.ElementList[ix].EFontSize;
                        }
                        if (_Record.ElementList[ix].Element is TextBox)
                        {
                            ((TextBox)_Record.ElementList[ix].Element).FontSize = _Record.ElementList[ix].EFontSize;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same filter as snapshots but without the DrawingHelper exclusion, so a brush layer on
        /// the canvas is removed too.
        /// </summary>
        private void ClearUserChild()
        {
            List<FrameworkElement> deleList = new List<FrameworkElement>();
            foreach (FrameworkElement fe in this.PART_LayoutCanvas.Children)
            {
                if (!(fe is MImage || fe is CutImageMask || fe is DragControlHelper))
                {
                    deleList.Add(fe);
                }
            }
            foreach (FrameworkElement fe in deleList)
            {
                this.PART_LayoutCanvas.Children.Remove(fe);
            }
        }

        #endregion

        /// <summary>
        /// Creates the logo folder if needed and lets the user pick a PNG. A loaded logo becomes
        /// the shared LogoImage, and the file is copied into the folder under a file-time name so
        /// later instances find it; the copy happens even when loading returned null.
        /// </summary>
        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
            if (!System.IO.Directory.Exists(Startupdirx + "\\Logo"))
            {
                System.IO.Directory.CreateDirectory(Startupdirx + "\\Logo");
            }
            System.Windows.Forms.OpenFileDialog Explorefile = new System.Windows.Forms.OpenFileDialog();
            Explorefile.RestoreDirectory = true;
            Explorefile.InitialDirectory = Startupdirx + "\\Logo";
            Explorefile.Filter = "Png files (*.png)|*.png";
            if (Explorefile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (string.IsNullOrEmpty(Explorefile.FileName))
                {
                    return;
                }
                BitmapImage newBlogo = ConvertImage.FileToBitmapImage(Explorefile.FileName);
                if (newBlogo != null)
                {
                    ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage = null;
                    ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage = newBlogo;
                    this.ImageLogo.Source = newBlogo;
                }
                System.IO.File.Copy(
                    Explorefile.FileName,
                    Startupdirx + "\\Logo\\" + System.DateTime.Now.ToFileTime().ToString() + ".png");
            }
        }

        /// <summary>
        /// The click is always handled. Without a logo it opens the context menu to choose one;
        /// with a logo and a loaded image it inserts the logo onto the canvas.
        /// </summary>
        private void ImageLogo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage == null && this.ImageLogo.ContextMenu != null)
            {

                this.ImageLogo.ContextMenu.PlacementTarget = this.ImageLogo;
                this.ImageLogo.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                this.ImageLogo.ContextMenu.IsOpen = true;
            }
            else if (ImageEditorEx.ImgEditorControl.ImgEditor.LogoImage != null && PreBitmap != null)
            {
                InsertLogo();
            }
        }
        #endregion


    }
}
