/*
 * Thin extension helpers for strings, any object, sequences and dictionaries, each wrapping a
 * library call or a short loop; they share no state and need no call order.
 */
namespace System
{
    public static class StringExtentionMethods
    {
        public static bool IsNullOrEmpty(this string self) => string.IsNullOrEmpty(self);

        public static string FormatWith(this string format, params object[] args) => string.Format(format, args);
    }

    public static class ObjectExtentionMethods
    {
        /// <summary>
        /// Runs the action on the object and returns the object, for chaining.
        /// </summary>
        public static T Apply<T>(this T self, Action<T> action)
        {
            action(self);
            return self;
        }
    }

    public static class CollectionExtentionMethods
    {
        /// <summary>
        /// Enumerates the sequence right away, unlike a lazy LINQ query.
        /// </summary>
        public static void Foreach<T>(this IEnumerable<T> self, Action<T> action)
        {
            foreach (var item in self)
            {
                action(item);
            }
        }

        public static IEnumerable<T> AppendItem<T>(this IEnumerable<T> self, T item) => self.Append(item);

        /// <summary>
        /// A missing key gives default, such as 0 for int values, so it cannot be told apart from a
        /// stored 0.
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key)
            => self.TryGetValue(key, out var value) ? value : default;

        /// <summary>
        /// The factory runs only when the key is missing, and it receives that key.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key, Func<TKey, TValue> factory)
        {
            if (!self.TryGetValue(key, out var value))
            {
                value = factory(key);
                self.Add(key, value);
            }
            return value;
        }
    }
}
