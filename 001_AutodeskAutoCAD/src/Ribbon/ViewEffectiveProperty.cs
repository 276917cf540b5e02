/*
 * Backs ribbon bindings for named views and 2D view commands. ViewEffectiveProperty exposes the
 * current named view: it caches a chosen value, falls back to the collection's current item, and
 * clears its cache whenever the named-view collection changes. ViewCommand wraps either a command
 * name looked up in UIBindings.Commands or an ICommand handler, and does not run when the
 * selection held objects on locked layers. ViewCommands is a string-keyed cache of ViewCommand
 * instances, seeded from Views2DCommands members and extended on demand.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    class ViewEffectiveProperty : INotifyPropertyChanged
    {
        public ViewEffectiveProperty()
        {
            // Subscribing here means every add, remove or reset of named views resets the cache.
            Application.UIBindings.Collections.NamedViews.CollectionChanged += new NotifyCollectionChangedEventHandler(NamedViews_CollectionChanged);
        }

        private void NamedViews_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Force the getter to determine the current value
            mCurrent = null;

            // Notify property changed
            if (PropertyChanged != null)
            {
                // Raised so bindings call the getter again, which now reports the collection's
                // current item.
                PropertyChanged(this, new PropertyChangedEventArgs("Current"));
            }
        }

        /// <summary>
        /// Cached selection; null means "ask NamedViews.CurrentItem".
        /// </summary>
        private object mCurrent;
        public object Current
        {
            get
            {
                if (mCurrent != null)
                {
                    return mCurrent;
                }
                else if (Application.UIBindings.Collections.NamedViews.CurrentItem != null)
                {
                    return Application.UIBindings.Collections.NamedViews.CurrentItem;
                }
                else
                {
                    // Reached only when both the cache and CurrentItem are null, so this returns
                    // null.
                    return mCurrent;
                }
            }
            set
            {
                mCurrent = value;

                INamedValue view = mCurrent as INamedValue;
                if (view != null)
                {
                    // A named view is restored by sending a -VIEW RESTORE command with the name
                    // quoted; e.g. a view called Front becomes ^C^C_-VIEW _RESTORE "Front"
                    // followed by a newline. This branch raises no PropertyChanged and leaves
                    // CurrentItem untouched.
                    RibbonUtil.SendStringToExecute(string.Format("^C^C_-VIEW _RESTORE \"{0}\"\n",
                        view.Name));
                }
                else
                {
                    // Allow None (null) to be selected
                    ICustomTypeDescriptor structure = mCurrent as ICustomTypeDescriptor;
                    // A value that is neither a named view nor a type descriptor, including null,
                    // is only cached; null clears the cache, so the getter falls back to
                    // CurrentItem.
                    if (structure != null)
                    {
                        Application.UIBindings.Collections.NamedViews.CurrentItem = structure;
                    }

                    // Notify property changed
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Current"));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    class ViewCommand : DependencyObject, ICommand
    {
        /// <summary>
        /// The flag is ignored, and this overload leaves both CommandString and CommandHandler
        /// null, so Execute does nothing beyond the locked-layer check.
        /// </summary>
        public ViewCommand(bool isOptimized) { }

        public ViewCommand(string cmdStr) => CommandString = cmdStr;

        public ViewCommand(ICommand cmdHdr) => CommandHandler = cmdHdr;

        public bool CanExecute(object parameter) => mCanExecute;

        /// <summary>
        /// CanExecuteChanged is raised only when the flag actually flips, so repeated calls with
        /// the same value are silent.
        /// </summary>
        public void SetCanExecute(bool value)
        {
            if (mCanExecute != value)
            {
                mCanExecute = value;
                if (CanExecuteChanged != null)
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        void DoCommand(object parameter) 
        {
            if (!CheckObjectsOnLockedLayer())
            {
                if (!string.IsNullOrEmpty(CommandString))
                {
                    Application.UIBindings.Commands[CommandString].Execute(parameter);
                }
                else
                {
                    if (CommandHandler != null)
                        CommandHandler.Execute(parameter);
                }
            }
        }

        /// <summary>
        /// CommandString wins over CommandHandler when both are set; with neither set, the call
        /// does nothing after the locked-layer check.
        /// </summary>
        public void Execute(object  parameter)
        {
            if (!CheckObjectsOnLockedLayer())
            {
                if (!string.IsNullOrEmpty(CommandString))
                {
                    // The looked-up command is set to run synchronously before it is executed.
                    Application.UIBindings.Commands[CommandString].Synchronous = true;
                    Application.UIBindings.Commands[CommandString].Execute(parameter);
                }
                else
                {
                    if (CommandHandler != null)
                        CommandHandler.Execute(parameter);
                }
            }
        }

        public string CommandString
        {
            get => mCommandString;
            set => mCommandString = value;
        }

        public ICommand CommandHandler
        {
            get => mCommandHandler;
            set => mCommandHandler = value;
        }

        /// <summary>
        /// Returns true, which blocks the command, when the selection contained objects on locked
        /// layers.
        /// </summary>
        private bool CheckObjectsOnLockedLayer()
        {
            // The returned count drives the dialog: e.g. 3 sets the variable
            // NumberOfObjectsOnLockedLayer to "3", while zero shows nothing and lets the command
            // run.
            int numberOfLockedLayerObjs = Application.UIBindings.Collections.Selection.RemoveNonEditableObjects(Autodesk.AutoCAD.Windows.Data.Selection.NonEditableType.LockedLayer);
            if (numberOfLockedLayerObjs > 0)
            {
                Dictionary<string, string> variables = new Dictionary<string, string>();
                variables.Add("NumberOfObjectsOnLockedLayer", numberOfLockedLayerObjs.ToString());
                TaskDialog dialog = TaskDialog.CreateFromFile(QuadatorTaskDialogs.Source(), QuadatorTaskDialogs.PropertiesObjectsOnLockedLayers, variables);
                dialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                return true;
            }

            return false;
        }

        public event EventHandler CanExecuteChanged;

        bool mCanExecute = true;
        string mCommandString = null;
        ICommand mCommandHandler = null;
    }

    /// <summary>
    /// Hands out one shared ViewCommand per key, so every binding to the same key sees the same
    /// CanExecute flag.
    /// </summary>
    class ViewCommands : ILookup<ViewCommand>
    {
        public ViewCommands()
        {
            // Fifteen entries are seeded from Views2DCommands members; the keys must stay distinct
            // because Dictionary.Add throws on a duplicate.
            mCommands = new Dictionary<string, ViewCommand>();

            // Pre-allocate
            mCommands.Add("ViewOption", new ViewCommand(Application.UIBindings.Views2DCommands.ViewOption));
            mCommands.Add("ViewStyleFB", new ViewCommand(Application.UIBindings.Views2DCommands.ViewStyleFB));
            mCommands.Add("ViewStyleWH", new ViewCommand(Application.UIBindings.Views2DCommands.ViewStyleWH));
            mCommands.Add("ViewStyleWV", new ViewCommand(Application.UIBindings.Views2DCommands.ViewStyleWV));
            mCommands.Add("ViewStyleSV", new ViewCommand(Application.UIBindings.Views2DCommands.ViewStyleSV));
            mCommands.Add("ViewStyleSH", new ViewCommand(Application.UIBindings.Views2DCommands.ViewStyleSH));
            mCommands.Add("ViewMove", new ViewCommand(Application.UIBindings.Views2DCommands.ViewMove));
            mCommands.Add("ViewAccept", new ViewCommand(Application.UIBindings.Views2DCommands.ViewAccept));
            mCommands.Add("ViewCancel", new ViewCommand(Application.UIBindings.Views2DCommands.ViewCancel));
            mCommands.Add("ViewUpdateAll", new ViewCommand(Application.UIBindings.Views2DCommands.ViewUpdateAll));
            mCommands.Add("ViewSelect", new ViewCommand(Application.UIBindings.Views2DCommands.ViewSelect));
            mCommands.Add("ViewSelectDepth", new ViewCommand(Application.UIBindings.Views2DCommands.ViewSelectDepth));
            mCommands.Add("ViewReturn", new ViewCommand(Application.UIBindings.Views2DCommands.ViewReturn));
            mCommands.Add("ViewBaseMS", new ViewCommand(Application.UIBindings.Views2DCommands.ViewBaseMS));
            mCommands.Add("ViewBaseINV", new ViewCommand(Application.UIBindings.Views2DCommands.ViewBaseINV));
        }

        public ViewCommand this[string key]
        {
            get
            {
                ViewCommand cmd = null;
                if (mCommands.TryGetValue(key, out cmd))
                {
                    return cmd;
                }
                else
                {
                    // An unknown key becomes a command-string ViewCommand, so executing it runs
                    // UIBindings.Commands[key]. It is cached, so later lookups return the same
                    // instance, and a null key throws from TryGetValue.
                    cmd = new ViewCommand(key);
                    mCommands.Add(key, cmd);
                    return cmd;
                }
            }
        }

         /// <summary>
         /// Returns this same instance, so the lookup can also be reached through a Commands
         /// property.
         /// </summary>
         public ViewCommands Commands
         {
             get
             {
                 return this;
             }
         }
        Dictionary<string, ViewCommand> mCommands;
    }
}
