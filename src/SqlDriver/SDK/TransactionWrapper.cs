using System;
using System.Management.Instrumentation;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SqlDriver.SDK
{
    #region TransactionWrapper

    // Purpose is to:
    // 1)  Enforce a "using" statement around the call to SqlConnection.BeginTransaction.
    // 2)  Create a dispose statement that checks to make sure transaction is closed.  
    class TransactionWrapper : IDisposable
    {
        // So only one...
        [ThreadStatic]
        private static SqlTransaction transaction;
        /// <summary>
        /// Set to true only by a successful Commit in Complete; Dispose reads it to choose between
        /// rollback and plain dispose, and resets it to false when the transaction is released.
        /// </summary>
        [ThreadStatic]
        private static bool isCommitted;

        // Create a counter to ensure that only one transaction is being created.  Any subsequent calls will effectively move the counter.  Wrap around
        // using a "using" statement where only the last "dispose" context will fire off the dispose.
        [ThreadStatic]
        private static int counter;

        /// <summary>
        /// Each wrapper, nested or not, takes its own connection from the manager and disposes it
        /// in Dispose; the shared transaction belongs to the outermost wrapper's connection.
        /// </summary>
        private ConnectionWrapper connectionWrapper;

        private bool disposed;

        #region Constructor

        /// <summary>
        /// Counter is ThreadStatic, so nesting is tracked per thread. A transaction opened on one
        /// thread is neither seen nor ended by wrappers on another thread.
        /// </summary>
        internal TransactionWrapper(ConnectionManager connectionManager)
        {
            this.connectionWrapper = connectionManager.GetConnection();

            // Only the first instance of this object in the stack will be allowed to create the transaction.  
            // Subsequent calls will just increment the counter.
            if (TransactionWrapper.counter <= 0)
            {
                EventManager.TraceVerbose("TransactionWrapper Constructor.  Counter={0} so creating a new transaction scope object.", TransactionWrapper.counter);

                // With counter at zero the static transaction should already be null. A leftover
                // one means an earlier Dispose was skipped, so this path fails rather than
                // overwrite it.
                if (TransactionWrapper.transaction == null)
                {
                    TransactionWrapper.transaction = this.connectionWrapper.Connection.BeginTransaction();
                    TransactionWrapper.isCommitted = false;
                }
                else
                {
                    ArgumentValidation.Fail(String.Format("The transaction has already been set which means the counter value {0} has been corrupted.", TransactionWrapper.counter));
                }
                // Forces a negative counter back to zero, so the increment below always leaves the
                // outermost wrapper at exactly 1.
                TransactionWrapper.counter = 0;
            }
            else
            {
                EventManager.TraceVerbose("TransactionWrapper Constructor.  Counter={0} so NOT creating a new transaction scope object.", TransactionWrapper.counter);
            }
            // Every wrapper increments, so depth equals the number of live wrappers on this
            // thread; for example three nested usings give 1, 2 and 3.
            TransactionWrapper.counter++;
        }
        #endregion

        /// <summary>
        /// Returns null when no wrapper is live on the calling thread. Commands that need to join
        /// the transaction read it from here.
        /// </summary>
        public static SqlTransaction GetTransaction()
        {
            return TransactionWrapper.transaction;
        }

        /// <summary>
        /// Calling Complete on an inner wrapper does nothing. Only the outermost wrapper, where
        /// counter is 1, commits the work of all nested scopes together.
        /// </summary>
        public void Complete()
        {
            // Only commit to the database if the counter is at 1.  
            if (TransactionWrapper.counter == 1)
            {
                EventManager.TraceVerbose("TransactionWrapper.Complete().  Counter={0} so marking transaction scope object as complete.", TransactionWrapper.counter);

                if (TransactionWrapper.transaction != null)
                {
                    // After the commit the transaction stays set until the outermost Dispose, so
                    // further work inside that scope runs against a transaction that is already
                    // committed.
                    TransactionWrapper.transaction.Commit();
                    TransactionWrapper.isCommitted = true;
                }
                else
                {
                    ArgumentValidation.Fail(String.Format("The transaction has a value of null which means the counter value {0} has been corrupted.", TransactionWrapper.counter));
                }
            }
            else
            {
                EventManager.TraceVerbose("TransactionWrapper.Complete().  Counter={0} so NOT marking transaction scope object as complete.", TransactionWrapper.counter);
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Dispose of object.
        /// </summary>
        public void Dispose()
        {
            // Undo Complete: if any path leaves the outermost scope without calling Complete, this
            // call rolls back all nested work.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Protected dispose function can be called from public dispose or destructor.
        /// </summary>
        /// <param name="disposing">
        /// disposing of "true" indicates called from public dispose function.
        /// disposing of "false" indicates called from the destructor.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Decrement before the test so the outermost wrapper (1 to 0) is the only one
                    // that ends the transaction.
                    TransactionWrapper.counter--;
                    if (TransactionWrapper.counter <= 0)
                    {
                        EventManager.TraceVerbose("TransactionWrapper.Dispose().  Counter={0} so disposing of transaction object.", TransactionWrapper.counter);

                        if (TransactionWrapper.transaction != null)
                        {
                            // A transaction never committed is rolled back here, for example when
                            // an exception leaves the using block before Complete.
                            if (!TransactionWrapper.isCommitted)
                            {
                                TransactionWrapper.transaction.Rollback();
                            }

                            TransactionWrapper.transaction.Dispose();
                            // Clear the statics so the next outermost wrapper on this thread can
                            // start a fresh transaction.
                            TransactionWrapper.transaction = null;
                            TransactionWrapper.isCommitted = false;
                        }
                        else
                        {
                            ArgumentValidation.Fail(String.Format("The scope is already set to null which means the counter value has been corrupted.", TransactionWrapper.counter));
                        }
                        TransactionWrapper.counter = 0;
                    }
                    else
                    {
                        EventManager.TraceVerbose("TransactionWrapper.Dispose().  Counter={0} so NOT disposing of transaction scope object.", TransactionWrapper.counter);
                    }

                    // Runs at every depth, not just the outermost, because each wrapper owns its
                    // own connection.
                    this.connectionWrapper.Dispose();
                    this.connectionWrapper = null;
                }

            }
            // Set outside the disposing test, so after the first call, repeated Dispose calls do
            // not decrement the counter again.
            disposed = true;
        }
        #endregion
    }
    #endregion
}
