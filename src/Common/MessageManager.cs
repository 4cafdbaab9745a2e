using System;
using System.Collections.Generic;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// Passes messages between windows by key.
    /// </summary>
    public static class MessageManager
    {
        private static readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();

        /// <summary>Registers the handler of a key, replacing an earlier one.</summary>
        /// <param name="key">The key.</param>
        /// <param name="handler">The handler.</param>
        public static void RegisterEventHandler<T>(string key, EventHandler<T> handler)
        {
            _handlers[key] = handler;
        }

        /// <summary>Removes the handler of a key.</summary>
        /// <param name="key">The key.</param>
        public static void RemoveEventHandler(string key)
        {
            _handlers.Remove(key);
        }

        /// <summary>Calls the handler of a key, if one is registered.</summary>
        /// <param name="key">The key.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        /// <returns>true when a handler was called.</returns>
        public static bool RaiseEvent<T>(string key, object sender, T e)
        {
            Delegate handler;
            if (!_handlers.TryGetValue(key, out handler))
            {
                return false;
            }
            ((EventHandler<T>)handler)(sender, e);
            return true;
        }
    }

    /// <summary>
    /// Asks a window for a value, which it hands to <see cref="Action"/>.
    /// </summary>
    public class ViewActionEventArgs<T> : EventArgs
    {
        /// <summary>Gets or sets what receives the answer.</summary>
        public Action<T> Action { get; set; }
    }
}
