/*
 * Gathers launcher and product versions, command line, launch directory, machine and OS details
 * into one record whose values are fixed at construction, plus a settable setup stage and file
 * identifiers. The constructor formats each four-part version into a dotted string and copies the
 * other arguments straight into properties.
 */
using System;

namespace WelsaZo.Base.Capsel
{
    public class SetupCapsel
    {
        /// <summary>
        /// Typed as the abstract PhaseInfo, so it accepts either PhaseInfo_Ms or PhaseInfo_Sec; the
        /// constructor leaves it null.
        /// </summary>
        public PhaseInfo setup_stage { get; set; }

        /// <summary>
        /// These setters are private, so only the constructor assigns them; callers can read but
        /// not change them afterwards.
        /// </summary>
        public string launcher_ver { get; private set; }
        public string prod_ver { get; private set; }
        public string prod_family { get; private set; }
        public string prod_dist_name { get; private set; }
        public string cmd_line { get; private set; }
        public string launch_dir { get; private set; }
        public string hw_name { get; private set; }
        public string hw_brand { get; private set; }
        public string hw_dist { get; private set; }
        public string hw_model { get; private set; }
        public string hw_indomain { get; private set; }
        public string os_edition { get; private set; }
        public string os_details { get; private set; }
        public string os_version { get; private set; }
        public string file_id { get; set; }
        public string file_name { get; set; }

        public SetupCapsel(
            int launcherMajor, int launcherMinor, int launcherVersion, int launcherRevision,
            string productName, string productFullName, int productMajor, int productMinor, int productVersion, int productRevision,
            string cmdLine, string launchDir,
            string machineName, string isCompany, string machineDistributor, string machineModel, string osEdition, string osDetails, string osVersion, string machineInDomain
        )
        {
            this.launcher_ver = String.Format("{0}.{1}.{2}.{3}", launcherMajor, launcherMinor, launcherVersion, launcherRevision);
            this.prod_family = productName;
            this.prod_dist_name = productFullName;
            this.prod_ver = String.Format("{0}.{1}.{2}.{3}", productMajor, productMinor, productVersion, productRevision);
            this.cmd_line = cmdLine;
            this.launch_dir = launchDir;
            this.hw_name = machineName;
            this.hw_brand = isCompany;
            this.hw_dist = machineDistributor;
            this.hw_model = machineModel;
            this.hw_indomain = machineInDomain;
            this.os_edition = osEdition;
            this.os_details = osDetails;
            this.os_version = osVersion;
            // File fields start as empty strings rather than null and stay publicly settable for
            // later assignment.
            this.file_id = "";
            this.file_name = "";
        }
    }
}
