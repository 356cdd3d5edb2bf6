/*
 * Names the LON driver and LON interface aliases as string constants.
 */
namespace Bravorio.Communication.Common
{
    public class DeviceAlias
    {
        public const string cLonDriver = "LonDriver";

        public const string cLonInterface = "LonInterface";
    }
}
