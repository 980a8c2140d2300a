/*
 * Declares a dispatcher that accepts parameterless actions through Enqueue.
 */
using System;

namespace CI.HttpClient.Core
{
    public interface IDispatcher
    {
        void Enqueue(Action action);
    }
}
