using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// ildasmケアのための属性
    /// </summary>
	public class SuppressIldasmAttribute : Attribute
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SuppressIldasmAttribute() : base() { }
    }
}
