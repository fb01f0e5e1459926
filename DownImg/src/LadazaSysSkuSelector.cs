/*
 * A WPF control with a templated look that shows a label and a button; clicking the button opens a
 * popup defined in its template. It is built from a JSON object carrying "name" and "label", and
 * exposes bindable string properties for the name text, the value text and the button caption.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DownImg
{
    /// <summary>
    /// The control template must provide parts named PART_Button and PART_Popwd.
    /// </summary>
    public class LadazaSysSkuSelector : Control
    {
        public static readonly DependencyProperty LsNameContentProperty = DependencyProperty.Register("LsNameContent", typeof(string), typeof(LadazaSysSkuSelector));
        public string LsNameContent
        {
            get { return (string)GetValue(LsNameContentProperty); }
            set { SetValue(LsNameContentProperty, value); }
        }
        public static readonly DependencyProperty LsValueContentProperty = DependencyProperty.Register("LsValueContent", typeof(string), typeof(LadazaSysSkuSelector));
        public string LsValueContent
        {
            get { return (string)GetValue(LsValueContentProperty); }
            set { SetValue(LsValueContentProperty, value); }
        }
        public static readonly DependencyProperty LsButtonContentProperty = DependencyProperty.Register("LsButtonContent", typeof(string), typeof(LadazaSysSkuSelector));
        public string LsButtonContent
        {
            get { return (string)GetValue(LsButtonContentProperty); }
            set { SetValue(LsButtonContentProperty, value); }
        }

        static LadazaSysSkuSelector()
        {
            // Points the default style key at this type, so the control's look comes from a theme
            // style keyed on LadazaSysSkuSelector.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LadazaSysSkuSelector), new FrameworkPropertyMetadata(typeof(LadazaSysSkuSelector)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a Button named PART_Button; the cast yields null
            // otherwise, and the handler is attached on each template application.
            Button okbt = GetTemplateChild("PART_Button") as Button;
            okbt.Click += Okbt_Click;
        }
        public JObject jdata;
        public string LsTrueName;
        

        private void Okbt_Click(object sender, RoutedEventArgs e)
        {
            // The popup is looked up on every click rather than cached, and it is only ever opened
            // here.
            Popup _popup = GetTemplateChild("PART_Popwd") as Popup;
            _popup.IsOpen = true;
        }

        public LadazaSysSkuSelector(JObject _data)
        {
            // A null object leaves all properties unset. Otherwise "name" goes to LsTrueName,
            // "label" to the displayed name and the button caption is fixed to 选择 (select).
            if (_data == null) return;
            LsTrueName = _data["name"].ToString();
            LsNameContent = _data["label"].ToString();
            LsButtonContent = "选择";
        }
    }
}
