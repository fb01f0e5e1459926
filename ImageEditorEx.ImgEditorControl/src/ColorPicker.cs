/*
 * Builds a fixed palette of clickable color swatches. Clicking a swatch records its color and
 * raises SelectedColorChanged with the old and new values. It then walks up the element tree and
 * closes the ContextMenu that hosts the picker, if there is one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ImageEditorEx.ImgEditorControl
{
    /// <summary>
    /// 色板：点一个色块即选中该颜色，并关闭所在的右键菜单
    /// </summary>
    public class ColorPicker : UserControl
    {
        /// <summary>
        /// Each hex string is parsed by ColorConverter when its swatch is built; the 24 entries
        /// fill three rows of eight.
        /// </summary>
        private static readonly string[] paletteColors =
        {
            "#000000", "#404040", "#808080", "#C0C0C0", "#FFFFFF", "#010199", "#0000FF", "#00A0E9",
            "#00FFFF", "#008000", "#00FF00", "#80FF00", "#FFFF00", "#FFC000", "#FF8000", "#FF0000",
            "#C00000", "#800000", "#FF00FF", "#FF66CC", "#800080", "#7030A0", "#996633", "#003366"
        };

        private Color selectedColor = Colors.Black;
        public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged;

        public ColorPicker()
        {
            WrapPanel panel = new WrapPanel();
            // A swatch takes 20 units plus 2 units of margin on each side, so 24 per swatch; 8 *
            // 24 fits exactly eight swatches per row.
            panel.Width = 8 * 24;
            foreach (string hex in paletteColors)
            {
                Color c = (Color)ColorConverter.ConvertFromString(hex);
                Border swatch = new Border();
                swatch.Width = 20;
                swatch.Height = 20;
                swatch.Margin = new Thickness(2);
                swatch.BorderThickness = new Thickness(1);
                swatch.BorderBrush = Brushes.Gray;
                swatch.Background = new SolidColorBrush(c);
                swatch.Cursor = Cursors.Hand;
                swatch.ToolTip = hex;
                // The foreach variable c is a fresh local on each pass, so every swatch's handler
                // reports its own color.
                swatch.MouseLeftButtonUp += (sender, e) => SelectColor(c);
                panel.Children.Add(swatch);
            }
            this.Content = panel;
        }

        private void SelectColor(Color _color)
        {
            Color oldColor = selectedColor;
            selectedColor = _color;
            if (SelectedColorChanged != null)
            {
                SelectedColorChanged(this, new PropertyChangedEventArgs<Color>(oldColor, _color));
            }
            // The event fires even when the same color is picked again. Each step uses the logical
            // parent and falls back to the visual parent when there is none. The walk ends at the
            // first ContextMenu ancestor, or at the root, in which case nothing is closed.
            DependencyObject p = this;
            while (p != null && !(p is ContextMenu))
            {
                p = LogicalTreeHelper.GetParent(p) ?? VisualTreeHelper.GetParent(p);
            }
            if (p != null)
            {
                ((ContextMenu)p).IsOpen = false;
            }
        }
    }
}
