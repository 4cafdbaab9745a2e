using System;

namespace Keyence.LJNavigator.View
{
    /// <summary>
    /// 指定したプロパティの値が false の場合にプロパティを選択できないことを示す属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EnabledConditionAttribute : Attribute
    {
        /// <summary>
        /// 参照するプロパティ名。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public EnabledConditionAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="name">参照するプロパティ名。</param>
        public EnabledConditionAttribute(string name)
        {
            // An empty name, which is the default, makes the converter hide the property instead
            // of disabling it.
            Name = name;
        }
    }
}
