using System;
using System.Globalization;
using System.Threading;
using System.Windows;

using FenraNo;
using SiCommonGUI.Managers;
using VelleVan.Consts;

namespace SiCommonGUI
{
    /// <summary>
    /// Application base of the product GUIs: it takes the product, culture and region, loads the
    /// resources and starts the native interface on startup, and stops the interface on exit. The
    /// product application fills the hooks.
    /// </summary>
    public class SiCCommonApp : Application
    {
        public SiCCommonApp(EProduct product, string languageCulture, int regionCountryId)
        {
            Product = product;
            RegionCountryId = regionCountryId;
            if (!string.IsNullOrEmpty(languageCulture))
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(languageCulture);
            }
        }

        public EProduct Product { get; private set; }

        public int RegionCountryId { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            OnInitResources(false);
            OnInitAPI(RegionCountryId);
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            OnExitAPI();
            base.OnExit(e);
        }

        /// <summary>
        /// Starts the native product interface for the region.
        /// </summary>
        protected virtual void OnInitAPI(int regionCountryId)
        {
        }

        /// <summary>
        /// Stops the native product interface.
        /// </summary>
        protected virtual void OnExitAPI()
        {
        }

        /// <summary>
        /// Merges the base resources of the colour scheme chosen on the command line; the product
        /// merges its sets after them.
        /// </summary>
        protected virtual void OnInitResources(bool onlyStrings)
        {
            Uri baseResources = (Uri)new SiCControlsColorSchemeSelector().ProvideValue(null);
            SiCAPIResourceManager.Instance.Merge(new ResourceDictionary { Source = baseResources }, false, onlyStrings);
        }

        /// <summary>
        /// Shows an error that the native interface reports, on the GUI thread.
        /// </summary>
        protected void APIError(string errorText)
        {
            Dispatcher.Invoke(() => MessageBox.Show(errorText, "Error", MessageBoxButton.OK, MessageBoxImage.Error));
        }
    }
}
