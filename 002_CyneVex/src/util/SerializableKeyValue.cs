
/*
 * A generic key and value pair with public settable properties.
 */
namespace CyneVex.util
{
    public class SerializableKeyValue<T1, T2>
    {
        public T1 Key { get; set; }
        public T2 Value { get; set; }
    }
}
