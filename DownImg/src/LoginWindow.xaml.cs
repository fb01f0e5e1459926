/*
 * Login window whose content area hosts a userlogin control, with handlers for dragging the
 * borderless window and closing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace DownImg
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            contentControl1.Content = new userlogin();
        }

        public void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            try
            {
                // DragMove throws unless the left mouse button is down, so the exception is
                // swallowed.
                DragMove();
            }
            catch
            {

            }

        }

        public void CloseWindow(object sender, RoutedEventArgs args)
        {
            this.Close();
        }
    }
}
