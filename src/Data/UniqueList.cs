/*
 * List of non-empty strings with no duplicates, usable as a Sitecore cache value. Its members hide
 * the List<string> mutators with new, skipping duplicates, keeping dataLength equal to the sum of
 * item lengths, and raising DataLengthChanged after each change that alters the list. Calls made
 * through a List<string> or IList reference reach the base methods and bypass all of this.
 */
using Sitecore.Caching;
using Sitecore.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace LightLDAP.Data
{
    public class UniqueList : List<string>, ICacheable
    {
        #region Data lengch changed
        public event DataLengthChangedDelegate DataLengthChanged;

        #endregion

        #region Data Length
        /// <summary>
        /// Running total of item character counts, returned by GetDataLength.
        /// </summary>
        private int dataLength = 0;
        #endregion
        /// <summary>
        /// The base is filled with distinct items before the empty check runs, and the total counts
        /// only the kept items: {"a","bb","a"} becomes ["a","bb"] with dataLength 3. The
        /// constructor raises no event.
        /// </summary>
        public UniqueList(IEnumerable<string> collection) : base(collection.Distinct())
        {
            this.Cacheable = true;

            if (collection.Count() > 0)
            {
                Assert.IsNull(collection.FirstOrDefault(s => string.IsNullOrEmpty(s)), "the list contains null or empty value");

                dataLength = this.Sum(s => s.Length);
            }
        }

        #region Inhereted methods
        public new void Add(string item)
        {
            Assert.ArgumentNotNullOrEmpty(item, "item");
            // Uses the default ordinal comparison, so "A" and "a" are both kept. A duplicate is
            // ignored silently and no event fires.
            if (!this.Contains(item))
            {
                base.Add(item);
                dataLength = dataLength + item.Length;
                this.InvokeDataLengthChanged(this);
            }
        }
        public new void AddRange(IEnumerable<string> collection)
        {
            if (collection.Count() > 0)
            {
                Assert.IsNull(collection.FirstOrDefault(s => string.IsNullOrEmpty(s)), "the list contains null or empty value");

                // Drops items already in the list, then repeats inside the input: list ["a"] plus
                // ["a","b","b"] adds only "b" and grows dataLength by 1.
                string[] distinctItems = collection.Where(s => !this.Contains(s)).Distinct().ToArray();

                if (distinctItems.Count() > 0)
                {
                    base.AddRange(distinctItems);
                    dataLength = dataLength + distinctItems.Sum(s => s.Length);
                    this.InvokeDataLengthChanged(this);
                }
            }
        }
        public new bool Remove(string item)
        {
            Assert.ArgumentNotNullOrEmpty(item, "item");
            bool result = base.Remove(item);
            // The length is subtracted and the event raised only if an item was actually removed.
            if (result)
            {
                dataLength = dataLength - item.Length;
                this.InvokeDataLengthChanged(this);
            }

            return result;
        }
        public new int RemoveAll(System.Predicate<string> match)
        {
            // Matching items are captured before removal so their lengths can be subtracted; match
            // runs twice for each item.
            string[] matchedItems = this.Where(s => match.Invoke(s)).ToArray();

            int result = 0;

            if (matchedItems.Count() > 0)
            {
                result = base.RemoveAll(match);

                dataLength = dataLength - matchedItems.Sum(s => s.Length);
                this.InvokeDataLengthChanged(this);
            }

            return result;
        }

        public new void RemoveAt(int index)
        {
            // ElementAt throws on a bad index before anything changes, leaving dataLength intact.
            string item = this.ElementAt(index);

            base.RemoveAt(index);
            dataLength = dataLength - item.Length;
            this.InvokeDataLengthChanged(this);
        }
        public new void RemoveRange(int index, int count)
        {
            int top = index + count;

            // Captures items in [index, index+count): index 1, count 2 takes items 1 and 2. If
            // base.RemoveRange then rejects the range, dataLength is unchanged.
            string[] items = this.Where((s, i) => i >= index && i < top).ToArray();

            base.RemoveRange(index, count);

            dataLength = dataLength - items.Sum(s => s.Length);
            this.InvokeDataLengthChanged(this);
        }
        public new void Insert(int index, string item)
        {
            Assert.ArgumentNotNullOrEmpty(item, "item");

            // As with Add, a duplicate is skipped without an event.
            if (!this.Contains(item))
            {
                base.Insert(index, item);
                dataLength = dataLength + item.Length;
                this.InvokeDataLengthChanged(this);
            }

        }
        public new void InsertRange(int index, IEnumerable<string> collection)
        {
            Assert.IsNull(collection.FirstOrDefault(s => string.IsNullOrEmpty(s)), "the list contains null or empty value");

            // The same dedup rule as AddRange: items already present and repeats inside the input
            // are dropped before inserting at index.
            string[] distinctItems = collection.Where(s => !this.Contains(s))
                                               .Distinct().ToArray();

            if (distinctItems.Count() > 0)
            {
                base.InsertRange(index, distinctItems);
                dataLength = dataLength + distinctItems.Sum(s => s.Length);
                this.InvokeDataLengthChanged(this);
            }
        }
        #endregion
        #region Helper methods
        private void InvokeDataLengthChanged(ICacheable obj)
        {
            // Copying to a local keeps a concurrent unsubscribe from nulling the delegate between
            // the check and the call.
            DataLengthChangedDelegate dataLengthChanged = this.DataLengthChanged;
            if (dataLengthChanged != null)
            {
                dataLengthChanged(obj);
            }
        }
        public long GetDataLength()
        {
            return this.dataLength;
        }
        #endregion
        #region ICacheable Members
        public bool Cacheable { get; set; }
        /// <summary>
        /// Reports the list as mutable; size changes are signalled through DataLengthChanged
        /// instead.
        /// </summary>
        public bool Immutable
        {
            get { return false; }
        }
        #endregion
    }
}
