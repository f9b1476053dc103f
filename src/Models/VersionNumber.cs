/*
 * Describes a version check result: the version string, a logical version number, an iOS link, and
 * a list of companies with their names and ids.
 */
using System.Collections.Generic;

namespace ESAnywhere.Models
{
    public class VersionNumber
    {
        public string VersionNum { get; set; }
        public List<CompanyDetails> CompanyDetailsList { get; set; }
        public string IosURL { get; set; }
        public int LogicalVersion { get; set; }
    }

    public class CompanyDetails
    {
        public string CompanyName { get; set; }
        public int CompanyID {get;set;}
    }
}
