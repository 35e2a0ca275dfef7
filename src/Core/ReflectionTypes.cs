namespace SolmeTix.Trimming
{
    /// <summary>
    /// The types the program finds by reflection, registered at load time.
    /// </summary>
    public static class ReflectionTypes
    {
        static readonly List<Type> _types = new List<Type>();

        public static void Register(Type type)
        {
            lock (_types)
            {
                if (!_types.Contains(type))
                {
                    _types.Add(type);
                }
            }
        }

        internal static Type[] Types
        {
            get
            {
                lock (_types)
                {
                    return _types.ToArray();
                }
            }
        }
    }
}
