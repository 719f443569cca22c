using System.Collections;
using System.Collections.Generic;

using Xi.Contracts.Data;

namespace Xi.Client.ApiClasses
{
    /// <summary>
    /// This class represents the current list of subscriptions being maintained by the Xi
    /// system.
    /// </summary>
    public class XiSubscriptionList : IEnumerable<XiSubscription>
    {
        /// <summary>
        /// The collection of subscriptions we are maintaining.
        /// </summary>
        private List<XiSubscription> _subscriptionsList;
        
        /// <summary>
        /// This method called by the framework to create a new instance of the
        /// subscription list manager class.
        /// </summary>
        internal XiSubscriptionList() 
        {
            // Created once and never replaced, so Count and the indexer always read this same
            // list.
            _subscriptionsList = new List<XiSubscription>();
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _subscriptionsList.GetEnumerator();
        }

        IEnumerator<XiSubscription> IEnumerable<XiSubscription>.GetEnumerator()
        {
            // Enumerates the live list, so Add or Remove during a foreach throws
            // InvalidOperationException.
            return _subscriptionsList.GetEnumerator();
        }

        public XiSubscription this[int idx]
        {
            get
            {
                return (_subscriptionsList == null) ? null : _subscriptionsList[idx];
            }
        }

        public int Count
        {
            get
            {
                return (_subscriptionsList == null) ? 0 : _subscriptionsList.Count;
            }
        }

        /// <summary>
        /// Add the given subscription to the list of subscriptions.
        /// </summary>
        /// <param name="subscription">The subscription to add to the list.</param>
        internal void Add(XiSubscription subscription)
        {
            // No duplicate or null check is made, so the same subscription can be listed twice.
            _subscriptionsList.Add(subscription);
        }

        /// <summary>
        /// Remove the given subscription from the list of subscriptions.
        /// </summary>
        /// <param name="subscription">The subscription to be removed from the list.</param>
        /// <returns>true if the subscripton was filled in the list and removed. Otherwise, false.</returns>
        internal bool Remove(XiSubscription subscription)
        {
            // Removes only the first matching occurrence and returns false when it is absent.
            return _subscriptionsList.Remove(subscription);
        }
    }
}
