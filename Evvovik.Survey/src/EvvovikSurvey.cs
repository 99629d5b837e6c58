using System.Reflection;
using CefSharp;

namespace Evvovik.Survey
{
    /// <summary>
    /// Entry of the survey module. Surveys are shown in the embedded browser, so initializing the module starts the browser engine once.
    /// </summary>
    public static class EvvovikSurvey
    {
        /// <summary>
        /// The assembly that holds the survey data types.
        /// </summary>
        public static Assembly DataAssembly { get; private set; }

        public static void Initialize(Assembly dataAssembly)
        {
            DataAssembly = dataAssembly;
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings());
            }
        }
    }
}
