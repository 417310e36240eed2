/*
 * Per-thread stack of scoped values. Each thread keeps a Hashtable in Sitecore ThreadData, and
 * each closed Switcher type stores one Stack<TValue> in it under ItemsKey. Constructing a switcher
 * pushes a value, Dispose pops the top once and raises Disposed, and CurrentValue peeks. Because
 * Dispose pops whatever is on top, nested switchers must be disposed in reverse order of creation,
 * as nested using blocks do.
 */
using Sitecore.Diagnostics;

using System;
using System.Threading;

namespace LightLDAP.Common
{
    using System.Collections;
    using System.Collections.Generic;

    using Sitecore.Threading;

    public class Switcher<TValue, TSwitchType> : IDisposable
    {
        /// <summary>
        /// Static per closed generic type; ItemsKey fills it lazily.
        /// </summary>
        private static string _itemsKey;
        private static IDictionary Dictionary
        {
            get
            {
                // The ThreadData key includes the managed thread id, so a thread never sees
                // another thread's stacks.
                Hashtable items = ThreadData.GetData("sc_ad_items" + Thread.CurrentThread.ManagedThreadId) as Hashtable;
                if (items == null)
                {
                    items = new Hashtable();
                    ThreadData.SetData("sc_ad_items" + Thread.CurrentThread.ManagedThreadId, items);
                }
                return items;
            }
        }


        /// <summary>
        /// Pushes nothing, yet Dispose still calls Exit, so a subclass using this constructor must
        /// call Enter first.
        /// </summary>
        protected Switcher()
        {
        }

        public Switcher(TValue objectToSwitchTo)
        {
            Enter(objectToSwitchTo);
        }

        public static void Enter(TValue objectToSwitchTo)
        {
            Assert.ArgumentNotNull(objectToSwitchTo, "objectToSwitchTo");
            // The stack is created on the first Enter for this type on this thread.
            GetStack(true).Push(objectToSwitchTo);
        }

        public static void Exit()
        {
            Stack<TValue> stack = GetStack(false);
            // An Exit with no matching Enter fails this assertion instead of popping.
            Assert.IsTrue(stack != null && stack.Count > 0, "Stack is null or empty.");
            stack.Pop();
        }

        /// <summary>
        /// Returns null when no stack exists and createIfEmpty is false.
        /// </summary>
        public static Stack<TValue> GetStack(bool createIfEmpty)
        {
            Stack<TValue> stack = Dictionary[ItemsKey] as Stack<TValue>;
            if (stack == null)
            {
                if (createIfEmpty)
                {
                    stack = new Stack<TValue>();
                    Dictionary[ItemsKey] = stack;
                }
            }
            return stack;
        }

        private int _disposed = 0;

        public virtual void Dispose()
        {
            // The swap from 0 to 1 lets only the first Dispose on an instance pop the stack and
            // raise Disposed; later calls do nothing.
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
            {
                Exit();
                // Copying the delegate to a local means a concurrent remove cannot null it between
                // the check and the call.
                EventHandler<EventArgs> handler = this.disposedHandler;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the current switched value based on type
        /// </summary>
        public static TValue CurrentValue
        {
            get
            {
                Stack<TValue> stack = GetStack(false);
                if ((stack != null) && (stack.Count != 0))
                {
                    return stack.Peek();
                }
                // With no stack, or an empty one, callers get default(TValue), which is null for
                // holder classes.
                return default(TValue);
            }
        }
        
        public static string ItemsKey
        {
            get
            {
                if (_itemsKey == null)
                {
                    // For TSwitchType SizeLimitHolder the key is
                    // "SizeLimitHolderAD_Switcher_State". Threads racing here only compute the
                    // same string twice.
                    _itemsKey = string.Concat(typeof(TSwitchType).Name, "AD_Switcher_State");
                }
                return _itemsKey;
            }
        }

        private EventHandler<EventArgs> disposedHandler; 
        protected event EventHandler<EventArgs> Disposed
        {
            // Lock-free add: retries until CompareExchange finds the field unchanged since it was
            // read, so concurrent subscriptions are not lost.
            add
            {
                var current = disposedHandler;
                EventHandler<EventArgs> original;
                do
                {
                    original = current;
                    var combined = (EventHandler<EventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref disposedHandler, combined, original);
                }
                while (current != original);
            }
            // The same retry loop as add, so concurrent removals are not lost.
            remove
            {
                var current = disposedHandler;
                EventHandler<EventArgs> original;
                do
                {
                    original = current;
                    var reduced = (EventHandler<EventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref disposedHandler, reduced, original);
                }
                while (current != original);
            }
        }
    }
}
