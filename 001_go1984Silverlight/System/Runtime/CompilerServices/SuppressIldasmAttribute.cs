/*
 * Declares an empty attribute class that has no members and no behaviour.
 */
#region R# generated code

#pragma warning disable 1591

namespace System.Runtime.CompilerServices
{
    public class SuppressIldasmAttribute : Attribute {}
}

#pragma warning restore 1591
#endregion
