using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FactoryIO.RPC;
using Grpc.Core;

namespace Examples
{
    /// <summary>
    /// The host's side of the OpcClient service, in memory: a list of OPC servers, a tree of items
    /// (parent node id to its children, "" for the root) and the last value written per item id.
    /// </summary>
    public sealed class OpcHost : OpcClient.OpcClientBase
    {
        private readonly List<ServerEntry> servers;
        private readonly Dictionary<string, List<ItemEntry>> tree = new Dictionary<string, List<ItemEntry>>();
        private readonly Dictionary<string, ItemValue> values = new Dictionary<string, ItemValue>();
        private readonly object gate = new object();
        private string session;

        public OpcHost(IEnumerable<ServerEntry> servers, IEnumerable<(string Parent, string Id, string Name)> items)
        {
            this.servers = servers.ToList();
            foreach (var (parent, id, name) in items)
            {
                if (!tree.TryGetValue(parent, out var children)) tree[parent] = children = new List<ItemEntry>();
                children.Add(new ItemEntry { Id = id, Name = name });
            }
        }

        /// <summary>The servers on the requested host; every server for an empty host.</summary>
        public override Task<DiscoverServersResponse> DiscoverServers(DiscoverServersRequest request, ServerCallContext context)
        {
            var reply = new DiscoverServersResponse();
            reply.Servers.AddRange(servers.Where(s => request.Host == "" || new Uri(s.Url).Host == request.Host));
            return Task.FromResult(reply);
        }

        public override Task<RequestResult> Connect(ConnectRequest request, ServerCallContext context)
        {
            lock (gate)
            {
                if (session != null)
                    return Task.FromResult(new RequestResult { Ok = false, Error = $"a session to {session} exists; disconnect first" });
                session = request.ServerUrl;
                return Task.FromResult(new RequestResult { Ok = true });
            }
        }

        public override Task<RequestResult> Disconnect(Empty request, ServerCallContext context)
        {
            lock (gate) session = null;
            return Task.FromResult(new RequestResult { Ok = true });
        }

        public override Task<BrowseItemsResponse> Browse(ItemFilter request, ServerCallContext context)
        {
            var reply = new BrowseItemsResponse();
            if (tree.TryGetValue(request.NodeId, out var children))
                reply.Items.AddRange(children.Select(c => new ItemEntry(c) { HasChildren = tree.ContainsKey(c.Id) }));
            return Task.FromResult(reply);
        }

        /// <summary>Keeps each value sent under its item id and answers with the values now kept for those ids.</summary>
        public override Task<UpdateIOResponse> UpdateIO(UpdateIORequest request, ServerCallContext context)
        {
            var reply = new UpdateIOResponse();
            lock (gate)
                foreach (var pair in request.Values)
                {
                    values[pair.Key] = pair.Value.Clone();
                    reply.Values.Add(pair.Key, values[pair.Key].Clone());
                }
            return Task.FromResult(reply);
        }
    }
}
