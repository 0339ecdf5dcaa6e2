/*
 * Gives derived components empty Initialize and per-frame Update hooks to override, and tracks an
 * enabled flag and an update order whose events fire only when the value really changes. The Game
 * reference is set once by the constructor and read again only at disposal, when the component
 * removes itself from that game's Components collection. Explicit Dispose does this work and
 * suppresses the finalizer, while the finalizer path does nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Microsoft.Xna.Framework;
using Bespoke.Common;
using System.Runtime.CompilerServices;

namespace Bespoke.Games.Framework
{
    public abstract class CustomGameComponent : IGameComponent, IUpdateable, IDisposable
    {
        #region Events

        public event EventHandler<EventArgs> EnabledChanged;

        public event EventHandler<EventArgs> UpdateOrderChanged;

        public event EventHandler Disposed;

        #endregion

        #region Member Fields

        private bool mEnabled;
        private Game mGame;
        private int mUpdateOrder;

        #endregion

        #region Constructors

        public CustomGameComponent()
        {
            // Components start enabled, so a newly added one takes part in updates without further
            // setup.
            mEnabled = true;
        }

        /// <summary>
        /// Without this overload Game stays null and Dispose skips removal from any component list.
        /// </summary>
        public CustomGameComponent(Game game)
            : this()
        {
            mGame = game;
        }

        #endregion

        #region Public Properties

        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                // Assigning the current value does nothing, so EnabledChanged fires only on a real
                // toggle.
                if (mEnabled != value)
                {
                    mEnabled = value;
                    OnEnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public Game Game
        {
            get { return mGame; }
        }

        public int UpdateOrder
        {
            get { return mUpdateOrder; }
            set
            {
                // Same guard as Enabled; setting 0 on a fresh component raises nothing, since
                // mUpdateOrder starts at 0.
                if (mUpdateOrder != value)
                {
                    mUpdateOrder = value;
                    OnUpdateOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Finalizer

        ~CustomGameComponent()
        {
            Dispose(false);
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }


        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit path touches the game and listeners, because during finalization
            // other managed objects may already be finalized.
            if (disposing)
            {
                lock (this)
                {
                    if (mGame != null)
                        mGame.Components.Remove(this);

                    // Raised after removal, so handlers find the component already gone from the
                    // game's Components.
                    OnDisposed(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Protected Event Methods

        protected virtual void OnEnabledChanged(object sender, EventArgs e)
        {
            if (EnabledChanged != null)
            {
                // Passes this rather than the sender argument, so listeners always receive the
                // component itself.
                EnabledChanged(this, e);
            }
        }

        protected virtual void OnUpdateOrderChanged(object sender, EventArgs e)
        {
            if (UpdateOrderChanged != null)
            {
                UpdateOrderChanged(this, e);
            }
        }

        protected virtual void OnDisposed(object sender, EventArgs e)
        {
            if (Disposed != null)
            {
                Disposed(this, e);
            }
        }

        #endregion
    }
}
