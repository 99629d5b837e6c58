using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;

namespace Evvovik.PortalClient.NavigationService.Views
{
    /// <summary>
    /// The read-only order view: shows the order of its CheckOrderViewModel.
    /// </summary>
    public class CheckOrderView : ContentControl
    {
        public CheckOrderView()
        {
            SetBinding(ContentProperty, new Binding("Order"));
        }
    }

    /// <summary>
    /// The login form of a LoginViewModel: user name, password, remember, login and cancel.
    /// </summary>
    public class LoginView : ContentControl
    {
        public LoginView()
        {
            var panel = new StackPanel { Margin = new Thickness(12) };
            var username = new TextBox();
            username.SetBinding(TextBox.TextProperty, new Binding("Username") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var password = new PasswordBox();
            password.PasswordChanged += (sender, e) => ((ILoginViewModel)DataContext).PasswordForUi = password.Password;
            var remember = new CheckBox { Content = "Remember" };
            remember.SetBinding(ToggleButton.IsCheckedProperty, new Binding("RememberPassword"));
            var login = new Button { Content = "Login", IsDefault = true };
            login.SetBinding(Button.CommandProperty, new Binding("LoginCommand"));
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            cancel.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
            foreach (UIElement element in new UIElement[] { username, password, remember, login, cancel })
            {
                panel.Children.Add(element);
            }
            panel.SetBinding(IsEnabledProperty, new Binding("AreControlsEnabled"));
            Content = panel;
        }
    }
}
