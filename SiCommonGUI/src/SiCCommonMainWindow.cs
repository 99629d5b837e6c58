using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using VelleVan;
using SiCommonGUI.Commands;
using SiCommonGUI.Managers;

namespace SiCommonGUI
{
    /// <summary>
    /// Main window base of the product GUIs. It shows a background layer, lets the product start
    /// its managers and bind its shortcuts and commands once the window has a native handle, and
    /// runs the start of the native interface once the window is up: unmet application
    /// requirements are reported and close the window, unmet startup conditions or a failed start
    /// of the GUI close it. Closing the window stops a started GUI.
    /// </summary>
    public class SiCCommonMainWindow : Window
    {
        private static readonly Dictionary<string, BitmapImage> _backgroundImages = new Dictionary<string, BitmapImage>();

        protected WindowState _lastWindowState;

        public SiCCommonMainWindow()
        {
            BackgroundLayerInstance = new Image { Stretch = Stretch.UniformToFill };
            Content = BackgroundLayerInstance;
        }

        /// <summary>
        /// The window's background layer, which shows the background image.
        /// </summary>
        protected Image BackgroundLayerInstance { get; private set; }

        /// <summary>
        /// The workflow tab command that was activated last.
        /// </summary>
        public ICommand ActiveWorkflowTab { get; private set; }

        /// <summary>
        /// The handler of the native interface; the product window forwards the members below to
        /// its interface, without one there is no handler and nothing is met or started.
        /// </summary>
        public virtual SiICommonAPIHandler ApiHandler
        {
            get { return null; }
        }

        /// <summary>
        /// Detail code of the last unmet application requirement.
        /// </summary>
        public virtual int GetAppRequirementsDetailCode()
        {
            return 0;
        }

        public virtual bool IsAppRequirements()
        {
            return false;
        }

        public virtual bool IsGuiStarted()
        {
            return false;
        }

        public virtual bool StartGui()
        {
            return false;
        }

        public virtual bool CheckStartupConditions()
        {
            return false;
        }

        public virtual bool StopGui()
        {
            return false;
        }

        protected virtual void InitProductManagers()
        {
        }

        protected virtual void InitProductInputBindings()
        {
        }

        protected virtual void InitProductCommandBindings()
        {
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            InitProductManagers();
            InitProductInputBindings();
            foreach (SiCShortcut shortcut in SiCShortcutManager.Instance.Shortcuts)
            {
                InputBindings.Add(new KeyBinding(shortcut.Command, shortcut.Gesture));
            }
            InitProductCommandBindings();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            if (!IsAppRequirements())
            {
                MessageBox.Show(this, string.Format("The application requirements are not met (code {0}).", GetAppRequirementsDetailCode()),
                    Title, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
            else if (!CheckStartupConditions())
            {
                Close();
            }
            else if (!StartGui())
            {
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (IsGuiStarted())
            {
                StopGui();
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Places the window maximized on the primary screen.
        /// </summary>
        protected void SetInitialWindowPosition()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Shows the image fileName from the application's Resources folder in element; each
        /// image is loaded once.
        /// </summary>
        protected void SetCachedBackgroundImage(Image element, string fileName)
        {
            BitmapImage image;
            if (!_backgroundImages.TryGetValue(fileName, out image))
            {
                image = new BitmapImage(new Uri("pack://application:,,,/Resources/" + fileName));
                image.Freeze();
                _backgroundImages[fileName] = image;
            }
            element.Source = image;
        }

        protected void OnActivateTabExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveWorkflowTab = e.Command;
            e.Handled = true;
        }

        protected void OnActivateTabCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsGuiStarted();
            e.Handled = true;
        }
    }
}
