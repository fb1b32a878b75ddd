/*
 * Declares an attribute class with only a public parameterless constructor and no other members.
 */
namespace System.Runtime.CompilerServices
{
    public class SuppressIldasmAttribute : Attribute
    {
        public SuppressIldasmAttribute() { }
    }
}
