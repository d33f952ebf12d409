/*
 * Holds a single project identifier as a compile-time string constant.
 */
namespace ZentaRa.AppPages.DefaultClass.DBConn
{
    public static class AppConstants
    {
        public const string ProjectId = "zentara";
    }
}
