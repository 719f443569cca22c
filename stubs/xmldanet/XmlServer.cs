// Stand-in for the OPC XML-DA client library's XmlServer: the calls that StudioOpcManaged makes,
// answered by the in-process stand-in server for the URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using xmldanet.xmlda;

namespace xmldanet
{
    public class XmlServer : IDisposable
    {
        class Result
        {
            public ReplyBase Reply;
            public ReplyItemList Items;
            public OPCError[] Errors;
        }

        readonly string _url;

        public XmlServer(string url)
        {
            _url = url;
        }

        public string Url { get { return _url; } }
        public int Timeout { get; set; }

        StandInServer Server { get { return StandInServer.For(_url); } }

        public ReplyBase GetStatus(string localeID, string clientRequestHandle, out ServerStatus status)
        {
            ReplyBase reply = Server.Reply();
            status = new ServerStatus { StatusInfo = reply.ServerState.ToString() };
            return reply;
        }

        /// <summary>
        /// The request options are ignored, so item names, timestamps and error texts are always
        /// returned, whereas OPC XML-DA options let a client leave each of these out.
        /// </summary>
        public ReplyBase Read(RequestOptions options, ReadRequestItemList itemList, out ReplyItemList replyItemList, out OPCError[] errors)
        {
            Result result = DoRead(itemList);
            replyItemList = result.Items;
            errors = result.Errors;
            return result.Reply;
        }

        public IAsyncResult BeginRead(RequestOptions options, ReadRequestItemList itemList, AsyncCallback callback, object state)
        {
            return Begin(() => DoRead(itemList), callback, state);
        }

        public ReplyBase EndRead(IAsyncResult result, out ReplyItemList replyItemList, out OPCError[] errors)
        {
            return End(result, out replyItemList, out errors);
        }

        public ReplyBase Write(RequestOptions options, WriteRequestItemList itemList, bool returnValuesOnReply, out ReplyItemList replyItemList, out OPCError[] errors)
        {
            Result result = DoWrite(itemList, returnValuesOnReply);
            replyItemList = result.Items;
            errors = result.Errors;
            return result.Reply;
        }

        public IAsyncResult BeginWrite(RequestOptions options, WriteRequestItemList itemList, bool returnValuesOnReply, AsyncCallback callback, object state)
        {
            return Begin(() => DoWrite(itemList, returnValuesOnReply), callback, state);
        }

        public ReplyBase EndWrite(IAsyncResult result, out ReplyItemList replyItemList, out OPCError[] errors)
        {
            return End(result, out replyItemList, out errors);
        }

        /// <summary>
        /// subscriptionPingRate and the list's sampling rate and buffering settings are ignored,
        /// and the subscription stays until cancelled; an OPC XML-DA server may drop a subscription
        /// that isn't polled within its ping rate.
        /// </summary>
        public ReplyBase Subscribe(RequestOptions options, SubscribeRequestItemList itemList, bool returnValuesOnReply, int subscriptionPingRate,
            out SubscribeReplyItemList replyItemList, out OPCError[] errors, out string serverSubHandle)
        {
            StandInServer server = Server;
            ItemValue[] values;
            serverSubHandle = server.Subscribe(itemList.Items, returnValuesOnReply, out values);
            replyItemList = values == null ? null
                : new SubscribeReplyItemList { Items = values.Select(v => new SubscribeItemValue { ItemValue = v }).ToArray() };
            errors = ErrorsOf(values);
            return server.Reply();
        }

        /// <summary>
        /// holdTime and waitTime are ignored and the reply comes at once, whereas an OPC XML-DA
        /// server holds the reply until holdTime and then waits up to waitTime for a change.
        /// </summary>
        public ReplyBase SubscriptionPolledRefresh(RequestOptions options, string[] serverSubHandles, DateTime holdTime, bool holdTimeSpecified,
            int waitTime, bool returnAllItems, out string[] invalidServerSubHandles, out SubscribePolledRefreshReplyItemList[] replyItemLists,
            out OPCError[] errors, out bool dataBufferOverflow)
        {
            StandInServer server = Server;
            List<string> invalid = new List<string>();
            List<SubscribePolledRefreshReplyItemList> replies = new List<SubscribePolledRefreshReplyItemList>();
            foreach (string handle in serverSubHandles)
            {
                ItemValue[] values = server.Poll(handle, returnAllItems);
                if (values == null)
                    invalid.Add(handle);
                else
                    replies.Add(new SubscribePolledRefreshReplyItemList { SubscriptionHandle = handle, Items = values });
            }
            invalidServerSubHandles = invalid.ToArray();
            replyItemLists = replies.ToArray();
            errors = null;
            dataBufferOverflow = false;
            return server.Reply();
        }

        public ReplyBase SubscriptionCancel(string serverSubHandle, ref string clientRequestHandle)
        {
            StandInServer server = Server;
            if (!server.Cancel(serverSubHandle))
                throw new InvalidOperationException(StandInServer.E_NOSUBSCRIPTION.Name);
            return server.Reply();
        }

        /// <summary>
        /// The branches and items directly below itemName ("" is the root).
        /// </summary>
        public ReplyBase Browse(string itemName, out BrowseElement[] elements, out OPCError[] errors)
        {
            StandInServer server = Server;
            elements = server.Browse(itemName);
            errors = new OPCError[0];
            return server.Reply();
        }

        public void Dispose()
        {
        }

        Result DoRead(ReadRequestItemList itemList)
        {
            StandInServer server = Server;
            ItemValue[] values = itemList.Items.Select(i => server.Read(i.ItemName, i.ClientItemHandle)).ToArray();
            return new Result { Reply = server.Reply(), Items = new ReplyItemList { Items = values }, Errors = ErrorsOf(values) };
        }

        Result DoWrite(WriteRequestItemList itemList, bool returnValues)
        {
            StandInServer server = Server;
            ItemValue[] values = itemList.Items.Select(i => server.Write(i, returnValues)).ToArray();
            return new Result { Reply = server.Reply(), Items = new ReplyItemList { Items = values }, Errors = ErrorsOf(values) };
        }

        static OPCError[] ErrorsOf(ItemValue[] values)
        {
            if (values == null)
                return null;
            return values.Where(v => v.ResultID != null).Select(v => v.ResultID).Distinct()
                .Select(id => new OPCError { ID = id, Text = Describe(id.Name) }).ToArray();
        }

        static string Describe(string id)
        {
            return id == StandInServer.E_UNKNOWNITEMNAME.Name ? "The item name is not known to the server."
                : "The value could not be converted to the item's type.";
        }

        static IAsyncResult Begin(Func<Result> work, AsyncCallback callback, object state)
        {
            Task<Result> task = Task.Factory.StartNew(s => work(), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        static ReplyBase End(IAsyncResult result, out ReplyItemList replyItemList, out OPCError[] errors)
        {
            Result r = ((Task<Result>)result).GetAwaiter().GetResult();
            replyItemList = r.Items;
            errors = r.Errors;
            return r.Reply;
        }
    }
}
