/*
 * Declares a single parameterless void method, Modified, that each implementer must provide.
 */
namespace weldavia.SL.Core
{
    public interface IModified
    {
        void Modified();
    }
}
