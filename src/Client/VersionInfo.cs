/*
 * Server reply carrying a single client version string.
 */
namespace Template.Client
{
    public class VersionInfo
    {
        public string clientSafeVersion;
    }
}
