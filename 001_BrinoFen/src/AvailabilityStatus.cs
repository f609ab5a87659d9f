/*
 * Enumerates four availability levels, pinning their numeric values from zero to three.
 */
namespace BrinoFen
{
    public enum AvailabilityStatus
    {
        Unavailable = 0,
        Limited = 1,
        AvailableForWeb = 2,
        AvailableForRegistry = 3
    }
}
