// Stand-in for the configuration tool's framework (FeatureGenerics.Scripts): the members the
// plug-in uses, written from its calls.
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

namespace FeatureGenerics.Scripts
{
    /// <summary>
    /// A feature's reads and writes of the driver: queued actions run in order, and the values
    /// read land in tables by name.
    /// </summary>
    public abstract class FeatureScript
    {
        private readonly ICommunicationManager _communicationManager;
        private readonly Queue<(Action Action, string Name, ReadWriteStatus Status)> _queue = new Queue<(Action, string, ReadWriteStatus)>();

        protected FeatureScript(ICommunicationManager communicationManager, object specialParametersObject)
        {
            _communicationManager = communicationManager;
        }

        public Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public DataTable GetData(string name) => FeatureData[name];

        public virtual List<UInt16> UsedMemoryBanks() => new List<UInt16>();

        /// <summary>
        /// Runs the queued actions in order; after each read, readDone gets the read's name.
        /// </summary>
        internal void RunQueue(Action<string> readDone)
        {
            while (_queue.Count > 0)
            {
                var item = _queue.Dequeue();
                item.Action();
                if (item.Status == ReadWriteStatus.Read)
                {
                    readDone(item.Name);
                }
            }
        }

        protected void QueueAction(Action action, string name, ReadWriteStatus status, NetworkNode node)
        {
            _queue.Enqueue((action, name, status));
        }

        protected void ReadMemoryBank(UInt16 bank, byte offset, byte length, Action<CommunicationMessage> received, NetworkNode node)
        {
            received(_communicationManager.ReadMemoryBank(node, bank, offset, length));
        }

        protected void WriteMemoryBank(UInt16 bank, byte offset, byte[] data, NetworkNode node)
        {
            _communicationManager.WriteMemoryBank(node, bank, offset, data);
        }

        protected void UnlockMemoryBank(UInt16 bank, NetworkNode node)
        {
            _communicationManager.UnlockMemoryBank(node, bank);
        }

        protected void LockMemoryBank(UInt16 bank, NetworkNode node)
        {
            _communicationManager.LockMemoryBank(node, bank);
        }
    }
}
