/*
 * Holds the status bar's pane, overflow pane and tray item lists in collections that set each
 * item's Owner on insert and clear it on removal or replacement. Any removal, or a call to
 * OnItemIsVisibleChanged, schedules one divider pass on the application's next Idle event, so a
 * burst of changes is settled once. The pass walks each pane list and decides which dividers show,
 * based on the visible, checked panes between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;
using Point = System.Windows.Point;

namespace Autodesk.AutoCAD.StatusBar
{
    /// <summary>
    /// StatusBar
    /// </summary>
    public class StatusBar : IDisposable
    {
        #region Member Variables
        /// <summary>
        /// True while a divider pass is waiting for Idle; it keeps the handler from being
        /// subscribed twice.
        /// </summary>
        private bool mItemIsVisibleChanged;
		#endregion

		#region Constructors
        internal StatusBar()
        {
            Panes = new PaneCollection(this);
			TrayItems = new TrayItemCollection(this);
			OverflowPanes = new PaneCollection(this);

            NotifyOnRemove = true;

			// Starting value for each divider pass, acting as the divider before the first pane.
			DummyDivider = new Divider();
        }
        #endregion

        #region Properties
		/// <summary>
		/// gets the collection of panes.
		/// </summary>
        public IList<Pane> Panes
        {
            get;
            internal set;
        }

		public IList<Pane> OverflowPanes
		{
			get;
			internal set;
		}

		public IList<TrayItem> TrayItems
		{
			get;
			private set;
		}

        internal Divider DummyDivider
        {
            get;
            private set;
        }

		/// <summary>
		/// Set true in the constructor; the collections read it to decide whether a removed item
		/// receives OnStatusBarItemDeleted.
		/// </summary>
		public bool NotifyOnRemove
		{
			get;
			set;
		}
		#endregion

        #region Class Implementation
		protected class StatusBarItemCollection<T> : ObservableCollection<T> where T : StatusBarItem
		{
            readonly StatusBar mOwner;

            public StatusBarItemCollection(StatusBar owner)
			{
				Util.VerifyNullArguments(owner);
                mOwner = owner;
			}

            void Attach(T item)
			{
				if (item != null)
				{
                    item.Owner = mOwner;
				}
			}

            void Dettach(int index)
			{
                T item = this[index];
                if (item != null)
				{
                    item.Owner = null;
				}
			}

			protected override void InsertItem(int index, T item)
			{
				Attach(item);
				base.InsertItem(index, item);
			}

			protected override void RemoveItem(int index)
			{
				// The item is captured first so that it can be notified after it has left the list
				// and lost its owner.
				StatusBarItem item = (StatusBarItem)this[index];
                bool notifyOnRemove = false;
                if (mOwner != null)
            {
                    notifyOnRemove = mOwner.NotifyOnRemove;
                    // This only schedules the divider pass on Idle; the list has not changed yet
                    // at this point.
                    mOwner.ItemRemoved();
            }

				Dettach(index);
                base.RemoveItem(index);

 				if (item != null && notifyOnRemove)
				{
					item.OnStatusBarItemDeleted();
				}
			}

			protected override void SetItem(int index, T item)
			{
				Dettach(index);
				Attach(item);
				base.SetItem(index, item);
			}

			/// <summary>
			/// Owners are cleared before the base clear. ClearItems does not go through RemoveItem,
			/// so no deleted notification or divider pass happens here.
			/// </summary>
			protected override void ClearItems()
			{
				for (int i = 0; i < Count; i++)
				{
					Dettach(i);
				}
				base.ClearItems();
			}
		}

		protected class TrayItemCollection : StatusBarItemCollection<TrayItem>
		{
			public TrayItemCollection(StatusBar owner) : base(owner)
			{
			}

			protected override void InsertItem(int index, TrayItem item)
			{
				// The animation starts after the base insert, so the item is already listed and
				// owned when it goes to the Pulse state.
				base.InsertItem(index, item);
				if (StatusBarService.AllowTrayItemAnimation)
				{
					item.AllowsAnimation = true;
					item.GoToState("Pulse");
				}
			}
		}

		protected class PaneCollection : StatusBarItemCollection<Pane>
		{
			public PaneCollection(StatusBar owner) : base(owner)
			{
			}

			protected override void InsertItem(int index, Pane item)
			{
				item.ReadFromRegistry();
				base.InsertItem(index, item);
			}
		}

        protected class OverflowPaneCollection : StatusBarItemCollection<Pane>
		{
            public OverflowPaneCollection(StatusBar owner)
                : base(owner)
            {
            }

            protected override void InsertItem(int index, Pane item)
            {
                item.ReadFromRegistry();
                base.InsertItem(index, item);
            }
        }

        internal void ItemRemoved()
        {
            // don't run the code if an item is removed from the collections because
            // more items could be removed/added yet.
            OnItemIsVisibleChanged();
        }

        internal void OnItemIsVisibleChanged()
        {
            if (mItemIsVisibleChanged)
            {
                return;
            }

            mItemIsVisibleChanged = true;
            ApplicationServices.Core.Application.Idle += OnIdle;
        }

        /// <summary>
        /// Runs once for each scheduled pass: it detaches itself and clears the flag before
        /// updating dividers.
        /// </summary>
        void OnIdle(object sender, EventArgs e)
        {
            if (!mItemIsVisibleChanged)
            {
                return;
            }

            mItemIsVisibleChanged = false;
            ApplicationServices.Core.Application.Idle -= OnIdle;
            UpdateDividers();
        }

        internal virtual void UpdateDividers()
        {
            UpdateDividers(OverflowPanes);
            UpdateDividers(Panes);
        }

        protected void UpdateDividers(IList<Pane> panes)
        {
            Divider currentDivider = DummyDivider;

            foreach (Pane item in panes)
            {
                Divider divider = item as Divider;
                
                if (divider == null)
                {
                    if (item.IsVisible && item.IsCheckedFromCustomization)
                    {
                        currentDivider = null;
                    }
                    continue;
                }

                // A divider that follows a shown, non-sub divider with no visible checked pane
                // between them is hidden. After a sub-divider, the sub-divider is hidden instead
                // and this one shows. Example: visible pane, divider, hidden pane, divider: the
                // first divider shows and the second hides, unless the first is a sub-divider.
                if (currentDivider != null && currentDivider.IsSubDivider == false)
                {
                    divider.IsVisible = false;
                    continue;
                }

                if (currentDivider != null)
                {
                    currentDivider.IsVisible = false;
                }

                divider.IsVisible = true;
                currentDivider = divider;
            }

            // The current divider is null when a visible, checked pane followed the last shown
            // divider; otherwise that divider, or the dummy for a list with no such pane, is
            // hidden.
            if (currentDivider != null) //last one is a divider.
            {
                currentDivider.IsVisible = false;
            }
        }
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
		}
		#endregion

	}
}
