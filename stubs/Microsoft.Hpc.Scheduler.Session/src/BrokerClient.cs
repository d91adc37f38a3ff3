// Stand-in for the cluster scheduler session API (Microsoft.Hpc.Scheduler.Session): the broker client
// keeps the requests sent to it and, once EndRequests is called, has ComputeNode answer them one by one
// on a thread of its own, handing each response to the registered response handler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Hpc.Scheduler.Session
{
    public delegate void BrokerResponseHandler<TMessage>(BrokerResponse<TMessage> response);

    public class BrokerResponse<TMessage>
    {
        private readonly object userData;

        internal BrokerResponse(TMessage result, object userData)
        {
            Result = result;
            this.userData = userData;
        }

        public TMessage Result { get; }

        public T GetUserData<T>()
        {
            return (T)userData;
        }
    }

    public class BrokerClient<TContract>
    {
        private class PendingRequest
        {
            internal object request;
            internal Type responseType;
            internal object userData;
        }

        private readonly Session session;
        private readonly List<PendingRequest> pending = new List<PendingRequest>();
        private Action<object, object> deliver;
        private Thread dispatcher;
        private volatile bool purged;

        public BrokerClient(Session session)
        {
            if (session.closed)
                throw new InvalidOperationException("The session is closed.");
            this.session = session;
        }

        public void SetResponseHandler<TMessage>(BrokerResponseHandler<TMessage> handler)
        {
            deliver = (response, userData) => handler(new BrokerResponse<TMessage>((TMessage)response, userData));
        }

        public void SendRequest<TMessage>(TMessage request, object userData)
        {
            // The contract's operation taking this message gives the response it returns.
            var operation = typeof(TContract).GetMethods().FirstOrDefault(m =>
                m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(TMessage));
            if (operation == null)
                throw new ArgumentException(typeof(TContract).Name + " has no operation taking " + typeof(TMessage).Name + ".");
            pending.Add(new PendingRequest { request = request, responseType = operation.ReturnType, userData = userData });
        }

        public void EndRequests()
        {
            dispatcher = new Thread(() =>
            {
                foreach (PendingRequest p in pending)
                {
                    if (purged || session.closed)
                        return;
                    object response = ComputeNode.Answer(session.startInfo, p.request, p.responseType);
                    if (purged)
                        return;
                    deliver(response, p.userData);
                }
            });
            dispatcher.IsBackground = true;
            dispatcher.Start();
        }

        public void Close(bool purge)
        {
            // A purge drops the responses not yet handed over; without it Close waits for them.
            purged = purge;
            if (dispatcher != null && dispatcher != Thread.CurrentThread)
                dispatcher.Join();
        }
    }
}
