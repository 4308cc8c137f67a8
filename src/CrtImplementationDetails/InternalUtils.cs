/*
 * Supports loading and unloading a C++ module in managed code. Two serializable exception types
 * report a failed module load. The second also carries a nested exception that was raised while
 * the first was being handled, and prints both. ModuleUninitializer is a single shared stack of
 * cleanup handlers. It runs them when the AppDomain unloads or the process exits. Handlers are
 * pushed and run under one shared lock, and a Stack enumerates from the top, so they run in
 * reverse order of registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        /// <summary>
        /// Fixed text describing a failure that follows the primary load failure.
        /// </summary>
        public const String Nested = "A nested exception occurred " +
            "after the primary exception that caused the C++ module " +
            "to fail to load.\n";


        /// <summary>
        /// Restores the message and inner exception from the serialized data through the base
        /// class.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : 
            base(info, context)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : 
            base(message, innerException)
        {
        }

        public ModuleLoadException(string message) : 
            base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Slots: {0} the exception type, {1} the message, {2} the primary (inner) exception text,
        /// {3} the nested exception text. Each exception sits between start and end marker lines.
        /// </summary>
        private const String formatString = "\n"
            + "{0}: {1}\n"
            + "--- Start of primary exception ---\n"
            + "{2}\n"
            + "--- End of primary exception ---\n"
            + "\n"
            + "--- Start of nested exception ---\n"
            + "{3}\n"
            + "--- End of nested exception ---\n";


        /// <summary>
        /// The later exception; InnerException keeps the primary one.
        /// </summary>
        Exception m_NestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            // Reads the key that GetObjectData writes. If the two names ever differ,
            // deserialization throws SerializationException.
            NestedException = (System.Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) :
            base(message, innerException)
        {
            // Null is accepted; ToString then prints an empty nested block.
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get { return m_NestedException; }
            set { m_NestedException = value; }
        }

        public override string ToString()
        {
            String innerExceptionString,
                   nestedExceptionString;

            // Null exceptions become empty strings, so all four format slots are always filled.
            if (InnerException != null)
            {
                innerExceptionString = InnerException.ToString();
            }
            else
            {
                innerExceptionString = String.Empty;
            }

            if (NestedException != null)
            {
                nestedExceptionString = NestedException.ToString();
            }
            else
            {
                nestedExceptionString = String.Empty;
            }

            return String.Format(formatString,
                this.GetType(), Message ?? String.Empty,
                innerExceptionString ?? String.Empty,
                nestedExceptionString ?? String.Empty);
        }

        [SecurityCritical]
        public override void GetObjectData(
           SerializationInfo info, StreamingContext context)
        {
            // The base class stores the message, the inner exception and the stack first. The
            // nested exception is added under the declared type Exception, so any derived
            // exception type can be stored.
            base.GetObjectData(info, context);

            info.AddValue("NestedException",
                NestedException, typeof(Exception));
        }
    }

    /// <summary>
    /// This class Does Process Shutdown CleanUp For Clr Interop Assemblies.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so a push from another thread waits
        /// until a running unload pass has finished.
        /// </summary>
        static Object @lock = new Object();

        /// <summary>
        /// Created by this static initializer. Its private constructor subscribes to the unload
        /// events, which gives one instance per AppDomain.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer =
            new ModuleUninitializer();

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                // Passing lockTaken by ref makes the finally block exit the monitor only if it was
                // actually entered.
                Monitor.Enter(@lock, ref lockTaken);

                // Prepares the delegate's target ahead of time, so it can run inside a constrained
                // execution region during shutdown.
                RuntimeHelpers.PrepareDelegate(handler);

                // Pushed on top, so this handler runs before every handler added earlier.
                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler =
                new EventHandler(this.SingletonDomainUnload);
            // One handler covers both ways this code ends: the domain unloading and the process
            // exiting.
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(@lock, ref lockTaken);

                // The enumerator yields from the top of the stack. Handlers are not popped, so a
                // second event runs all of them again. If one handler throws, the rest are skipped
                // and the exception leaves after the lock is released.
                IEnumerator enumerator = this.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ((EventHandler)enumerator.Current).Invoke(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
};
