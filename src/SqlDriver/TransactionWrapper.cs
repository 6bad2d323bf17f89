/*
 * Shares one ambient TransactionScope among nested wrappers created on the same thread, so a group
 * of database operations runs in a single transaction. A thread-static counter tracks how many
 * wrappers are live: the first one creates the scope and the last one disposed ends it. Each
 * wrapper fetches its own connection from the ConnectionManager after the scope exists. Only the
 * outermost wrapper's Complete takes effect, and it must be called after all inner wrappers have
 * been disposed and before its own Dispose.
 */
namespace TORSATRA.SqlDriver
{
    using TORSATRA.Framework;
    using System;
    using System.Runtime.CompilerServices;
    using System.Transactions;

    internal class TransactionWrapper : IDisposable
    {
        /// <summary>
        /// Number of wrappers still live on this thread; every instance on the thread reads and
        /// changes it.
        /// </summary>
        [ThreadStatic]
        private static int counter;
        private ConnectionWrapper connectionWrapper;
        private bool disposed;
        /// <summary>
        /// Scope owned by the outermost wrapper on this thread; null while no wrapper is live.
        /// </summary>
        [ThreadStatic]
        private static TransactionScope scope;

        internal TransactionWrapper(ConnectionManager connectionManager)
        {
            // Only the first wrapper on a thread creates the scope, and a negative counter is
            // reset to 0 so the increment below makes it 1.
            if (counter <= 0)
            {
                EventManager.TraceVerbose("TransactionWrapper Constructor.  Counter={0} so creating a new transaction scope object.", new object[] { counter });
                if (scope == null)
                {
                    scope = new TransactionScope(TransactionScopeOption.Required);
                }
                else
                {
                    ArgumentValidation.Fail(string.Format("The scope has already been set which means the counter value {0} has been corrupted.", counter), new object[0]);
                }
                counter = 0;
            }
            else
            {
                EventManager.TraceVerbose("TransactionWrapper Constructor.  Counter={0} so NOT creating a new transaction scope object.", new object[] { counter });
            }
            counter++;
            // If getting the connection throws, the increment is undone, and if this was the
            // outermost wrapper its new scope is disposed so the thread starts again from zero.
            try
            {
                this.connectionWrapper = connectionManager.GetConnection();
            }
            catch
            {
                counter--;
                if (counter <= 0)
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                        scope = null;
                    }
                    counter = 0;
                }
                throw;
            }
        }

        public void Complete()
        {
            // Complete acts only at counter 1. For example, outer (1) and inner (2): inner
            // Complete does nothing, inner Dispose drops the counter to 1, then outer Complete
            // marks the scope.
            if (counter == 1)
            {
                EventManager.TraceVerbose("TransactionWrapper.Complete().  Counter={0} so marking transaction scope object as complete.", new object[] { counter });
                if (scope != null)
                {
                    scope.Complete();
                }
                else
                {
                    ArgumentValidation.Fail(string.Format("The scope has a value of null which means the counter value {0} has been corrupted.", counter), new object[0]);
                }
            }
            else
            {
                EventManager.TraceVerbose("TransactionWrapper.Complete().  Counter={0} so NOT marking transaction scope object as complete.", new object[] { counter });
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The disposed flag keeps a second Dispose from decrementing the shared counter again.
            if (!this.disposed && disposing)
            {
                counter--;
                if (counter <= 0)
                {
                    EventManager.TraceVerbose("TransactionWrapper.Dispose().  Counter={0} so disposing of transaction scope object.", new object[] { counter });
                    if (scope != null)
                    {
                        scope.Dispose();
                        scope = null;
                    }
                    else
                    {
                        ArgumentValidation.Fail(string.Format("The scope is already set to null which means the counter value has been corrupted.", counter), new object[0]);
                    }
                    counter = 0;
                }
                else
                {
                    EventManager.TraceVerbose("TransactionWrapper.Dispose().  Counter={0} so NOT disposing of transaction scope object.", new object[] { counter });
                }
                // Each wrapper releases its own connection whether or not the scope was ended
                // above.
                this.connectionWrapper.Dispose();
                this.connectionWrapper = null;
            }
            this.disposed = true;
        }
    }
}
