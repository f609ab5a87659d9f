/*
 * Lets a type expose its DataProviderInfo through a read-only property.
 */
namespace BrinoFen
{
    public interface IDataProviderInfoComprising
    {
        DataProviderInfo DataProviderInfo
        {
            get;
        }
    }
}
