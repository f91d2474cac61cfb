/*
 * A Dictionary subclass that adds no members of its own.
 */
using System.Collections.Generic;

namespace Common
{
    public class SDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
