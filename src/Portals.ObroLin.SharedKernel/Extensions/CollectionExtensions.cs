/*
 * Brings a collection in line with a new set of items, matched by key, and changes it in place.
 * Items whose key is missing from the new set are removed. New keys are added. Each matching pair
 * is handed to updateExisting. The optional callbacks fire after each removal or addition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.SharedKernel.Extensions
{
    public static class CollectionExtensions
    {
        public static void ComplexUpdate<T, TKey>(this ICollection<T> collection,
                                                  IEnumerable<T> updatedItems,
                                                  Func<T, TKey> keySelector,
                                                  Action<T, T> updateExisting = null,
                                                  Action<T> onAdded = null,
                                                  Action<T> onRemoved = null)
        {
            // Materialised once so updatedItems is enumerated a single time and its keys can be
            // looked up repeatedly.
            var updated = updatedItems.ToList();
            var updatedKeys = updated.Select(keySelector).ToList();

            // ToList takes a snapshot of the items to remove first, because removing from the
            // collection while enumerating it would fail.
            foreach (var removed in collection.Where(item => !updatedKeys.Contains(keySelector(item))).ToList())
            {
                collection.Remove(removed);
                onRemoved?.Invoke(removed);
            }

            foreach (var item in updated)
            {
                // Keys are compared with object.Equals, so two null keys match. If the update
                // holds a key twice, the first item is added and the second is passed to
                // updateExisting together with it.
                var existing = collection.FirstOrDefault(current => Equals(keySelector(current), keySelector(item)));
                if (existing == null)
                {
                    collection.Add(item);
                    onAdded?.Invoke(item);
                }
                else
                {
                    updateExisting?.Invoke(existing, item);
                }
            }
        }
    }
}
