// Stands in for the NumericUpDown control of the TAlex.WPF.Controls library: a decimal spin box
// (text box plus up/down buttons) built in code, keeping Value within Minimum..Maximum.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TAlex.WPF.Controls
{
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(decimal.MaxValue, OnRangeChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(NumericUpDown));

        private readonly TextBox _text;
        private bool _fromText;

        public NumericUpDown()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, Text = FormatValue(Value) };
            Grid.SetRowSpan(_text, 2);
            _text.TextChanged += text_TextChanged;
            _text.LostFocus += (s, e) => showValue();
            _text.PreviewKeyDown += text_PreviewKeyDown;
            grid.Children.Add(_text);

            RepeatButton up = makeButton("▲", 0);
            up.Click += (s, e) => step(1);
            grid.Children.Add(up);
            RepeatButton down = makeButton("▼", 1);
            down.Click += (s, e) => step(-1);
            grid.Children.Add(down);

            Content = grid;
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static RepeatButton makeButton(string _glyph, int _row)
        {
            RepeatButton b = new RepeatButton { Content = _glyph, FontSize = 7, Padding = new Thickness(0), Focusable = false };
            Grid.SetColumn(b, 1);
            Grid.SetRow(b, _row);
            return b;
        }

        private static object CoerceValue(DependencyObject d, object _value)
        {
            NumericUpDown n = (NumericUpDown)d;
            decimal v = (decimal)_value;
            if (v > n.Maximum) v = n.Maximum;
            if (v < n.Minimum) v = n.Minimum;
            return v;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown n = (NumericUpDown)d;
            if (!n._fromText) n.showValue();
            n.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue, ValueChangedEvent));
        }

        private static string FormatValue(decimal _value)
        {
            return _value.ToString(CultureInfo.CurrentCulture);
        }

        private void showValue()
        {
            _text.Text = FormatValue(Value);
        }

        // A range no wider than 1 (such as 0..1) steps by 0.1 so that fractions can be reached.
        private void step(int _sign)
        {
            decimal inc = Maximum - Minimum <= 1 ? 0.1m : 1m;
            Value = _sign > 0 ? (Value >= Maximum - inc ? Maximum : Value + inc) : (Value <= Minimum + inc ? Minimum : Value - inc);
            showValue();
        }

        private void text_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal v;
            if (decimal.TryParse(_text.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v)
                || decimal.TryParse(_text.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out v))
            {
                _fromText = true;
                try
                {
                    Value = v;
                }
                finally
                {
                    _fromText = false;
                }
            }
        }

        private void text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up) step(1);
            else if (e.Key == Key.Down) step(-1);
            else if (e.Key == Key.Enter) showValue();
            else return;
            e.Handled = true;
        }
    }
}
