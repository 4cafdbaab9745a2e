using System;

namespace Keyence.LJNavigator.View
{
    /// <summary>
    /// 指定したプロパティの値が null の場合にプロパティを表示しないことを示す属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NullInvisibleAttribute : Attribute
    {
        /// <summary>
        /// 参照するプロパティ名。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public NullInvisibleAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="name">参照するプロパティ名。</param>
        public NullInvisibleAttribute(string name)
        {
            // An empty name, which is the default, makes the converter always hide the property.
            Name = name;
        }
    }
}
