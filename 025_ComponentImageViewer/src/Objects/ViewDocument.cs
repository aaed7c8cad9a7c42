/*
 * Groups a set of view containers that show the same image with shared display settings and line
 * wrap. One container at a time is current; it receives view-type switches and is the one shown
 * when the module proxy reuses a panel. Settings given to the document are pushed to every
 * container and applied to containers created later. The last shown image is kept so a switched
 * view can show it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Bible.Common.Actions;
using System.Reflection;

using Component.ImageViewer.Properties;
using Component.ImageViewer.Controls;
using Component.ImageViewer.Configuration;
using Component.ImageViewer.ViewPlugin;
using Source.ImageData;

namespace Component.ImageViewer.Objects
{
    public class ViewDocument
    {
        /// <summary>
        /// Last image passed to ShowImage; null until then, and kept when a non-image request
        /// arrives.
        /// </summary>
        ViewDisplayArguments _contentToDisplay;
        bool _lineWrap;
        OpenDocumentEventArgs _openDocArgs;
        ViewContainer _currentContainer;
        DisplayConfiguration _displayConfiguration;

        public string ImageLocation { get { return _contentToDisplay == null ? null : _contentToDisplay.ImageLocation; } }
        public DisplayConfiguration DisplayConfiguration
        {
            get { return _displayConfiguration; }
            set
            {
                _displayConfiguration = value;
                RefreshViews();
            }

        }



        internal bool LineWrap
        {
            get { return _lineWrap; }
            // Pushed to every existing view, and stored for containers made later.
            set
            {
                foreach (var viewContainer in ViewContainers)
                    viewContainer.CurrentView.LineWrap = value;
                _lineWrap = value;
            }
        }


        public Collection<ViewContainer> ViewContainers { get; private set; }


        internal ViewDocument()
        {
            ViewContainers = new Collection<ViewContainer>();
        }

        /// <summary>
        /// Becomes the current container. The view type is set before initialization, so the
        /// settings go to the view of that type; EndInit runs even if a setter throws, and in that
        /// case the container is not added.
        /// </summary>
        internal ViewContainer CreateViewContainer(Type useView)
        {
            _currentContainer = new ViewContainer(this);
            _currentContainer.CurrentViewType = useView;
            try
            {
                _currentContainer.CurrentView.BeginInit();
                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = DisplayConfiguration;
            }
            finally
            {
                _currentContainer.CurrentView.EndInit();
            }

            ViewContainers.Add(_currentContainer);
            return _currentContainer;
        }

        /// <summary>
        /// Keeps a current container while any remain. With containers A, B and C and B current,
        /// removing B makes C, the last one, current; removing A leaves B current; removing the
        /// only one leaves none.
        /// </summary>
        internal void RemoveViewContainer(ViewContainer contaier)
        {
            ViewContainers.Remove(contaier);
            if (ViewContainers.Count == 0)
                _currentContainer = null;
            else if (_currentContainer == contaier)
                _currentContainer = ViewContainers[ViewContainers.Count - 1];
        }

        /// <summary>
        /// Throws ArgumentException for a container from another document, so the current one
        /// always belongs to this document.
        /// </summary>
        internal void SetActiveViewContainer(ViewContainer contaier)
        {
            if (ViewContainers.Contains(contaier))
                _currentContainer = contaier;
            else
                throw new ArgumentException(Component.ImageViewer.Properties.Resources.IncorrectContainerError);
        }

        internal ViewContainer GetCurrent() { return _currentContainer; }

        /// <summary>
        /// Only OpenImageDocumentEventArgs are shown; other requests are ignored and the last image
        /// stays.
        /// </summary>
        internal void ShowImage(OpenDocumentEventArgs openDocArgs)
        {
            var docArg = openDocArgs as OpenImageDocumentEventArgs;
            if (docArg != null)
            {
                _openDocArgs = openDocArgs;
                _contentToDisplay = new ViewDisplayArguments();
                _contentToDisplay.ImageLocation = docArg.Document;
                _contentToDisplay.Description = docArg.Description;
                foreach (var container in ViewContainers)
                {
                    container.CurrentView.ShowImage(_contentToDisplay);
                    // The title of the container's parent is set by reflection, only when the
                    // parent has a Title property, using the request's Name.
                    Type t = container.Parent.GetType();
                    PropertyInfo pr = t.GetProperty("Title");
                    if (pr != null)
                        pr.SetValue(container.Parent, openDocArgs.Name, null);
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no current container. After the type change, line wrap and
        /// display settings are set on the container's view again, and it shows the stored content,
        /// which is null before any image.
        /// </summary>
        internal void SwitchViewForCurrentContainer(Type newViewType)
        {
            if (_currentContainer != null)
            {
                _currentContainer.CurrentViewType = newViewType;

                _currentContainer.CurrentView.LineWrap = _lineWrap;
                _currentContainer.CurrentView.DisplayConfiguration = DisplayConfiguration;

                _currentContainer.CurrentView.ShowImage(_contentToDisplay);
            }
        }

        /// <summary>
        /// Reapplies the shared display configuration to every container's view, between BeginInit
        /// and EndInit.
        /// </summary>
        internal void RefreshViews()
        {
            foreach (var currentContainer in ViewContainers)
            {
                currentContainer.CurrentView.BeginInit();
                currentContainer.CurrentView.DisplayConfiguration = DisplayConfiguration;
                currentContainer.CurrentView.EndInit();
            }
        }
    }
}
