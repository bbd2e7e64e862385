/*
 * Finds an item's position among only the view's items of type TItem, compared with Equals; a null
 * item or no match gives -1.
 */
using System.ComponentModel;
using System.Linq;

namespace RENVINIX.Atlas.Api.Extensions;

public static class CollectionViewExtensions
{
    public static int IndexOf<TItem>(this ICollectionView collectionView, TItem item)
    {
        int index = 0;

        foreach (TItem i in collectionView.OfType<TItem>())
        {
            if (item is not null && Equals(i, item))
            {
                return index;
            }

            index++;
        }

        return -1;
    }
}
