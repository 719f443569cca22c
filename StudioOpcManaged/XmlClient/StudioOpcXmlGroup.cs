/*
 * Groups a fixed number of OPC XML-DA items and runs reads, writes and a subscription for them
 * against an XmlServer, reporting values, statuses and trace messages through
 * IStudioOpcClientCallBacks. PerformReadRequest and PerformWriteRequest split the pending request
 * into chunks, and each chunk becomes one server request. Where a request folds items that share a
 * path into one entry, _itemToItemValue records which reply slot serves each item, so CompleteRead
 * and CompleteWrite can hand every reply value back to OnDataChange. SetActive and SetSubscription
 * raise a change flag that UpdateSubscription consumes to cancel and rebuild the subscription, and
 * OnSubscriptionData routes incoming values through _subscriptionItems. SetItem must fill the item
 * slots before any request is built, because those requests read every slot they cover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using xmldanet;
using xmldanet.xmlda;
using System.Windows.Forms;

namespace StudioOpcManaged.XmlClient
{
    public class StudioOpcXmlGroup
    {
        /// <summary>
        /// Starts true, so the first UpdateSubscription call always cancels (a no-op without a
        /// handle) and, if the subscription is enabled, creates a fresh subscription even when
        /// nothing was set beforehand.
        /// </summary>
        private bool _subscriptionChanged = true;
        /// <summary>
        /// One slot per configured item, indexed by the zero-based item number; the length is fixed
        /// by the constructor and each slot stays null until SetItem fills it.
        /// </summary>
        private StudioOpcXmlItem[] _items;
        private bool _enabled;
        private bool _subscriptionEnabled;
        /// <summary>
        /// Serves both as the requested sampling rate in CreateSubscription and as the millisecond
        /// threshold in NeedSubscriptionPoll.
        /// </summary>
        private uint _publishRate;
        private string _startingNode;
        private int _number;
        /// <summary>
        /// Held as text and parsed with Int32.Parse when the subscription is created, so it must
        /// contain an integer by then or CreateSubscription traces an error.
        /// </summary>
        private string _pingRate;
        /// <summary>
        /// Handle written by server.Subscribe; null means this group holds no subscription, and
        /// UpdateSubscription treats null while enabled as a reason to subscribe again.
        /// </summary>
        private string _subscriptionHandle;
        private bool _refreshOnStartup;

        /// <summary>
        /// Static, so Subscribe and SubscriptionCancel calls from every group instance are
        /// serialized on this one lock.
        /// </summary>
        private static object _subscriptionLock = new object();
        /// <summary>
        /// Static lookup from the XML-DA quality enum to the Opc.Da quality bits, shared by all
        /// groups and read only by GetStatusCode.
        /// </summary>
        private static Dictionary<qualityBits, Opc.Da.qualityBits> _qualityMap = new Dictionary<qualityBits,Opc.Da.qualityBits>();

        /// <summary>
        /// Runs once per application domain before first use; a failure while filling the map is
        /// shown in a message box instead of escaping the type initializer.
        /// </summary>
        static StudioOpcXmlGroup()
        {
            try
            {
                // initialize quality map.
                _qualityMap.Add(xmldanet.xmlda.qualityBits.bad,                        Opc.Da.qualityBits.bad);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badCommFailure,             Opc.Da.qualityBits.badCommFailure);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badConfigurationError,      Opc.Da.qualityBits.badConfigurationError);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badDeviceFailure,           Opc.Da.qualityBits.badDeviceFailure);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badLastKnownValue,          Opc.Da.qualityBits.badLastKnownValue);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badNotConnected,            Opc.Da.qualityBits.badNotConnected);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badOutOfService,            Opc.Da.qualityBits.badOutOfService);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badSensorFailure,           Opc.Da.qualityBits.badSensorFailure);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.badWaitingForInitialData,   Opc.Da.qualityBits.badWaitingForInitialData);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.good,                       Opc.Da.qualityBits.good);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.goodLocalOverride,          Opc.Da.qualityBits.goodLocalOverride);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.uncertain,                  Opc.Da.qualityBits.uncertain);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.uncertainEUExceeded,        Opc.Da.qualityBits.uncertainEUExceeded);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.uncertainLastUsableValue,   Opc.Da.qualityBits.uncertainLastUsableValue);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.uncertainSensorNotAccurate, Opc.Da.qualityBits.uncertainSensorNotAccurate);
                _qualityMap.Add(xmldanet.xmlda.qualityBits.uncertainSubNormal,         Opc.Da.qualityBits.uncertainSubNormal);
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Zero-based group number; every trace message adds 1 to it, and to item indexes, for
        /// display.
        /// </summary>
        public int Number { get { return _number; }set { _number = value; }  }
        public bool SubscriptionChanged { get { return _subscriptionChanged; } set { _subscriptionChanged = value; } }
        public string SubscriptionHandle { get { return _subscriptionHandle; } set { _subscriptionHandle = value; } }

        #region Public properties
        /// <summary>
        /// Allocates numItems empty slots and keeps the starting node that SetItem later hands to
        /// each item; nGroup becomes Number.
        /// </summary>
        internal StudioOpcXmlGroup(int nGroup, int numItems, bool bRefreshNodesOnStartup, string pszStartingNode)
        {
            _number = nGroup;
            _items = new StudioOpcXmlItem[numItems];
            _refreshOnStartup = bRefreshNodesOnStartup;
            _startingNode = pszStartingNode;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Validates the index, parses the node id and replaces the slot with a new item whose
        /// ItemIndex is nItem. ReadArrays later relies on ItemIndex matching the slot position.
        /// Example: with 5 slots, nItem 5 is rejected and traced as item 6 of the group.
        /// </summary>
        internal bool SetItem(int nItem, string pszItemPath, string pszNodeId, bool bActive)
        {
            if (nItem >= _items.Length || nItem < 0)
            {
                Trace(String.Format(Strings.SetItem, nItem+1, _number+1));
                return false;
            }

            try
            {
                int id = -1;

                // A null or empty node id leaves id at -1. A non-numeric id makes Convert.ToInt32
                // throw, which is caught below, traced and reported as false.
                if(!String.IsNullOrEmpty(pszNodeId))
                {
                    id = Convert.ToInt32(pszNodeId);
                } 

                // Every item of the group gets the same starting node.
                _items[nItem] = new StudioOpcXmlItem(pszItemPath, id, bActive, nItem, _startingNode);                

                return true;
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.ConvertTypeException, _number+1, nItem+1, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Only an out-of-range index yields false; an exception is traced and still returns true.
        /// The change flag is raised only when the active state actually flips.
        /// </summary>
        internal bool SetActive(int nItem, bool bActive)
        {
		    try
            {
                // check index.
			    if (nItem >= _items.Length || nItem < 0)
                {
				    Trace(String.Format(Strings.SetActiveInvalidItem, _number+1, nItem+1));
				    return false;
			    }

			    // save the value.
			    bool ret = _items[nItem].Active;
                _items[nItem].Active = bActive;

                // check the subscription changed..
               lock (this)
		       {
                   // A flag that is already true stays true until UpdateSubscription consumes it;
                   // this only ever sets it, never clears it.
                   if(!_subscriptionChanged)
                   {
                       _subscriptionChanged = (ret != _items[nItem].Active);
                   }
               }
            }
            catch (Exception e)
            {
			    Trace(String.Format(Strings.SetActiveException, _number+1, nItem+1, e.Message));
            }

            return true;
        }

        /// <summary>
        /// Without groupChanged, the flag is recomputed from whether the enable state or publish
        /// rate differs from the stored one, and both are stored. With groupChanged, a rebuild is
        /// forced and the stored enable state and rate are left as they were.
        /// </summary>
        internal bool SetSubscription(bool enable, uint publishRate, bool groupChanged)
        {
            try
            {
                if (!groupChanged)
				{
					// Example: stored rate 1000 and enabled, called with enable true and rate 500,
					// gives true because the rate differs.
					_subscriptionChanged = ((enable != _subscriptionEnabled) || (_publishRate != publishRate));
                    _subscriptionEnabled = enable;
					_publishRate = publishRate;
				}
				else
				{
					_subscriptionChanged = true;
				}
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.SetSubscriptionException, _number+1, e.Message));
            }

            return true;
        }

        /// <summary>
        /// Stored and returned only; it is separate from SubscriptionEnabled, which only
        /// SetSubscription changes.
        /// </summary>
        public bool Enable
        {
		    get { return _enabled; }
		    set { _enabled = value; }
        }

        public bool SubscriptionEnabled { get { return _subscriptionEnabled; } }
        public bool Dead { get; set; }

        /// <summary>
        /// True only when subscribed and more than _publishRate milliseconds have passed since
        /// OnSubscriptionData last stamped _lastPoll. Before any data arrives _lastPoll holds
        /// DateTime.MinValue, so the first check after enabling is true. Example: rate 1000, last
        /// data 1500 ms ago, gives true.
        /// </summary>
        public bool NeedSubscriptionPoll
        {
            get
            {
                try
                {
                    if(!_subscriptionEnabled) 
                    {
					    return false;
                    }

				    // Uses local time, matching the DateTime.Now stamp written in
				    // OnSubscriptionData.
				    TimeSpan timeElapsed = DateTime.Now - _lastPoll;

				    if(timeElapsed.TotalMilliseconds > _publishRate) 
                    {
					    return true;
                    }
				    
				    return false;
                }
                catch (Exception e)
                {
                    Trace(String.Format(Strings.SetSubscriptionException, _number+1, e.Message));
                    return false;
                }        
            }
        }

        /// <summary>
        /// Does nothing when no handle is held. Otherwise it cancels under the static lock, and the
        /// finally block clears the handle even if the cancel throws, so the next
        /// UpdateSubscription creates a new subscription instead of reusing the old handle.
        /// </summary>
        public void CancelSubscription(XmlServer server)
        {
            try
            {
                if (_subscriptionHandle == null)
                {
					return;
                }

                // Passed by reference into SubscriptionCancel; its value afterwards is not
                // inspected here.
                string returnCode = "1";

                lock(_subscriptionLock)
                {
                    server.SubscriptionCancel(_subscriptionHandle, ref returnCode);
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.CancelSubscriptionException, _number+1, e.Message));
            }
            finally
            {
                _subscriptionHandle = null;
            }
        }

        /// <summary>
        /// Builds one subscribe entry per active item. For each entry it appends a list holding
        /// that item's index to _subscriptionItems and sets the entry's ClientItemHandle to the
        /// entry's position. Example: item 0 active, item 1 inactive and item 2 active give handles
        /// "0" and "1" and _subscriptionItems [[0],[2]].
        /// </summary>
        private void CreateSubscription(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                // build a list of the items.
                SubscribeRequestItemList itemList = new SubscribeRequestItemList();

                // Buffering is switched off and marked as not specified, while the sampling rate
                // below is marked as specified, so only the rate goes into the request.
                itemList.EnableBuffering = false;
                itemList.EnableBufferingSpecified = false;
                // Cast from uint; the same value also drives NeedSubscriptionPoll.
                itemList.RequestedSamplingRate = (int)_publishRate;
                itemList.RequestedSamplingRateSpecified = true;

                List<SubscribeRequestItem> items = new List<SubscribeRequestItem>();
				// Rebuilt on every subscribe, so handles from the new reply are always resolved
				// against the entry list that produced them.
				_subscriptionItems = new List<List<int>>();
				Dictionary<string, int> map = new Dictionary<string, int>();

                for (int ii = 0; ii < _items.Length; ii++)
                {
                    if (_items[ii].Active)
                    {
                        // check for duplicates.
                        if (map.ContainsKey(_items[ii].ItemPath))
                        {
                            _subscriptionItems[map[_items[ii].ItemPath]].Add(ii);
                        }
                        else
                        {
                            // create the request item.
                            SubscribeRequestItem item = new SubscribeRequestItem();
						    // Appends the list before the request is added, so items.Count is the
						    // index of the list just created.
						    _subscriptionItems.Add(new List<int>());
						    _subscriptionItems[items.Count].Add(ii);
                            // The handle is the entry position, not the item index;
                            // OnSubscriptionData turns it back into item indexes through
                            // _subscriptionItems.
                            item.ClientItemHandle = items.Count.ToString();
                            item.ItemName = _items[ii].ItemPath;
                            items.Add(item);
                        }
                    }
                }

				itemList.Items = items.ToArray();

				// specify request options.
                RequestOptions options = new RequestOptions();
                
				options.ReturnItemTime = true;
                // Identifies the group in the request by its zero-based number.
                options.ClientRequestHandle = _number.ToString();

				// setup timeout and issue request.
				server.Timeout = 10000;
                SubscribeReplyItemList replyItemList = null;
                OPCError[] errors = null;

                lock(_subscriptionLock)
                {
                    // Runs under the static lock shared with SubscriptionCancel. It writes the new
                    // handle straight into _subscriptionHandle and returns initial values in
                    // replyItemList.
                    server.Subscribe(options, itemList, true, Int32.Parse(PingRate), out replyItemList, out errors, out _subscriptionHandle);
                }

                // Each server error is traced, but any values that did come back are still
                // delivered below.
                if(errors != null)
                {
                    foreach(OPCError error in errors)
                    {
                        callbacks.Trace(String.Format(Strings.SubscribeCreateError, _number+1, error.Text));
                    }
                }

                // check if the subscribe was successful.
                if(replyItemList != null)
                {
                    // Initial values go through the same path as later subscription data, which
                    // also stamps _lastPoll.
                    int count = replyItemList.Items.Length;

                    for(int ii = 0; ii < count; ii++)
                    {
                        OnSubscriptionData(replyItemList.Items[ii].ItemValue, callbacks);
                    }              
                }
            }
            catch (Exception e)
            {
                callbacks.Trace(String.Format(Strings.SubscribeError, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Stamps _lastPoll before any checks, so even a null value or a bad handle postpones the
        /// next poll by a full period. The handle is then resolved to every item index recorded for
        /// that entry. Example: handle "1" with _subscriptionItems [[0],[2]] delivers the value to
        /// item 2.
        /// </summary>
        internal void OnSubscriptionData(ItemValue itemValue, IStudioOpcClientCallBacks callbacks)
        {
			_lastPoll = DateTime.Now;

            try
            {
                if (itemValue == null)
                {
                    return;
                }

				int handle = Convert.ToInt32(itemValue.ClientItemHandle);

				// A handle past the end of the entry list is traced and dropped instead of
				// throwing on the index.
				if (_subscriptionItems.Count <= handle)
				{
					callbacks.Trace(String.Format(Strings.InvalidResponse, _number+1, handle+1));
					return;
				}

				foreach(int index in _subscriptionItems[handle])
				{
					// A null type makes OnDataChange treat this as subscription data when it
					// traces item errors.
					OnDataChange(index, itemValue, callbacks, null);
				}
            }
            catch (Exception e)
            {
                callbacks.Trace(String.Format(Strings.ConvertTypeGroupException, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Reads and clears the change flag under lock(this), then cancels and, if enabled,
        /// re-creates the subscription outside that lock. A disabled group is therefore only
        /// cancelled.
        /// </summary>
        internal void UpdateSubscription(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                bool changed = false;
                
                lock (this)
                {
                    // Also fires when enabled without a handle, for example after
                    // CancelSubscription cleared it or a failed subscribe left it null.
                    changed = _subscriptionChanged || (_subscriptionEnabled && _subscriptionHandle == null);
                    _subscriptionChanged = false;
                }

                if (!changed)
                {
                    return;
                }

                // send cancel request.
                CancelSubscription(server);
                
                // send new request if enabled.
                if(_subscriptionEnabled) 
                {
                    CreateSubscription(server, callbacks);

                    // Reported after every creation attempt, since CreateSubscription catches its
                    // own exceptions and traces them instead of throwing.
                    callbacks.OnUpdateStatus(
                        _number,
                        StatusType.eReadStatus,
                        new StudioXmlStatus(1, String.Format(Strings.Subscriptionstatus)));
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Set by the caller; PerformReadRequest and PerformWriteRequest consume their request,
        /// signal Completed and reset the property to null.
        /// </summary>
        internal StudioXmlReadRequest ReadRequestPending { get; set; }
        internal StudioXmlWriteRequest WriteRequestPending { get; set; }

        /// <summary>
        /// Async completion for BeginRead. AsyncState carries the item map that Read passed along,
        /// so a newer request that overwrites _itemToItemValue cannot shift how this reply is
        /// mapped.
        /// </summary>
        private void ReadResult(IAsyncResult ar)
        {
            try
            {
                ReplyItemList replyList;
                OPCError[] errors;
                ReplyBase reply = _asyncServer.EndRead(ar, out replyList, out errors);
                CompleteRead(reply, replyList, errors, _asyncCallBacks, (int[])ar.AsyncState);
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.ReadException, _number + 1, e.Message));
                // With a null replyList, CompleteRead reports a read error status and still calls
                // OnCompleteRead from its finally block.
                CompleteRead(null, null, null, _asyncCallBacks);
            }
        }

        /// <summary>
        /// First reports the server state as connection status, shifted by one from the enum value.
        /// A missing reply list becomes a read error status carrying the first server error text
        /// when there is one. Otherwise reply values are handed out per requested item, or, without
        /// callbacks, only used to learn item data types.
        /// </summary>
        private void CompleteRead(ReplyBase reply, ReplyItemList replyList, OPCError[] err, IStudioOpcClientCallBacks callbacks, int[] itemToItemValue = null)
        {
            // Prefers the map passed in by an async completion; synchronous callers pass none and
            // use the map the last request left in the field.
            int[] _itemToItemValue = itemToItemValue ?? this._itemToItemValue;
            try
            {
                if (callbacks != null && reply != null)
                {
                    callbacks.OnUpdateStatus(
                        _number,
                        StatusType.eConnectionStatus ,
                        new StudioXmlStatus((int)reply.ServerState + 1, reply.ServerState.ToString()));
					
                }

                if (replyList == null)
                {
                    if (callbacks != null)
                    {
                        if (err != null && err.Length > 0)
                        {
                            callbacks.OnUpdateStatus(
                                _number,
                                StatusType.eReadStatus,
                                new StudioXmlStatus(-1, String.Format(Strings.Errormessage, err[0].Text)));
                        }
                        else
                        {
                            callbacks.OnUpdateStatus(
                                _number,
                                StatusType.eReadStatus,
                                new StudioXmlStatus(-1, String.Format(Strings.ReadError)));
                        }
                    }
                    return;
                }
                else
                {
                    ItemValue[] itemValue = replyList.Items;

                    // The count comes from the item map, not the reply, so items folded onto one
                    // reply entry each get their own delivery.
                    int itemCount = _itemToItemValue.Length;

                    // Item numbers are rebuilt from the first reply entry's handle. Read gives
                    // that entry the absolute index of the chunk's first item, and items are then
                    // taken in order from there, which presumes the reply lists entries in request
                    // order. Example: a chunk at 10 with paths A, B, A has map [0,1,0], so items
                    // 10, 11 and 12 receive reply entries 0, 1 and 0.
                    int indexGroup = Convert.ToInt32(itemValue[0].ClientItemHandle);

                    if (callbacks != null)
                    {
                        // pass data changes back to callback.
                        for (int ii = 0; ii < itemCount; ii++)
                        {
                            OnDataChange(ii + indexGroup, itemValue[_itemToItemValue[ii]], callbacks, "Read");
                        }
                    }
                    else
                    {
                        // With null callbacks, as RetrieveItemTypes calls it, no values are
                        // delivered; only DataType is learned for later write conversions.
                        for (int ii = 0; ii < itemCount; ii++)
                        {
                            int nItem = ii + indexGroup;

                            // update the item with the retrieved data.
                            StudioOpcXmlItem item = _items[nItem];
					
                            ItemValue value = itemValue[_itemToItemValue[ii]];
                            
                            // A non-null ResultID marks a per-item server error, and such items
                            // keep their previous DataType.
                            if (itemValue[_itemToItemValue[ii]].ResultID == null && value.Value != null)
					        {
						        item.DataType = value.Value.GetType();
					        }
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.CompleteReadException, _number+1, e.Message));
            }
            finally
            {
                // Runs on every path, including the early return above, so a read with callbacks
                // always ends with OnCompleteRead.
                if (callbacks != null)
                    callbacks.OnCompleteRead(_number);
            }
        }

        /// <summary>
        /// Records the server and callbacks for async completions and Trace, then issues the
        /// pending read in chunks of MaxItemsPerRead. A limit of 0 or less means a single chunk.
        /// With async reads, success is reported once the requests are issued, not when their
        /// replies arrive.
        /// </summary>
        internal void PerformReadRequest(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                _asyncServer = server;
                _asyncCallBacks = callbacks;

                if (ReadRequestPending == null)
                {
                    return;
                }

                // Ceiling division. Example: 25 items with a limit of 10 gives 2 here, plus 1 for
                // the remainder, so 3 chunks covering [0,10), [10,20) and [20,25).
                int nChunks = (ReadRequestPending.MaxItemsPerRead > 0)?_items.Length / ReadRequestPending.MaxItemsPerRead:1;

                if (ReadRequestPending.MaxItemsPerRead > 0 && _items.Length % ReadRequestPending.MaxItemsPerRead != 0)
                {
                    nChunks += 1;
                }

                // loop over chunks.
                for (int ii = 0; ii < nChunks; ii++)
                {
                    // compute chunk start and length.
                    int startIndex = ii * ReadRequestPending.MaxItemsPerRead;
                    int toIndex = startIndex + ReadRequestPending.MaxItemsPerRead;

                    // Clips the last chunk to the item count. A limit of 0 makes the single chunk
                    // span every item.
                    if (toIndex > _items.Length || ReadRequestPending.MaxItemsPerRead == 0)
                        toIndex = _items.Length;

                    int itemsToRead = toIndex - startIndex;

                    // The start passed equals startIndex. The first chunk that fails ends the
                    // request with an error status, and later chunks are not sent.
                    if (!Read(server, callbacks, ii * ReadRequestPending.MaxItemsPerRead, itemsToRead, ReadRequestPending.MaxAging, ReadRequestPending.Async))
                    {
                        ReadRequestPending.Status = new StudioXmlStatus(
                            -1,
                            String.Format(Strings.ReadError));

                        // Signals waiters only after Status is set, so they read the final status;
                        // the pending request is then cleared.
                        ReadRequestPending.Completed.Set();
                        ReadRequestPending = null;

                        return;
                    }
                }

                ReadRequestPending.Status = new StudioXmlStatus(
                                1,
                                String.Format(Strings.ReadStatus));

                callbacks.OnUpdateStatus(
                    _number,
                    StatusType.eReadStatus,
                    new StudioXmlStatus(1, String.Format(Strings.ReadStatus)));

                // clean up.
                ReadRequestPending.Completed.Set();
                ReadRequestPending = null;
            }
            catch (Exception e)
            {
                callbacks.OnUpdateStatus(
                    _number,
                    StatusType.eReadStatus,
                    new StudioXmlStatus(-1, String.Format(Strings.ReadError)));

                ReadRequestPending.Status = new StudioXmlStatus(-1, String.Format(Strings.ReadError));
                ReadRequestPending.Completed.Set();
                ReadRequestPending = null;
                callbacks.Trace(String.Format(Strings.ReadGroupException, _number+1, e.Message));
            }
        }


        /// <summary>
        /// Builds a read for count items starting at startIndex and folds repeated paths into one
        /// entry. _itemToItemValue[ii] holds the entry that serves the item at startIndex+ii, and
        /// each entry's handle is the absolute index of its first item. A synchronous read
        /// completes immediately through CompleteRead; an async read hands its map to BeginRead. It
        /// returns false only when an exception is caught.
        /// </summary>
        public bool Read(XmlServer server, IStudioOpcClientCallBacks callbacks, int startIndex, int count, int nMaxAging, bool bAsync)
        {
            try
            {
                // build a list of the required items.
                Dictionary<string, int> map = new Dictionary<string, int>();

                ReadRequestItemList itemList = new ReadRequestItemList();
                List<ReadRequestItem> items = new List<ReadRequestItem>();
				// Replaces the shared field, so the synchronous CompleteRead below reads exactly
				// this request's map.
				_itemToItemValue = new int[count];

                for (int ii = 0; ii < count; ii++)
                {
                    StudioOpcXmlItem item = _items[ii + startIndex];

                    if (map.ContainsKey(item.ItemPath))
                    {
                        _itemToItemValue[ii] = map[item.ItemPath];
                        continue;
                    }
                    else
                    {
                        map.Add(item.ItemPath, items.Count);
                        _itemToItemValue[ii] = items.Count;

                        // create request.
                        ReadRequestItem request = new ReadRequestItem();
                        request.ItemName = item.ItemPath;
                        request.MaxAge = nMaxAging;
                        // For a MaxAge of 0 or less, the per-item value is marked as not
                        // specified, so it is left out of the serialized request; the list-level
                        // MaxAge below is always set.
                        request.MaxAgeSpecified = nMaxAging > 0;
                        request.ClientItemHandle = (ii + startIndex).ToString();

                        items.Add(request);
                    }
                }

                itemList.Items = items.ToArray();
                itemList.MaxAge = nMaxAging;

                // specify request options.
                RequestOptions options = new RequestOptions();

                options.ReturnErrorText = true;
                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                // Names and paths are not asked for in the reply; CompleteRead maps results by
                // handle and position instead.
                options.ReturnItemName = false;
                options.ReturnItemPath = false;

                if (bAsync)
                {
                    // the async reply is mapped with this request's own item map.
                    _asyncCallBacks = callbacks;
                    server.BeginRead(options, itemList, ReadResult, _itemToItemValue);
                }
                else
                {
                    OPCError[] errors;
                    ReplyItemList replyList;

                    ReplyBase reply = server.Read(options, itemList, out replyList, out errors);
                    CompleteRead(reply, replyList, errors, callbacks);
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.ReadException, _number+1, e.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts one reply entry into an OpcValue for item numItem. An entry with a ResultID is
        /// only traced, with wording chosen by type ("Write", "Read" or anything else for
        /// subscription data). Otherwise quality, value and timestamp are filled, and the callback
        /// fires only for a non-null value.
        /// </summary>
        private void OnDataChange(int numItem, ItemValue itemValue, IStudioOpcClientCallBacks callbacks, string type)
        {
            try
            {
                // build the value.
                OpcValue value = new OpcValue();
                StudioOpcXmlItem item = _items[numItem];

                if (itemValue.ResultID != null)
                {
                    if (type == "Write")
                        callbacks.Trace(String.Format(Strings.WriteItem, _number+1, numItem+1, item.ItemPath, itemValue.ResultID.Name));
                    else if (type == "Read")
                        callbacks.Trace(String.Format(Strings.ReadItem, _number+1, numItem+1, item.ItemPath, itemValue.ResultID.Name));
                    else
                        callbacks.Trace(String.Format(Strings.SubScribeItem, _number+1, numItem+1, item.ItemPath, itemValue.ResultID.Name));
                }
                else
                {
                    // From here on, type is used only in the exception trace.
                    if (type == null)
                        type = "Subscribe";

                    // process the quality.
                    value.StatusCode = GetStatusCode(itemValue.Quality);

                    // return element of an array.
                    if (item.IsArray)
                    {
                        // For an array item the reply should hold the whole array, from which only
                        // the element at ArrayIndex is delivered. Example: ArrayIndex 3 with a
                        // reply array of length 5 delivers element 3, while a length of 3 is
                        // traced and leaves the value null, so nothing is delivered.
                        Array array = itemValue.Value as Array;

                        if (array == null)
                        {
                            callbacks.Trace(String.Format(Strings.ReadArrayError, _number+1, numItem+1));
                            // When a scalar comes back for an array item, the error is traced and
                            // the scalar is passed on as it is.
                            value.Value = itemValue.Value;
                        }
                        else if (array.Length <= item.ArrayIndex)
                        {
                            callbacks.Trace(String.Format(Strings.ReadItemArray, _number+1, numItem+1, array.Length));
                        }
                        else
                        {
                            value.Value = array.GetValue(item.ArrayIndex);
                        }
                    }
                    else
                    {
                        value.Value = itemValue.Value;
                    }

                    // process the timestamp.
                    if (itemValue.TimestampSpecified)
                    {
                        value.TimeStamp = itemValue.Timestamp;
                    }
                    else
                    {
                        // Falls back to the local clock when the server sent no timestamp.
                        value.TimeStamp = DateTime.Now;
                    }

                    if (value.Value != null)
                    {
                        // Records the runtime type for the conversions that Write performs later.
                        _items[numItem].DataType = value.Value.GetType();
                        callbacks.OnDataChange(_number, numItem, value);
                    }
                }
            }
            catch (Exception e)
            {
                callbacks.Trace(string.Format(Strings.GroupItemException, _number+1, numItem+1, e.Message, type));
            }
        }

        /// <summary>
        /// A missing quality yields good. A quality field absent from the map throws
        /// KeyNotFoundException, which is caught and also yields good.
        /// </summary>
        public uint GetStatusCode(xmldanet.xmlda.OPCQuality quality)
        {
            try
            {
                if (quality == null)
                    return (uint)Opc.Da.qualityBits.good;

                return (uint)_qualityMap[quality.QualityField];
            }
            catch (Exception)
            {
                return (uint)Opc.Da.qualityBits.good;
            }
        }

        /// <summary>
        /// Text that CreateSubscription parses as an integer for the Subscribe call.
        /// </summary>
        public string PingRate { get { return _pingRate; } set { _pingRate = value; }}

        /// <summary>
        /// Works in three steps. ReadArrays caches the current array values, RetrieveItemTypes
        /// fills in missing data types chunk by chunk, and then the values are written chunk by
        /// chunk. Each outcome (success, a failed chunk or an exception) sets Status, signals
        /// Completed, clears the request and calls OnCompleteWrite.
        /// </summary>
        internal void PerformWriteRequest(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            _asyncServer = server;
            _asyncCallBacks = callbacks;

            if (WriteRequestPending == null)
            {
                return;
            }

            try
            {
                // Array writes patch a single element into the cached whole array, so that array
                // must be read before Write runs; with null callbacks, CompleteWrite stores the
                // reply as each item's ArrayValue.
                ReadArrays(server, null);
                // Retrieve Item types, so that data is written correctly
                int nChunks = (WriteRequestPending.MaxItemsPerWrite > 0) ? _items.Length / WriteRequestPending.MaxItemsPerWrite : 1;

                if (WriteRequestPending.MaxItemsPerWrite > 0 && _items.Length % WriteRequestPending.MaxItemsPerWrite != 0)
                {
                    nChunks += 1;
                }

                // loop over chunks.
                for (int ii = 0; ii < nChunks; ii++)
                {
                    // compute chunk start and length.
                    int startIndex = ii * WriteRequestPending.MaxItemsPerWrite;
                    int toIndex = startIndex + WriteRequestPending.MaxItemsPerWrite;

                    if (toIndex > _items.Length || WriteRequestPending.MaxItemsPerWrite == 0)
                        toIndex = _items.Length;

                    int itemsToWrite = toIndex - startIndex;                    
                    
                    // Synchronous, with null callbacks, so types are recorded before any write is
                    // built; it returns at once when every item already has a type.
                    RetrieveItemTypes(server, null, ii * WriteRequestPending.MaxItemsPerWrite, itemsToWrite, 0, false);
                }


                // Write chunks are counted over the values, not the group's items. Example: 7
                // values with a limit of 3 gives 2 plus 1, so chunks of 3, 3 and 1.
                nChunks = (WriteRequestPending.MaxItemsPerWrite > 0) ? WriteRequestPending.values.Length / WriteRequestPending.MaxItemsPerWrite : 1;

                if (WriteRequestPending.MaxItemsPerWrite > 0 && WriteRequestPending.values.Length % WriteRequestPending.MaxItemsPerWrite != 0)
                {
                    nChunks += 1;
                }

                // When exactly one target item is listed, a single chunk is used whatever the
                // value count.
                if (WriteRequestPending.items.Length == 1)
                {
                    nChunks = 1;
                }

                // loop over chunks.
                for (int ii = 0; ii < nChunks; ii++)
                {
                    // compute chunk start and length.
                    int startIndex = ii * WriteRequestPending.MaxItemsPerWrite;
                    int toIndex = startIndex + WriteRequestPending.MaxItemsPerWrite;

                    if (toIndex > WriteRequestPending.values.Length || WriteRequestPending.MaxItemsPerWrite == 0)
                        toIndex = WriteRequestPending.values.Length;

                    int itemsToWrite = toIndex - startIndex;

                    // The same start indexes both values and items, which are parallel: values[k]
                    // is written to item items[k].
                    if (!Write(server, callbacks, ii * WriteRequestPending.MaxItemsPerWrite, itemsToWrite, WriteRequestPending.values, WriteRequestPending.items, WriteRequestPending.Async))
                    {
                        WriteRequestPending.Status = new StudioXmlStatus(
                            -1,
                            String.Format(Strings.WriteError));

                        WriteRequestPending.Completed.Set();
                        WriteRequestPending = null;

                        // OnCompleteWrite is called after the request is cleared, so a callback
                        // that queues a new write is not overwritten here.
                        callbacks.OnCompleteWrite(_number);

                        return;
                    }
                }

                WriteRequestPending.Status = new StudioXmlStatus(
                            1,
                            String.Format(Strings.WriteStatus));

                callbacks.OnUpdateStatus(
                    _number,
                    StatusType.eWriteStatus,
                    new StudioXmlStatus(1, String.Format(Strings.WriteStatus)));

                WriteRequestPending.Completed.Set();
                callbacks.OnCompleteWrite(_number);
                WriteRequestPending = null;
            }
            catch (Exception e)
            {
                WriteRequestPending.Status = new StudioXmlStatus(-1, String.Format(Strings.WriteError));
                WriteRequestPending.Completed.Set();
                WriteRequestPending = null;
                callbacks.OnCompleteWrite(_number);
                callbacks.Trace(String.Format(Strings.WriteException, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Builds the write list for values[startIndex..startIndex+count) aimed at the items listed
        /// in items. Values are converted to the item's DataType: an empty string is passed through
        /// unchanged, a Boolean target treats "0" as false and anything else as true, and other
        /// targets go through Convert.ChangeType. Each new entry's handle is the absolute item
        /// index, which CompleteWrite uses directly.
        /// </summary>
        public bool Write(XmlServer server, IStudioOpcClientCallBacks callbacks, int startIndex, int count, OpcValue[] values, int[] items, bool bAsync)
        {
            try
            {
                Dictionary<string, int> map = new Dictionary<string, int>();
                WriteRequestItemList itemList = new WriteRequestItemList();
                List<ItemValue> valueList = new List<ItemValue>();
                // Replaces the shared map, so the synchronous CompleteWrite below reads this
                // request's map.
                _itemToItemValue = new int[count];
                for (int ii = 0; ii < count; ii++)
                {
                    StudioOpcXmlItem item = _items[items[ii + startIndex]];                  

                    ItemValue itemValue = new ItemValue();

                    // check for duplicates.
                    if (map.ContainsKey(item.ItemPath))
                    {
                        _itemToItemValue[ii] = map[item.ItemPath];

                        // A repeated array path adds no new entry; the element is patched into the
                        // array already queued for that path, so several elements of one array go
                        // out in a single entry.
                        if (_items[items[ii + startIndex]].IsArray)
                        {
                            Array arrayValue = valueList[_itemToItemValue[ii]].Value as Array;
                            string type = "";

                            // Takes the element type name from the array type name. Example:
                            // "Int32[]" becomes "Int32", resolved as System.Int32.
                            if (item.DataType.Name.Contains("["))
                            {
                                type = item.DataType.Name.Substring(0, item.DataType.Name.IndexOf('['));
                            }
                            else
                            {
                                type = item.DataType.Name;
                            }
                            // build the value 
                            System.Type elementType = System.Type.GetType("System." + type);
                            if (values[ii + startIndex].Value.ToString() != "")
                            {
                                if (elementType.FullName.ToString() == "System.Boolean")
                                {
                                    if (values[ii + startIndex].Value.ToString() == "0")
                                        itemValue.Value = false;
                                    else
                                        itemValue.Value = true;
                                    // Example: an Int32[] item with ArrayIndex 2 and value "7"
                                    // sets element 2 to 7 in the queued array.
                                    arrayValue.SetValue(itemValue.Value, _items[items[ii + startIndex]].ArrayIndex);
                                }
                                else
                                    arrayValue.SetValue(Convert.ChangeType(values[ii + startIndex].Value, elementType), _items[items[ii + startIndex]].ArrayIndex);                          
                            }
                            continue;
                        }
                        else 
                        {
                            if (values[ii + startIndex].Value.ToString() == "")
                            {
                                itemValue.Value = values[ii + startIndex].Value;
                            }
                            else
                            {
                                if (item.DataType.FullName.ToString() == "System.Boolean")
                                {
                                    if (values[ii + startIndex].Value.ToString() == "0")
                                        itemValue.Value = false;
                                    else
                                        itemValue.Value = true;
                                }
                                else
                                {
                                    itemValue.Value = Convert.ChangeType(values[ii + startIndex].Value, item.DataType);
                                }
                            }                            
                        }
                    }
                    else
                    {
                        // The first occurrence of a path claims the next entry position, which
                        // later duplicates in this request reuse.
                        map.Add(item.ItemPath, valueList.Count);
                        _itemToItemValue[ii] = valueList.Count;                        
                        itemValue.ItemName = item.ItemPath;                      

                        if (_items[items[ii + startIndex]].IsArray)
                        {
                            // Starts from the array cached by ReadArrays, so every element that is
                            // not written keeps the value just read from the server.
                            Array arrayValue = item.ArrayValue as Array;                            
                            string type = "";
                            if (item.DataType.Name.Contains("["))
                            {
                                type = item.DataType.Name.Substring(0, item.DataType.Name.IndexOf('['));
                            }
                            else
                            {
                                type = item.DataType.Name;
                            }
                            // build the value 
                            System.Type elementType = System.Type.GetType("System." + type);
                            // An empty string leaves the cached array unchanged, and the whole
                            // array is still sent.
                            if (values[ii + startIndex].Value.ToString() != "")
                            {
                                if (elementType.FullName.ToString() == "System.Boolean")
                                {
                                    if (values[ii + startIndex].Value.ToString() == "0")
                                        itemValue.Value = false;
                                    else
                                        itemValue.Value = true;
                                    arrayValue.SetValue(itemValue.Value, _items[items[ii + startIndex]].ArrayIndex);
                                }
                                else
                                    arrayValue.SetValue(Convert.ChangeType(values[ii + startIndex].Value, elementType), _items[items[ii + startIndex]].ArrayIndex);
                            }
                            itemValue.Value = arrayValue;                            
                        }
                        else if (values[ii + startIndex].Value != null && item.DataType != null)
                        {
                            if (values[ii + startIndex].Value.ToString() != "")
                            {
                                if (item.DataType.FullName.ToString() == "System.Boolean")
                                {
                                    if (values[ii + startIndex].Value.ToString() == "0")
                                        itemValue.Value = false;
                                    else
                                        itemValue.Value = true;
                                }
                                else
                                    itemValue.Value = Convert.ChangeType(values[ii + startIndex].Value, item.DataType);
                            }
                            else
                                itemValue.Value = values[ii + startIndex].Value;
                        }
                        // Carries the absolute item index so the echoed reply can be routed
                        // without the chunk offset.
                        itemValue.ClientItemHandle = items[ii + startIndex].ToString();                        
                        valueList.Add(itemValue);
                    }
                }

                // build request.
                itemList.Items = valueList.ToArray();

                // specify request options.
                RequestOptions options = new RequestOptions();

                options.ReturnErrorText = true;
                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                options.ReturnItemName = false;
                options.ReturnItemPath = false;

                if (bAsync)
                {
                    // the async reply is mapped with this request's own item map.
                    _asyncCallBacks = callbacks;

                    // Passes the map as async state for WriteResult, just as Read does for
                    // ReadResult.
                    server.BeginWrite(options, itemList, true, WriteResult, _itemToItemValue);
                }
                else
                {
                    ReplyItemList replyList;
                    OPCError[] errors;

                    ReplyBase reply = server.Write(options, itemList, true, out replyList, out errors);
                    CompleteWrite(reply, replyList, errors, callbacks);
                }
            }
            catch (Exception e)
            {
                callbacks.Trace(string.Format(Strings.WriteException, _number+1, e.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Async completion for BeginWrite, using the map carried in AsyncState. On failure it only
        /// traces; no status update or OnCompleteWrite is issued from here.
        /// </summary>
        private void WriteResult(IAsyncResult ar)
        {
            try
            {
                ReplyItemList replyList;
                OPCError[] errors;
                ReplyBase reply = _asyncServer.EndWrite(ar, out replyList, out errors);
                CompleteWrite(reply, replyList, errors, _asyncCallBacks, (int[])ar.AsyncState);
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.WriteException, _number + 1, e.Message)); 
            }
        }

        /// <summary>
        /// Serves two callers. With callbacks, it reports the server state, or a write error status
        /// when no reply list came back, and otherwise echoes each written item through
        /// OnDataChange as "Write", so item errors are traced and accepted values delivered. With
        /// null callbacks, as from ReadArrays, it stores each error-free reply value as the
        /// ArrayValue of every item with that path.
        /// </summary>
        private void CompleteWrite(ReplyBase reply, ReplyItemList replyList, OPCError[] err, IStudioOpcClientCallBacks callbacks, int[] itemToItemValue = null)
        {
            int[] _itemToItemValue = itemToItemValue ?? this._itemToItemValue;
            try
            {
                if (callbacks != null && reply != null)
                {
                    callbacks.OnUpdateStatus(
                        _number,
                        StatusType.eConnectionStatus,
                        new StudioXmlStatus((int)reply.ServerState + 1, reply.ServerState.ToString()));
                }

                if (replyList == null)
                {
                    if (callbacks != null)
                    {
                        if (err != null && err.Length > 0)
                        {
                            callbacks.OnUpdateStatus(
                                _number,
                                StatusType.eWriteStatus,
                                new StudioXmlStatus(-1, err[0].Text));
                        }
                        else
                        {
                            callbacks.OnUpdateStatus(
                                _number,
                                StatusType.eWriteStatus,
                                new StudioXmlStatus(-1, String.Format(Strings.WriteError)));
                        }
                    }
                    return;
                }
                else
                {
                    ItemValue[] itemValue = replyList.Items;

                    // One delivery per written value, through the map, so items that share an
                    // entry each receive the echo.
                    int itemCount = _itemToItemValue.Length;

                    if (callbacks != null)
                    {
                        // pass data changes back to callback.
                        for (int ii = 0; ii < itemCount; ii++)
                        {
                            // The reply handle is the absolute item index that Write stored, so no
                            // chunk offset is added.
                            OnDataChange(Convert.ToInt32(itemValue[_itemToItemValue[ii]].ClientItemHandle), itemValue[_itemToItemValue[ii]], callbacks, "Write");
                        }
                    }
                    else
                    {
                        for (int ii = 0; ii < itemValue.Length; ii++)
                        {
                            var replyItem = itemValue[ii];

                            // ItemName is present here only because ReadArrays asks for
                            // ReturnItemName; every slot sharing that path receives the same
                            // array.
                            StudioOpcXmlItem[] matchingItems = _items.Where(g => g.ItemPath == replyItem.ItemName).ToArray();
                                
                            for (int kk = 0; kk < matchingItems.Count(); kk++)
                            {
                                if (replyItem.ResultID == null && replyItem.Value != null)
                                {
                                    matchingItems[kk].ArrayValue = replyItem.Value;
                                }
                            }
                        }     
                    }
                }
            }
            catch (Exception e)
            {
                Trace(string.Format(Strings.WriteException, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Reads every array item synchronously, one entry per distinct path, with the item's
        /// ItemIndex as handle, and routes the reply through CompleteWrite to cache array values.
        /// It returns false only when the group has no array items; after a caught failure it still
        /// returns true.
        /// </summary>
        public bool ReadArrays(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                // build a list of the required items.
                Dictionary<string, int> map = new Dictionary<string, int>();
                ReadRequestItemList itemList = new ReadRequestItemList();
                List<ReadRequestItem> items = new List<ReadRequestItem>();

                StudioOpcXmlItem[] arrays = _items.Where(item => item.IsArray).ToArray();
                

                if (arrays.Count() == 0)
                    return false;

                _itemToItemValue = new int[arrays.Length];

                for (int ii = 0; ii < arrays.Length; ii++)
                {
                    // Looks the item up by ItemIndex, which SetItem sets to the slot number, so
                    // this is the same item as arrays[ii].
                    StudioOpcXmlItem item = _items[arrays[ii].ItemIndex];

                    if (item.IsArray)
                    {
                        if (map.ContainsKey(item.ItemPath))
                        {
                            _itemToItemValue[ii] = map[item.ItemPath];
                            continue;
                        }

                        map.Add(item.ItemPath, items.Count);
                        _itemToItemValue[ii] = items.Count;

                        // create request.
                        ReadRequestItem request = new ReadRequestItem();
                        request.ItemName = item.ItemPath;
                        request.ClientItemHandle = arrays[ii].ItemIndex.ToString();
                        items.Add(request);
                        
                    }
                    // Reassigned on every pass; after the last pass it holds all entries.
                    itemList.Items = items.ToArray();
                }

                // specify request options.
                RequestOptions options = new RequestOptions();

                // Unlike Read, names and paths are requested, since the CompleteWrite path matches
                // reply entries by ItemName.
                options.ReturnErrorText = true;
                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                options.ReturnItemName = true;
                options.ReturnItemPath = true;

                // get diagnostic info.
                OPCError[] errors;
                ReplyItemList replyList;
                ReplyBase reply = server.Read(options, itemList, out replyList, out errors);

                CompleteWrite(reply, replyList, errors, callbacks);

            }
            catch (Exception e)
            {
                Trace(string.Format(Strings.Errormessage, _number + 1, e.Message));
            }
            return true;
        }

        /// <summary>
        /// Returns at once if every item already has a DataType. Otherwise it re-reads the whole
        /// range, typed items included, with the same entry folding as Read. When called from
        /// PerformWriteRequest with null callbacks and synchronously, CompleteRead only records
        /// DataType.
        /// </summary>
        internal void RetrieveItemTypes(XmlServer server, IStudioOpcClientCallBacks callbacks, int startIndex, int count, int nMaxAging, bool bAsync)
        {
            try
            {
                StudioOpcXmlItem[] untypedItems = _items.Where(item => (item.DataType == null)).ToArray();                

                if(untypedItems.Count() == 0)
                    return;
            }
            catch (Exception e)
            {
                Trace(string.Format(Strings.Errormessage, _number + 1, e.Message));
            }

            try
            {
                // build a list of the required items.
                Dictionary<string, int> map = new Dictionary<string, int>();

                ReadRequestItemList itemList = new ReadRequestItemList();
                List<ReadRequestItem> items = new List<ReadRequestItem>();

                // Overwrites the shared map; the synchronous CompleteRead below consumes it right
                // away.
                _itemToItemValue = new int[count];

                for (int ii = 0; ii < count; ii++)
                {
                    StudioOpcXmlItem item = _items[ii + startIndex];
                    

                    if (map.ContainsKey(item.ItemPath))
                    {
                        _itemToItemValue[ii] = map[item.ItemPath];
                        continue;
                    }
                    else
                    {
                        map.Add(item.ItemPath, items.Count);
                        _itemToItemValue[ii] = items.Count;

                        // create request.
                        ReadRequestItem request = new ReadRequestItem();
                        request.ItemName = item.ItemPath;
                        request.MaxAge = nMaxAging;
                        request.MaxAgeSpecified = nMaxAging > 0;
                        request.ClientItemHandle = (ii + startIndex).ToString();

                        items.Add(request);
                    }
                }

                itemList.Items = items.ToArray();
                itemList.MaxAge = nMaxAging;                

                // specify request options.
                RequestOptions options = new RequestOptions();

                options.ReturnErrorText = true;
                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                options.ReturnItemName = false;
                options.ReturnItemPath = false;                

                if (bAsync)
                {
                    // the async reply is mapped with this request's own item map.
                    _asyncCallBacks = callbacks;
                    server.BeginRead(options, itemList, ReadResult, _itemToItemValue);
                }
                else
                {
                    OPCError[] errors;
                    ReplyItemList replyList;

                    ReplyBase reply = server.Read(options, itemList, out replyList, out errors);
                    CompleteRead(reply, replyList, errors, callbacks);
                }
            }
            catch (Exception e)
            {
                Trace(string.Format(Strings.Errormessage, _number + 1, e.Message));

            }
        }

        /// <summary>
        /// Messages go only to the callbacks stored by the Perform methods or an async Read or
        /// Write, so traces raised before any of those calls, such as from SetItem, are dropped.
        /// </summary>
        private void Trace(string s)
        {
            if (_asyncCallBacks != null)
            {
                _asyncCallBacks.Trace(s);
            }

        }

        #endregion
        #region Private Fields       

        /// <summary>
        /// Entry position to item indexes for the current subscription; null until
        /// CreateSubscription first runs, so earlier subscription data fails inside
        /// OnSubscriptionData and is traced there.
        /// </summary>
        private List<List<int>> _subscriptionItems;
		/// <summary>
		/// Time of the last subscription data, read by NeedSubscriptionPoll.
		/// </summary>
		private DateTime _lastPoll;
        /// <summary>
        /// Server stored by the Perform methods, used by ReadResult and WriteResult to end async
        /// calls.
        /// </summary>
        private XmlServer _asyncServer;
        private IStudioOpcClientCallBacks _asyncCallBacks;
        /// <summary>
        /// Map from each requested item position to its reply entry, for the most recent request
        /// built by Read, Write, ReadArrays or RetrieveItemTypes; async completions use their own
        /// copy from AsyncState instead.
        /// </summary>
        private int[] _itemToItemValue;
        #endregion
    }
}
