/*
 * Wraps a pointer to a native connection manager that is passed in as an IntPtr. The pointer is
 * stored unchanged and read only through CheckDisposed, which throws ObjectDisposedException once
 * the pointer is null. Dispose and the finalizer both only clear the pointer through
 * ReleaseConnectionManager, so no native memory is freed here.
 */
using System;

using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
    public partial class ConnectionManager : IDisposable
    {
        private unsafe AcPp3dConnectionManager* m_pConnMan;

        /// <summary>
        /// The address is taken as given with no check, so IntPtr.Zero gives a wrapper that throws
        /// on first use.
        /// </summary>
        internal unsafe ConnectionManager(System.IntPtr unmanagedPointer)
        {
            m_pConnMan = (AcPp3dConnectionManager*)unmanagedPointer.ToPointer();
        }

        /// <summary>
        /// Starts with a null pointer, so every access through CheckDisposed throws
        /// ObjectDisposedException.
        /// </summary>
        internal unsafe ConnectionManager()
        {
            m_pConnMan = null;
        }

        public unsafe System.IntPtr UnmanagedObject
        {
            get
            {
                // After Dispose this throws instead of returning IntPtr.Zero.
                return new System.IntPtr(CheckDisposed());
            }
        }

        private unsafe AcPp3dConnectionManager* CheckDisposed()
        {
            // Reads the field once, so the null test and the return see the same value.
            AcPp3dConnectionManager* pManPtr = m_pConnMan;
            if (pManPtr == null)
            {
                throw new ObjectDisposedException(typeof(ConnectionManager).Name);
            }

            return pManPtr;
        }

        /// <summary>
        /// The native object belongs to the host, so it is not deleted here: releasing drops this
        /// wrapper's pointer, and every later use throws ObjectDisposedException in CheckDisposed.
        /// </summary>
        private unsafe void ReleaseConnectionManager()
        {
            m_pConnMan = null;
        }

        ~ConnectionManager()
        {
            Dispose(false);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches do the same thing because clearing the pointer is all the release
            // there is, whether called from Dispose or from the finalizer.
            if (disposing)
            {
                ReleaseConnectionManager();
            }
            else
            {
                ReleaseConnectionManager();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // The finalizer would only clear the pointer again, so it is skipped after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
