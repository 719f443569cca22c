/*
 * Keeps numbered item groups for one XML-DA server and serves caller requests through one
 * background thread that does all the polling and subscription traffic. Callers add, configure and
 * enable groups in _groups under a lock on that dictionary. Enabling the first group starts
 * ConnectionThreadFunc, which copies _groups into _groupsThread each pass so it can work without
 * holding the lock. Each pass connects lazily, checks server status, refreshes subscriptions and
 * runs the read and write requests that Read and Write left on each group. SetConfig must run
 * first, since it supplies the callbacks and the connection settings the thread and Browse use.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using xmldanet;
using xmldanet.xmlda;
using System.Linq;
using System.Collections.Generic;

namespace StudioOpcManaged.XmlClient
{
   #region XmlClient Classes

    /// <summary>
    /// Holds one read that Read hands to a group through ReadRequestPending; the group runs it on
    /// the communication thread and returns Status and Completed to a synchronous caller.
    /// </summary>
    class StudioXmlReadRequest
    {
        internal int Group { get; set; }
        internal int MaxItemsPerRead { get; set; }
        internal int MaxAging { get; set; }
        internal bool Async { get; set; }
        internal IStudioOpcStatus Status { get; set; }
        internal EventWaitHandle Completed { get { return _completed; } }
        /// <summary>
        /// AutoReset: each Set releases one waiting caller and re-arms, which suits the single
        /// caller that waits per request.
        /// </summary>
        private EventWaitHandle _completed = new EventWaitHandle(false, EventResetMode.AutoReset);
    }
    /// <summary>
    /// Holds an immutable code and text pair that is returned to callers and passed through the
    /// status callbacks.
    /// </summary>
    class StudioXmlStatus : IStudioOpcStatus
    {
        int _code;
        string _description;

        public StudioXmlStatus(int code, string description)
        {
            _code = code;
            _description = description;
        }
        #region IStudioOpcStatus Members

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public int StatusCode
        {
            get
            {
                return _code;
            }
        }

        /// <summary>
        /// Failures carry negative codes (-1 and HRESULTs); queued, disabled and good states do not.
        /// </summary>
        public bool IsBad
        {
            get
            {
                return _code < 0;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds one item of a group: its full path, an optional array index, an active flag and its
    /// position in the group.
    /// </summary>
    public class StudioOpcXmlItem
    {
        string _itemPath;
        int _arrayIndex;
        /// <summary>
        /// Static, so the setting is shared by every item in the process rather than held per item.
        /// </summary>
        public static bool TreatArrayAsSingleElement { get; set; }
        bool _active;
        int _itemIndex;
        System.Type _dataType;
        object _arrayValue;

        public int ItemIndex
        {
            get { return _itemIndex; }
            set { _itemIndex = value; }
        }

        public StudioOpcXmlItem(string pszItemPath, int arrayIndex, bool bActive, int nItem,string startingNode)
        {
            _arrayIndex = arrayIndex;
            _active = bActive;
            _itemIndex = nItem;
            // The starting node is prefixed with no separator added, e.g. "Area/" + "Temp" gives
            // "Area/Temp", so any delimiter must come with one of the two strings.
            _itemPath = startingNode + pszItemPath;
        }
        public string ItemPath
        {
            get { return _itemPath; }
            set { _itemPath = value; }
        }

        public int ArrayIndex
        {
            get { return _arrayIndex; }
            set { _arrayIndex = value; }
        }
        public bool IsArray
        {
            get
            {
                // A negative index, such as -1, marks a scalar item; 0 and up select an array
                // element.
                return _arrayIndex >= 0;
            }
        }
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public System.Type DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        public object ArrayValue
        {
            get { return _arrayValue; }
            set { _arrayValue = value; }
        }
    }

    /// <summary>
    /// Holds one write that Write hands to a group through WriteRequestPending, with the same
    /// completion handshake as a read.
    /// </summary>
    class StudioXmlWriteRequest
    {
        internal int Group { get; set; }
        internal int MaxItemsPerWrite { get; set; }
        internal bool Async { get; set; }
        internal IStudioOpcStatus Status { get; set; }
        internal EventWaitHandle Completed { get { return _completed; } }
        private EventWaitHandle _completed = new EventWaitHandle(false, EventResetMode.AutoReset);
        /// <summary>
        /// Parallel to items: values[i] is written to the item whose index is items[i].
        /// </summary>
        internal OpcValue[] values { get; set; }
        internal int[] items { get; set; }
    }

    #endregion

    public class StudioXmlOpcClient : IStudioOpcClientConnection
   {

       #region private and Data Items

       /// <summary>
       /// Standard COM HRESULTs; as ints they are negative, so StudioXmlStatus reports them as bad.
       /// GetStatus uses them to classify exceptions.
       /// </summary>
       private const int E_FAIL = unchecked((int)0x80004005);
       private const int E_INVALIDARG = unchecked((int)0x80070057);
       private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
       // How long a synchronous read or write waits for the communication thread.
       private const int RequestTimeout = 30000;

       readonly OpcConfig _opcConfig = new OpcConfig();
       readonly Control _control = new Control();
       /// <summary>
       /// ManualReset. CheckConnectionState resets it to ask for a status check; GetStatus and
       /// DestroyConnection set it again, so one reset triggers one extra check.
       /// </summary>
       EventWaitHandle _connectionStateWait = new EventWaitHandle(false, EventResetMode.ManualReset);

       public String _name; //name of the client connection (SERVER)
       IStudioOpcClientCallBacks _callBacks; 
       Connection _opcConnection; 
       private XmlServer _xmlServer;
       private Thread _communicationThread;
       private DateTime _lastGetStatus;
       private Boolean _isStatusOk;
       /// <summary>
       /// Owned by the caller-facing methods and always touched under lock(_groups); the thread
       /// reads only its copy in _groupsThread.
       /// </summary>
       public Dictionary<int, StudioOpcXmlGroup> _groups = new Dictionary<int, StudioOpcXmlGroup>();
       /// <summary>
       /// The thread's snapshot of _groups, rebuilt at the start of every pass so the rest of the
       /// pass runs without holding the lock.
       /// </summary>
       public Dictionary<int, StudioOpcXmlGroup> _groupsThread = new Dictionary<int, StudioOpcXmlGroup>(); 
       
        #endregion


       #region communication thread
       /// <summary>
       /// Runs on the communication thread. Each pass takes a snapshot, handles removed groups,
       /// stops when nothing is enabled, connects if needed, checks status, then polls
       /// subscriptions, reads and writes. Exceptions end only the current pass.
       /// </summary>
       public void ConnectionThreadFunc()
       {
           while (true)
           {
               try
               {
                   
                   // Groups that RemoveGroup marked Dead are already gone from _groups but are
                   // still in last pass's snapshot, so they are collected here before the snapshot
                   // is replaced.
                   List<StudioOpcXmlGroup> groupsToRemove = new List<StudioOpcXmlGroup>();
                   lock (_groups)
                   {
                       foreach (var grp in _groupsThread.Values)
                       {
                           if (grp.Dead)
                           {
                               groupsToRemove.Add(grp);
                           }
                       }
                       _groupsThread.Clear();
                       foreach (var grp in _groups)
                       {
                           _groupsThread.Add(grp.Key, grp.Value);
                       }
                   }
                   if (_xmlServer != null)
                   {
                       // Their subscriptions are cancelled outside the lock, so callers are not
                       // blocked on server round trips.
                       foreach (var grp in groupsToRemove)
                       {
                           grp.CancelSubscription(_xmlServer);
                       }
                   }

                   var enabledGroups = from grp in _groupsThread.Values
                                      where grp.Enable
                                      select grp;
                   // With no enabled group the thread tears the connection down and clears its own
                   // reference, so the next EnableGroup(true) starts a new thread. That is decided
                   // under the lock, so a group enabled since the snapshot keeps this thread going.
                   if (enabledGroups.Count() == 0)
                   {
                       DestroyConnection();
                       lock (_groups)
                       {
                           if (!_groups.Values.Any(grp => grp.Enable))
                           {
                               _communicationThread = null;
                               break;
                           }
                       }
                       continue;
                   }

                   if (_xmlServer == null)
                   {
                       try
                       {
                           // The proxy is created lazily from the configured URL. GetStatus
                           // catches its own errors and tears the connection down again, so a
                           // failure here leaves _xmlServer null and the next pass retries.
                           _xmlServer = new XmlServer(_opcConnection.ServerUrl);
                           _xmlServer.Timeout = 10000;
                           GetStatus();
                           _lastGetStatus = DateTime.Now;
                       }
                       catch (Exception) { }
                   }
                   // Status is refreshed when more than 10000 ms have passed or when
                   // CheckConnectionState left the handle unsignaled; e.g. 12000 ms since the last
                   // check gives 12000 > 10000, so a check runs.
                   TimeSpan sinceLastStatus = DateTime.Now - _lastGetStatus;
                   var isSignaled=_connectionStateWait.WaitOne(0, false);
                   if (sinceLastStatus.TotalMilliseconds > 10000 || isSignaled == false)
                   {
                       try
                       {
                           GetStatus();
                       }
                       catch (Exception) { }
                       // The timestamp moves on whether the check succeeded or threw, which
                       // restarts the 10 second interval either way.
                       _lastGetStatus = DateTime.Now;
                   }


                   // Subscription polling, reads and writes run only while the last status
                   // reported running or test. Otherwise pending requests wait for a later pass.
                   if (_isStatusOk)
                   {
                       PollSubscription();
                       PerformReads();
                       PerformWrites();
                   }
                   // A 10 ms pause between passes keeps the loop from spinning.
                   Thread.Sleep(10);
               }
               catch (Exception ex)
               {
                   // Any exception ends only this pass; the loop continues with a fresh snapshot.
                   Trace(string.Format(Strings.Exceptionmessage, ex.Message));
               }
           }
       }
       #endregion
       #region Communication Thread private methods

       /// <summary>
       /// Cancels every snapshot group's subscription, marks the forced status check as answered
       /// and drops the proxy, so the next pass with enabled groups reconnects. Errors are
       /// swallowed.
       /// </summary>
       private void DestroyConnection()
       {
           try
           {
               foreach (var grp in _groupsThread.Values)
               {
                   grp.CancelSubscription(_xmlServer);
               }

               this._connectionStateWait.Set();
               _xmlServer = null;
           }
           catch (Exception) { }
       }
       /// <summary>
       /// Asks the server for its status and sets _isStatusOk true only for the running or test
       /// states. It reports the result as a connection status to each enabled group in the
       /// snapshot. On an exception it reports a classified error code and tears the connection
       /// down.
       /// </summary>
       private void GetStatus()
       {
           ServerStatus status;
           try
           {
               ReplyBase reply = _xmlServer.GetStatus(null, null, out status);
               _isStatusOk = reply.ServerState == serverState.running || reply.ServerState == serverState.test;

               var enabledGroups = from grp in _groupsThread.Values
                                  where grp.Enable
                                  select grp;
               foreach (var grp in enabledGroups)
               {
                   // The code is the state's enum value plus one, and the description is the
                   // state's name.
                   _callBacks.OnUpdateStatus(grp.Number, StatusType.eConnectionStatus, new StudioXmlStatus((int)reply.ServerState + 1, reply.ServerState.ToString()));
               }
               this._connectionStateWait.Set();
           }
           catch (Exception ex)
           {
               _isStatusOk = false;
               var enabledGroups = from grp in _groupsThread.Values
                                  where grp.Enable
                                  select grp;
               foreach (var grp in enabledGroups)
               {
                   // Substring checks in order, the first match wins; e.g. a message holding both
                   // "operation" and "Error 0x8007000E" is reported as E_FAIL. Unmatched messages
                   // get -1.
                   if (ex.Message.Contains("operation"))
                   {
                       _callBacks.OnUpdateStatus(grp.Number, StatusType.eConnectionStatus, new StudioXmlStatus(E_FAIL, ex.Message));
                   }
                   else if (ex.Message.Contains("The value of one"))
                   {
                       _callBacks.OnUpdateStatus(grp.Number, StatusType.eConnectionStatus, new StudioXmlStatus(E_INVALIDARG, ex.Message));
                   }
                   else if (ex.Message.Contains("Error 0x8007000E"))
                   {
                       _callBacks.OnUpdateStatus(grp.Number, StatusType.eConnectionStatus, new StudioXmlStatus(E_OUTOFMEMORY, ex.Message));
                   }
                   else
                   {
                       _callBacks.OnUpdateStatus(grp.Number, StatusType.eConnectionStatus, new StudioXmlStatus(-1, ex.Message));
                   }
                   // Traced once per enabled group, inside the loop, so one failure can produce
                   // several identical trace lines.
                   Trace(string.Format(Strings.GetStatus, _opcConnection.ConnectionName, ex.Message));
               }
               DestroyConnection();
           }
       }
       /// <summary>
       /// First pushes the configured ping rate to every enabled group and lets each update its
       /// subscription. Then it sends one polled refresh per enabled group that needs polling, each
       /// with that group's single handle, and hands the returned item values to the group.
       /// </summary>
       private void PollSubscription()
       {
           try
           {

               foreach (var grp in _groupsThread.Values)
               {
                   if (grp.Enable)
                   {
                       grp.PingRate = _opcConnection.SubscriptionPingRate;
                       grp.UpdateSubscription(_xmlServer, _callBacks);
                   }
               }
               var grouplst = (from grp in _groupsThread.Values
                               where grp.NeedSubscriptionPoll == true && grp.Enable == true
                               select grp).ToArray();
               // Returns when no enabled group needs polling, so no refresh call is made.
               if (grouplst.Count() == 0)
                   return;


               var reqs = new string[1];
               foreach (var grp in grouplst)
               {
                   if (grp.Enable)
                       reqs[0] = grp.SubscriptionHandle;
                   var opt = new RequestOptions();
                   try
                   {
                       string[] invalidHandles;
                       SubscribePolledRefreshReplyItemList[] reply;
                       OPCError[] errs;
                       bool dataBufferOverflow;
                       _xmlServer.SubscriptionPolledRefresh(opt, reqs, DateTime.MinValue, false, 0, false, out invalidHandles, out reply, out errs, out dataBufferOverflow);

                       // Any reported error traces every entry with a 1-based group number, drops
                       // the proxy and ends the whole poll, so later groups wait for the next
                       // pass.
                       if (errs != null && errs.Length > 0)
                       {
                           for (int i = 0; i < errs.Length; i++)
                           {
                               Trace(string.Format(Strings.SubscriptionError, grp.Number + 1, errs[i].Text));
                           }
                           _xmlServer = null;
                           return;
                       }
                       if (reply != null && reply.Count() > 0 && reply[0] != null)
                       {
                           // If the group's handle no longer equals the one just sent, the
                           // connection is torn down and polling stops for this pass. The trace
                           // shows the handle the reply carried.
                           if (grp.SubscriptionHandle != reqs[0])
                           {
                               DestroyConnection();
                               Trace(string.Format(Strings.InvalidServerSubscriptionHandle, reply[0].SubscriptionHandle));
                               return;
                           }
                           // Enable is checked again because callers can change it at any time;
                           // data for a group disabled meanwhile is dropped.
                           if (grp.Enable)
                           {
                               foreach (ItemValue itm in reply[0].Items)
                               {
                                   grp.OnSubscriptionData(itm, _callBacks);
                               }
                           }

                       }
                   }
                   catch (Exception ex)
                   {
                       // A failed refresh tears the connection down and traces with a 1-based
                       // group number.
                       DestroyConnection();
                       Trace(string.Format(Strings.SetSubscriptionException, grp.Number + 1, ex.Message));
                   }
               }
           }
           catch (Exception) { }
       }
       /// <summary>
       /// Passes each group that has a posted read to the group, which runs it against the current
       /// proxy and reports through the callbacks. One exception stops the remaining groups until
       /// the next pass.
       /// </summary>
       private void PerformReads()
       {
           try
           {
               var grouplst = from grp in _groupsThread.Values
                              where grp.ReadRequestPending != null
                              select grp;
               foreach (var grp in grouplst)
               {
                   grp.PerformReadRequest(_xmlServer, _callBacks);
               }
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.PerformReadException, ex.Message));
           }
       }
       /// <summary>
       /// Runs posted writes the same way reads are run; an exception skips the remaining groups
       /// for this pass.
       /// </summary>
       private void PerformWrites()
       {
           try
           {
               var grouplst = from grp in _groupsThread.Values
                              where grp.WriteRequestPending != null
                              select grp;
               foreach (var grp in grouplst)
               {
                   grp.PerformWriteRequest(_xmlServer, _callBacks);
               }
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.WriteGroupException, ex.Message));
           }
       }
       #endregion
       #region IStudioOpcClientConnection Members

       /// <summary>
       /// Returns the server list from the config file, or an empty string when the file is missing
       /// or reading fails. The path is joined directly to the file name, so it must end with a
       /// separator.
       /// </summary>
       public string GetServerList(string pszConfigPath)
       {
           try
           {
               if (File.Exists(pszConfigPath + "OPCXMLCONFIG.xml"))
               {
                    return _opcConfig.GetServerlistfromfile(pszConfigPath);
               }
               else { return ""; }
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.OpcConfigException, ex.Message));
               return "";
           }
       }
       /// <summary>
       /// Shows the connection dialog modally. Only Abort counts as failure, so closing it any
       /// other way, Cancel included, returns true.
       /// </summary>
       public bool ConfigServer(NativeWindow parent, string pszConfigPath, string pszServer)
       {
           try
           {
               using (var f = new ConnectionForm(pszConfigPath, pszServer))
               {
                   if (f.ShowDialog(parent) == DialogResult.Abort)
                   {
                       return false;
                   }
                   return true;
               }
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.ReadConnectionrException, pszServer, ex.Message));
               return false;
           }
       }

       public bool DeleteServer(string pszConfigPath, string pszServer)
       {
           return _opcConfig.DeleteServer(pszConfigPath, pszServer);
       }
       /// <summary>
       /// Callbacks are stored before the config is loaded, so a load failure can already be
       /// traced. This must run before Browse or enabling a group, since both read _opcConnection.
       /// </summary>
       public bool SetConfig(string pszConfigPath, string pszServer, IStudioOpcClientCallBacks pCallBacks)
       {
           _callBacks = pCallBacks;

           try
           {
               _opcConnection = _opcConfig.GetOpcConfig(pszConfigPath, pszServer);
               return true;
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.SetConfigException, pszServer, ex.Message));
               return false;
           }
       }


       /// <summary>
       /// Builds its own short-lived proxy apart from the communication thread's. The GetStatus
       /// call is a reachability probe: an unreachable server throws and lands in the catch, which
       /// shows a message box. Folder mode returns the chosen node in both outputs; item mode
       /// returns the path and, in pszNodeId, the array index.
       /// </summary>
       public bool Browse(NativeWindow parent, string pszStartingPath, ref string pszPath,
           ref  string pszNodeId, bool bFolderOnly)
      
       {
           var retval = false;
           try
           {
               
               var server = new XmlServer(_opcConnection.ServerUrl);
               ServerStatus status;
               server.GetStatus(null, null, out status);
               if (server != null)
               {
                   if (bFolderOnly)
                   {

                       var f = new browseLst(server, pszStartingPath, pszPath);
                       if (f.ShowDialog(parent) == DialogResult.OK)
                       {
                           pszNodeId = pszPath = f.SelectedNode;
                           retval = true;
                       }
                       else
                       {
                           retval = false;
                       }
                       f.Dispose();
                   }
                   else
                   {
                       var f = new browseItemLst(server, pszStartingPath, pszPath);
                       if (f.ShowDialog(parent) == DialogResult.OK)
                       {
                           pszPath = f.SelectedNode;
                           pszNodeId = f.ArrayIndex;
                           retval = true;
                       }
                       else
                       {
                           retval = false;
                       }
                       f.Dispose();
                   }
               }

           }
            catch (Exception ex)
           {
               MessageBox.Show(string.Format(Strings.Invalidservername),
                                string.Format(Strings.Studioopc));
               Trace(string.Format(Strings.ExceptionBrowse, _opcConnection.ConnectionName, ex.Message));
               retval = false;
           }
           return retval;

       }



       /// <summary>
       /// Registers a new group under the lock; a number already in use is traced and rejected. The
       /// thread sees the group from its next snapshot on.
       /// </summary>
       public bool AddGroup(int nGroup, int numItems, Boolean bRefreshNodesOnStartup, string pszStartingNode)
       {

           try
           {
               lock (_groups)
               {
                   if (_groups.ContainsKey(nGroup))
                   {
                       Trace(string.Format(Strings.DuplicateGroup, nGroup));
                       return false;
                   }
                   var grp = new StudioOpcXmlGroup(nGroup, numItems, bRefreshNodesOnStartup, pszStartingNode);
                   _groups.Add(nGroup, grp);
               }

               return true;

           }
              catch (Exception ex)
           {
               Trace(string.Format(Strings.AddGroupException, nGroup+1, ex.Message));
               return false;
           }

       }

       /// <summary>
       /// Marks the group Dead before removing it, so the thread, which still holds it in its
       /// previous snapshot, cancels its subscription on the next pass.
       /// </summary>
       public bool RemoveGroup(int nGroup)
       {
           try
           {
               lock (_groups)
               {
                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.RemoveInvalidGroup, nGroup));
                      
                       return false;
                   }
                   _groups[nGroup].Dead = true;
                   _groups.Remove(nGroup);
               }
           }

           catch (Exception ex)
           {
               Trace(string.Format(Strings.RemovegroupException, nGroup+1, ex.Message));
           }
           return true;


       }


       /// <summary>
       /// Setitem
       /// </summary>
       /// <param name="nGroup"></param>
       /// <param name="nItem"></param>
       /// <param name="pszItemPath"></param>
       /// <param name="pszNodeId"></param>
       /// <param name="bActive"></param>
       /// <returns>Whether successful</returns>
       public bool SetItem(int nGroup, int nItem, string pszItemPath, string pszNodeId, bool bActive)
       {
           try
           {
               lock (_groups)
               {
                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.SetItemInvalidGroup, nGroup));
                       return false;
                   }

                   // An item the group refuses (index out of range, node id not a number) fails.
                   if (!_groups[nGroup].SetItem(nItem, pszItemPath, pszNodeId, bActive))
                   {
                       return false;
                   }
               }
               return true;
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.SetItemException, nGroup+1, nItem+1, ex.Message));
               return true;
           }
       }
       /// <summary>
       /// SetItem Active
       /// </summary>
       /// <param name="nGroup"></param>
       /// <param name="items"></param>
       /// <param name="active"></param>
       /// <returns> whether Successfull</returns>
       public bool SetActive(int nGroup, int[] items, bool[] active)
       {
           try
           {
               lock (_groups)
               {
                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.SetActiveInvalidGroup, nGroup));
                       return false;
                   }
                   var grp = _groups[nGroup];
                   if (active.Length == items.Length)
                   {
                       for (int i = 0; i < items.Length; i++)
                       {
                           if (grp.SetActive(items[i], active[i]) == false)
                               return false;
                       }
                   }

                   return true;
               }
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.SetActiveException, nGroup+1, ex.Message));
               return true;
           }
       }
       /// <summary>
       /// SetSubscription
       /// </summary>
       /// <param name="nGroup"></param>
       /// <param name="bEnable"></param>
       /// <param name="dwPublishingRate"></param>
       /// <returns>whether successful</returns>
       public bool SetSubscription(int nGroup, bool bEnable, UInt32 dwPublishingRate)
       {

           try
           {
               lock (_groups)
               {

                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.SetSubscriptionInvalidGroup, nGroup));
                       return false;
                   }
                   _groups[nGroup].SetSubscription(bEnable, dwPublishingRate, false);
                   return true;

               }
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.SetSubscriptionException, nGroup+1, ex.Message));
               return true;
           }

       }
       /// <summary>
       /// Sets the flag and re-applies a configured subscription when enabling. It starts the
       /// communication thread if none is running. Because the thread clears _communicationThread
       /// under this same lock before exiting, the check here cannot start a second thread.
       /// Disabling only clears the flag; the thread reacts on its next pass.
       /// </summary>
       public bool EnableGroup(int nGroup, bool bEnable)
       {

           try
           {
               lock (_groups)
               {
                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.EnableInvalidGroup, nGroup));
                       return false;
                   }

                   _groups[nGroup].Enable = bEnable;

                   if (_groups[nGroup].Enable && _groups[nGroup].SubscriptionEnabled)
                   {
                       _groups[nGroup].SetSubscription(bEnable, 0, true);
                   }

                   var enabledGroups = from grp in _groups.Values
                                      where grp.Enable
                                      select grp;
                   if (enabledGroups.Count() > 0)
                   {
                       if (_communicationThread == null)
                       {
                           _communicationThread = new Thread(ConnectionThreadFunc);
                           _communicationThread.Start();
                       }
                   }

                   return true;
               }
           }

          
                 catch (Exception ex)
           {
               Trace(string.Format(Strings.EnableGroupException, nGroup + 1, ex.Message));
               return true;
           }
       }


       /// <summary>
       /// Unsignals the handle so the thread runs GetStatus on its next pass, even within the 10
       /// second interval. The status arrives through the callbacks; the return value is always
       /// true.
       /// </summary>
       public bool CheckConnectionState()
       {
           try
           {

               _connectionStateWait.Reset();
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.CheckConnectionStateException, _name, ex.Message));
           }
           return true;
       }
       /// <summary>
       /// The group is looked up under the lock, but the remaining checks read its state without
       /// it. A disabled group, a missing connection or a read already pending returns code 0,
       /// which is not bad, and also raises a read status callback. Otherwise the request is posted
       /// for the thread.
       /// </summary>
       public IStudioOpcStatus Read(int nGroup, int nMaxItemsPerRead, int nMaxAging, bool bAsync)
       {
           try
           {
               StudioOpcXmlGroup grp;
               lock (_groups)
               {
                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.ReadInvalidGroup, nGroup));
                       return new StudioXmlStatus(-1, string.Format(Strings.InvalidGroup, "Read"));
                   }
                   grp = _groups[nGroup];
               }


               if (grp.Enable == false)
               {
                   OnUpdateStatus(nGroup, StatusType.eReadStatus, new StudioXmlStatus(0, string.Format(Strings.GroupDisabled)));
                   return new StudioXmlStatus(0, string.Format(Strings.GroupDisabled));               
               }

               if (_xmlServer == null)
               {
                   OnUpdateStatus(nGroup, StatusType.eReadStatus, new StudioXmlStatus(0, string.Format(Strings.ServerConnection)));
                   return new StudioXmlStatus(0, string.Format(Strings.ServerConnection));
               }

               if (grp.ReadRequestPending != null)
               {
                    OnUpdateStatus(nGroup, StatusType.eReadStatus, new StudioXmlStatus(0, string.Format(Strings.Reading)));
                    return new StudioXmlStatus(0, string.Format(Strings.Reading));
               }
               var request = new StudioXmlReadRequest();
               request.Group = nGroup;
               request.MaxItemsPerRead = nMaxItemsPerRead;
               request.MaxAging = nMaxAging;
               request.Async = bAsync;
               grp.ReadRequestPending = request;

  
               // An async read returns code 0 at once; the thread reports its outcome through the
               // callbacks.
               if (bAsync)
               {
                   return new StudioXmlStatus(0, string.Format(Strings.Reading));                  
               }
               
               // A synchronous read blocks the caller until the thread signals completion; one the
               // thread does not perform in time (server down, group disabled or removed) fails.
               if (!request.Completed.WaitOne(RequestTimeout))
               {
                   return new StudioXmlStatus(-1, string.Format(Strings.ReadError));
               }
               return request.Status;

           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.ReadGroupException, nGroup+1, ex.Message));
               return new StudioXmlStatus(-1, string.Format(Strings.InvalidGroup, "Read"));
           }

       }

       /// <summary>
       /// Mirrors Read for writes: the same lookup, the same three code-0 refusals with a write
       /// status callback, then the request is posted for the thread. Items and values are passed
       /// on unchecked.
       /// </summary>
       public IStudioOpcStatus Write(int nGroup, int nMaxItemsPerWrite, int[] items, OpcValue[] values, bool bAsync)
       {

           try
           {
               StudioOpcXmlGroup grp;
               lock (_groups)
               {
                   if (_groups.Keys.Contains(nGroup) == false)
                   {
                       Trace(string.Format(Strings.WriteInvalidGroup, nGroup));
                       return new StudioXmlStatus(-1, string.Format(Strings.InvalidGroup, "Write"));
                   }
                   grp = _groups[nGroup];
               }


               if (grp.Enable == false)
               {
                   OnUpdateStatus(nGroup, StatusType.eWriteStatus, new StudioXmlStatus(0, string.Format(Strings.GroupDisabled)));
                   return new StudioXmlStatus(0, string.Format(Strings.GroupDisabled));                  
               }

               if (_xmlServer == null)
               {
                   OnUpdateStatus(nGroup, StatusType.eWriteStatus, new StudioXmlStatus(0, string.Format(Strings.ServerConnection)));
                   return new StudioXmlStatus(0, string.Format(Strings.ServerConnection));           
               }
               
               if (grp.WriteRequestPending != null)
               {
                   OnUpdateStatus(nGroup, StatusType.eWriteStatus, new StudioXmlStatus(0, string.Format(Strings.Writing)));
                   return new StudioXmlStatus(0, string.Format(Strings.Writing));
               }
               var request = new StudioXmlWriteRequest();
               request.Group = nGroup;
               request.MaxItemsPerWrite = nMaxItemsPerWrite;
               request.items = items;
               request.values = values;
               request.Async = bAsync;
               grp.WriteRequestPending = request;

               if (bAsync)
               {
                   return new StudioXmlStatus(0, string.Format(Strings.Writing));                  
               }
               // A synchronous write blocks until the thread signals completion, or fails after the
               // timeout.
               if (!request.Completed.WaitOne(RequestTimeout))
               {
                   return new StudioXmlStatus(-1, string.Format(Strings.WriteError));
               }
               return request.Status;
           }
           catch (Exception ex)
           {
               Trace(string.Format(Strings.WriteException, nGroup+1, ex.Message));
               return new StudioXmlStatus(-1, string.Format(Strings.InvalidGroup, "Write"));
           }

       }
       public void RetryFailedItems()
       {

       }


       public IStudioOpcStatus TranslateBrowsePathsToNodeIds(string pszRootNode, int nMaxItemsPerBrowse, string[] nodePaths, string[] nodeIds)
       {
           return new StudioXmlStatus(-1, "Not Implemented");
       }
       #endregion

       #region Utility methods

       /// <summary>
       /// Drops the message while no callbacks are set, i.e. before SetConfig.
       /// </summary>
       private void Trace(string s)
       {
           if (_callBacks != null)
           {
               _callBacks.Trace(s);
           }
       }
       /// <summary>
       /// Like Trace, does nothing until SetConfig has supplied callbacks.
       /// </summary>
       private void OnUpdateStatus(int grpNO, StatusType statusType, StudioXmlStatus status)
       {
           if (_callBacks != null)
           {
               _callBacks.OnUpdateStatus(grpNO, statusType, status);
           }
       }
        #endregion
    }
}
