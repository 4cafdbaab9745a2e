using System;
using System.ComponentModel;
using Keyence.LJNavigator.Equipments.Properties;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// A property-grid category looked up by key in the localized resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        /// <summary>Initializes a new instance.</summary>
        /// <param name="key">The resource key.</param>
        public LocalizedCategoryAttribute(string key)
            : base(key)
        {
        }

        /// <summary>Looks the key up.</summary>
        /// <param name="value">The resource key.</param>
        /// <returns>The localized category.</returns>
        protected override string GetLocalizedString(string value)
        {
            return LocalizeResource.ResourceManager.GetString(value, LocalizeResource.Culture);
        }
    }

    /// <summary>
    /// A property-grid display name looked up by key in the localized resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>Initializes a new instance.</summary>
        /// <param name="key">The resource key.</param>
        public LocalizedDisplayNameAttribute(string key)
            : base(LocalizeResource.ResourceManager.GetString(key, LocalizeResource.Culture))
        {
        }
    }

    /// <summary>
    /// A property-grid description looked up by key in the localized resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>Initializes a new instance.</summary>
        /// <param name="key">The resource key.</param>
        public LocalizedDescriptionAttribute(string key)
            : base(LocalizeResource.ResourceManager.GetString(key, LocalizeResource.Culture))
        {
        }
    }
}
