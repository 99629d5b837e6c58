/*
 * Product-specific application object that passes the product identifier, culture and region to
 * the shared base application. It overrides the base hooks that start and stop the native product
 * interface and load resources. OnInitAPI starts the interface singleton for the region and routes
 * its errors to the APIError handler, and OnExitAPI undoes both in reverse order. OnInitResources
 * layers the product string and system resource sets on top of what the base call loads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using VelleVan;
using VelleVan.Consts;
using SiCommonGUI;
using SiCommonGUI.Consts;
using SiCommonGUI.Controls;
using SiCommonGUI.Controls.Mill;
using SiCommonGUI.Managers;
using SiCommonGUI.Commands;
using SiCommonGUI.Commands.WorkflowMessage.Level1;

using SiCalronorAPI;
using SiCalronorResources;
using SiCalronorSysResources;

namespace SiCalronorGUI
{
    // *****************************************************************
    /// <summary>
    ///     Application class for WPF front end.
    /// </summary>
    // *****************************************************************
    public partial class SiCApp : SiCCommonApp
    {
        // *****************************************************************
        /// <summary>
        ///     Constructor.
        /// </summary>
        // *****************************************************************
        public SiCApp(string languageCulture, int regionCountryId)
            : base(EProduct.Ph81, languageCulture, regionCountryId)
        {
        }

        // *****************************************************************
        /// <summary>
        ///     Default Constructor.
        /// </summary>
        // *****************************************************************
        public SiCApp() : this(string.Empty, 0) { }

        // *****************************************************************
        /// <summary>
        ///     Initializes the API.
        /// </summary>
        // *****************************************************************
        protected override void OnInitAPI(int regionCountryId)
        {
            // A false result aborts startup with an exception, so the error callback is only
            // registered once the interface has initialized.
            if (SiCCalronorAPI.Instance.InitInstance(regionCountryId) == false)
            {
                throw new ArgumentException("The application startup failed !");
            }
            // redirecting errors from api to catchable event
            SiCAPIMessageHandlerBase.SetErrorCallback(APIError);
        }

        // *****************************************************************
        /// <summary>
        ///     Exits the API.
        /// </summary>
        // *****************************************************************
        protected override void OnExitAPI()
        {
            // reset error redirection
            SiCAPIMessageHandlerBase.SetErrorCallback(null);

            // exit api
            SiCCalronorAPI.Instance.ExitInstance();
            // Forcing a collection and waiting for finalizers right after ExitInstance runs
            // pending finalizers during exit rather than at some later point.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        // *****************************************************************
        /// <summary>
        ///     Initializes the SiCommon resources.
        /// </summary>
        // *****************************************************************
        protected override void OnInitResources(bool onlyStrings)
        {
            // call base
            base.OnInitResources(onlyStrings);

            // init autostart
            SiCalronorCoreResources ResourcesCalronor = new SiCalronorCoreResources();
            SiCalronorSysCoreResources ResourcesCalronorSys = new SiCalronorSysCoreResources();

            // merge resourcedictionaries
            SiCAPIResourceManager ResourceManager = SiCAPIResourceManager.Instance;
            // The base resources are merged first by the base call, then the product set, then the
            // system set; onlyStrings is passed through unchanged to both merges.
            ResourceManager.Merge(ResourcesCalronor, false, onlyStrings);
            ResourceManager.Merge(ResourcesCalronorSys, false, onlyStrings);
        }
    }
}
