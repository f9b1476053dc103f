using ESAnywhere.ESProperties;

namespace ESAnywhere
{
    public static class Constants
    {
        /// <summary>
        /// Base address of the timesheet services, built from the server's remote and port.
        /// </summary>
        public static string RestUrl = Constant.remote + ":" + Constant.port + "/";
    }
}

namespace ESAnyWhere
{
    /// <summary>
    /// Where a saved entry came from; the values match the Source codes of the other services.
    /// </summary>
    public enum SourceOfData
    {
        Android = 1,
        Windows = 2
    }
}
