// Stand-in for an OPC XML-DA server (a server that commands devices, not rebuilt here): held
// in-process, one address space per URL for the life of the process, loaded from
// OpcServerItems.txt beside this assembly. Only hosts on this machine can be reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using xmldanet.xmlda;

namespace xmldanet
{
    internal class StandInServer
    {
        const string Namespace = "http://opcfoundation.org/webservices/XMLDA/1.0/";
        internal static readonly XmlQualifiedName E_UNKNOWNITEMNAME = new XmlQualifiedName("E_UNKNOWNITEMNAME", Namespace);
        internal static readonly XmlQualifiedName E_BADTYPE = new XmlQualifiedName("E_BADTYPE", Namespace);
        internal static readonly XmlQualifiedName E_NOSUBSCRIPTION = new XmlQualifiedName("E_NOSUBSCRIPTION", Namespace);

        class Item
        {
            public object Value;
            public DateTime Timestamp;
            public long Version;
        }

        class Subscription
        {
            public SubscribeRequestItem[] Items;
            public Dictionary<string, long> Seen = new Dictionary<string, long>();
        }

        static readonly Dictionary<string, StandInServer> _servers = new Dictionary<string, StandInServer>();
        readonly SortedDictionary<string, Item> _items = new SortedDictionary<string, Item>(StringComparer.Ordinal);
        readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>();
        long _version;
        int _nextHandle;

        /// <summary>
        /// The server at url; a host other than this machine fails as an unreachable server does.
        /// </summary>
        internal static StandInServer For(string url)
        {
            Uri uri = new Uri(url.StartsWith("//") ? "http:" + url : url);
            string host = uri.Host;
            if (!(uri.IsLoopback || string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure);
            }
            string key = uri.GetLeftPart(UriPartial.Path).ToLowerInvariant();
            lock (_servers)
            {
                StandInServer server;
                if (!_servers.TryGetValue(key, out server))
                {
                    server = new StandInServer();
                    server.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath), "OpcServerItems.txt"));
                    _servers.Add(key, server);
                }
                return server;
            }
        }

        void Load(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split(new[] { ' ' }, 3);
                bool isArray = parts[1].EndsWith("[]");
                Type type = TypeOf(parts[1].TrimEnd('[', ']'));
                object value;
                if (isArray)
                {
                    string[] elements = parts[2].Split(',');
                    Array array = Array.CreateInstance(type, elements.Length);
                    for (int i = 0; i < elements.Length; i++)
                        array.SetValue(System.Convert.ChangeType(elements[i], type, CultureInfo.InvariantCulture), i);
                    value = array;
                }
                else
                {
                    value = System.Convert.ChangeType(parts[2], type, CultureInfo.InvariantCulture);
                }
                _items[parts[0]] = new Item { Value = value, Timestamp = DateTime.Now };
            }
        }

        static Type TypeOf(string name)
        {
            switch (name)
            {
                case "double": return typeof(double);
                case "int": return typeof(int);
                case "bool": return typeof(bool);
                case "string": return typeof(string);
                default: throw new InvalidDataException("Unknown item type " + name);
            }
        }

        internal ReplyBase Reply()
        {
            // RcvTime and ReplyTime are both taken while the reply is built and the state is
            // always running, whereas an OPC XML-DA server stamps RcvTime when the request
            // arrives.
            return new ReplyBase { RcvTime = DateTime.Now, ReplyTime = DateTime.Now, ServerState = serverState.running };
        }

        static object Copy(object value)
        {
            Array array = value as Array;
            return array != null ? array.Clone() : value;
        }

        static ItemValue Failed(string name, string handle, XmlQualifiedName id)
        {
            return new ItemValue { ItemName = name, ClientItemHandle = handle, ResultID = id };
        }

        ItemValue Current(string name, string handle)
        {
            Item item = _items[name];
            // Quality is always good here, whereas an OPC XML-DA server reports a bad or uncertain
            // quality when a device or its link fails.
            return new ItemValue
            {
                ItemName = name,
                ClientItemHandle = handle,
                Value = Copy(item.Value),
                Quality = new OPCQuality { QualityField = qualityBits.good },
                Timestamp = item.Timestamp,
                TimestampSpecified = true
            };
        }

        internal ItemValue Read(string name, string handle)
        {
            lock (this)
            {
                return name != null && _items.ContainsKey(name) ? Current(name, handle) : Failed(name, handle, E_UNKNOWNITEMNAME);
            }
        }

        /// <summary>
        /// Converts the value to the item's type and stores it.
        /// </summary>
        internal ItemValue Write(ItemValue value, bool returnValue)
        {
            lock (this)
            {
                Item item;
                if (value.ItemName == null || !_items.TryGetValue(value.ItemName, out item))
                    return Failed(value.ItemName, value.ClientItemHandle, E_UNKNOWNITEMNAME);
                object converted;
                try
                {
                    converted = ConvertTo(value.Value, item.Value.GetType());
                }
                catch (Exception)
                {
                    return Failed(value.ItemName, value.ClientItemHandle, E_BADTYPE);
                }
                item.Value = converted;
                item.Timestamp = DateTime.Now;
                item.Version = ++_version;
                return returnValue ? Current(value.ItemName, value.ClientItemHandle)
                    : new ItemValue { ItemName = value.ItemName, ClientItemHandle = value.ClientItemHandle };
            }
        }

        static object ConvertTo(object value, Type type)
        {
            if (!type.IsArray)
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            Array source = (Array)value;
            Array array = Array.CreateInstance(type.GetElementType(), source.Length);
            for (int i = 0; i < source.Length; i++)
                array.SetValue(System.Convert.ChangeType(source.GetValue(i), type.GetElementType(), CultureInfo.InvariantCulture), i);
            return array;
        }

        internal string Subscribe(SubscribeRequestItem[] items, bool returnValues, out ItemValue[] values)
        {
            lock (this)
            {
                Subscription subscription = new Subscription { Items = items ?? new SubscribeRequestItem[0] };
                List<ItemValue> current = new List<ItemValue>();
                foreach (SubscribeRequestItem item in subscription.Items)
                {
                    ItemValue value = Read(item.ItemName, item.ClientItemHandle);
                    if (value.ResultID == null)
                        subscription.Seen[item.ItemName] = returnValues ? _items[item.ItemName].Version : -1;
                    current.Add(value);
                }
                // Subscription handles are sequential numbers starting at 1 for each server URL,
                // and a subscription is kept until Cancel removes it.
                string handle = (++_nextHandle).ToString(CultureInfo.InvariantCulture);
                _subscriptions.Add(handle, subscription);
                values = returnValues ? current.ToArray() : null;
                return handle;
            }
        }

        /// <summary>
        /// The values changed since the handle's last poll (all when returnAll); null for an
        /// unknown handle.
        /// </summary>
        internal ItemValue[] Poll(string handle, bool returnAll)
        {
            lock (this)
            {
                Subscription subscription;
                if (handle == null || !_subscriptions.TryGetValue(handle, out subscription))
                    return null;
                List<ItemValue> changed = new List<ItemValue>();
                foreach (SubscribeRequestItem item in subscription.Items)
                {
                    if (!subscription.Seen.ContainsKey(item.ItemName))
                        continue;
                    long version = _items[item.ItemName].Version;
                    if (returnAll || subscription.Seen[item.ItemName] != version)
                    {
                        subscription.Seen[item.ItemName] = version;
                        changed.Add(Current(item.ItemName, item.ClientItemHandle));
                    }
                }
                return changed.ToArray();
            }
        }

        internal bool Cancel(string handle)
        {
            lock (this)
            {
                return handle != null && _subscriptions.Remove(handle);
            }
        }

        /// <summary>
        /// The branches and items directly below a branch ("" is the root).
        /// </summary>
        internal BrowseElement[] Browse(string branch)
        {
            lock (this)
            {
                string prefix = string.IsNullOrEmpty(branch) ? "" : branch + "/";
                List<BrowseElement> elements = new List<BrowseElement>();
                foreach (string name in _items.Keys.Where(n => n.StartsWith(prefix, StringComparison.Ordinal)))
                {
                    string rest = name.Substring(prefix.Length);
                    int slash = rest.IndexOf('/');
                    if (slash < 0)
                    {
                        // The dataType property holds the .NET type name, such as Double or
                        // Int32[], where the OPC XML-DA specification gives an XML schema
                        // qualified name such as xsd:double.
                        elements.Add(new BrowseElement
                        {
                            Name = rest, ItemName = name, ItemPath = "", IsItem = true,
                            Properties = new[]
                            {
                                new Property { Name = new XmlQualifiedName("dataType", Namespace), Value = _items[name].Value.GetType().Name },
                                new Property { Name = new XmlQualifiedName("value", Namespace), Value = Copy(_items[name].Value) }
                            }
                        });
                    }
                    else if (!elements.Any(e => !e.IsItem && e.Name == rest.Substring(0, slash)))
                    {
                        elements.Add(new BrowseElement { Name = rest.Substring(0, slash), ItemName = prefix + rest.Substring(0, slash), ItemPath = "", HasChildren = true });
                    }
                }
                return elements.ToArray();
            }
        }
    }
}
