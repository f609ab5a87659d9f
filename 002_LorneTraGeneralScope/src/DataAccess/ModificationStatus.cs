/*
 * Enumerates whether an item is unchanged, modified, newly created or removed.
 */
namespace LorneTra.GeneralScope.DataAccess
{    
    public enum ModificationStatus
    {
        Unmodified = 0,
        Modified = 1,
        Created = 2,
        Removed = 3
    }
}
