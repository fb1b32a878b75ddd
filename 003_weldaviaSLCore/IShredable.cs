/*
 * Declares a single parameterless void method, Shred, that each implementer must provide.
 */
namespace weldavia.SL.Core
{
    public interface IShredable
    {
        void Shred ();
    }
}
