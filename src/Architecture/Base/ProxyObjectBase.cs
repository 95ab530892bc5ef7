namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Base
{

    // Using directives
    using System;

    using Cyretix.As.Oib.Common.Proxy.Logging;
    using Cyretix.As.Oib.Common.Utilities;
    using System.ServiceModel;

    /// <summary>
    /// Inherit from this class to supply standard endpoint setup operation(s)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ProxyObjectBase<T> : IDisposable
        where T : class
    {
        #region Constructors

        #region Non-Explorable Code

        /// <summary>Constructor
        /// <para>Initializes a new instance of the ProxyObjectBase class</para>
        /// </summary>
        #endregion
        public ProxyObjectBase()
        {
        }

        #endregion

        #region Properties

        #region Non-Explorable Code

        /// <summary>Getter
        /// <para>Returns true if disposal of this object instance has completed</para>
        /// </summary>
        #endregion
        internal bool IsDisposed { get; private set; }

        #region Non-Explorable Code

        /// <summary>Getter
        /// <para>The endpoint address of this object instance</para>
        /// </summary>
        #endregion
        public string Endpoint
        {
            // Returns an empty string when there is no factory or the address cannot be read, and
            // logs the error in that case.
            get
            {
                try
                {
                    if (Factory != null)
                    {
                        return Factory.Endpoint.Address.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Logger.DoLog(Logger.LogLevel.Error, "ProxyObjectBase.Endpoint getter: " + ex);
                }

                return string.Empty;
            }
        }

        #endregion

        #region Fields

        #region Non-Explorable Code

        /// <summary>Backing store for the Proxy property</summary>
        #endregion
        private T _proxy;

        #region Non-Explorable Code

        /// <summary>The factory used to create the proxy</summary>
        #endregion
        protected ChannelFactory<T> Factory;

        #endregion

        #region Functions

        #region Non-Explorable Code

        /// <summary>
        /// Provides safe access to the proxy
        /// </summary>
        /// <returns>The proxy</returns>
        #endregion
        protected T GetProxy()
        {
            // Throws ObjectDisposedException after Dispose, before any channel is touched.
            CheckDisposed();

            // Passes the cached proxy by reference so the helper can create or replace it.
            return EndpointHelper.GetProxyToService(Factory, ref _proxy);
        }

        #region Non-Explorable Code
        // ReSharper restore MemberCanBePrivate.Global

        /// <summary>
        /// Determines if this object instance
        /// has been disposed yet
        /// </summary>
        #endregion
        // ReSharper disable MemberCanBeProtected.Global
        protected void CheckDisposed()
        {
            // Avoid Object Disposed Exceptions
            if (IsDisposed)
            {
                // The object name is always "Monitoring", whatever the derived type.
                throw new ObjectDisposedException("Monitoring");
            }
        }

        #endregion

        #region IDisposable

        #region Non-Explorable Code
        // Disposal of the fields and the base class
        // must be consistent
        #endregion
        void IDisposable.Dispose()
        {
            // Clean out the end point
            EndpointHelper.CloseChannel(_proxy);
            // Cleared so that a later GetProxy, if reached, cannot reuse the closed channel.
            _proxy = null;

            // Give other objects a chance to clean up
            OnDispose();

            // Tell the system that we have cleaned up already.
            GC.SuppressFinalize(this);
            // Set last, so OnDispose still runs while IsDisposed is false and can use the proxy.
            IsDisposed = true;
        }

        /// <summary>
        /// Override to free resources of derived classes; called once from Dispose after the
        /// channel is closed.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion
    }
}
