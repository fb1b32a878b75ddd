/*
 * Opens the view in a separate window, switches it in and out of replay mode, and copies it to the
 * clipboard as XML. OpenWindow rebuilds the view's layout in a new container, binds its view
 * controls to this node and shows a Window whose size, position, border and topmost flag come from
 * the node. OnWindowClosing clears Window, and that value decides whether CloseWindowCommand is
 * enabled. Setting ReplayMode starts or stops the playback timer and passes the mode to every
 * camera control in the window's container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using go1984Silverlight.Dialogs;
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewNode : NodeParentNodeChildBase<ViewsNode,ViewNode,NodeBase.NodeBase>
    {
        #region Methods

        /// <summary>
        /// The layout is written to an XElement and loaded back into a fresh container, so the
        /// window gets its own control instances rather than sharing the editor's.
        /// </summary>
        private void OpenWindow(object e)
        {
            var viewControlElement = new XElement("AdornableContainer");

            MessageDialog.SaveContainerTo(AdornableContainer,viewControlElement,'\0','\0');

            WindowAdornableContainer=new AdornableContainer();

            ImageViewControl.LoadFromXml(WindowAdornableContainer,viewControlElement);

            // This query is lazy and runs only when the foreach below enumerates it, giving each
            // loaded ViewControl a reference back to this node.
            var viewControls=(from adornableControl in WindowAdornableContainer.AdornableControls
                              where adornableControl.Content is ViewControl
                              select (ViewControl)adornableControl.Content);

            foreach(var viewControl in viewControls)
                viewControl.ViewNode=this;

            // The copy is shown read-only, with edit mode off and nothing selected.
            Go1984TreeItem.SetEditMode(WindowAdornableContainer,false);

            SceneNode.GetUnselectAllCommand(WindowAdornableContainer).Execute(null);

            WindowZoomAnimator=new ZoomAnimator();

            // The ViewWindow is created once and reused on later opens, while the container and
            // zoom animator are replaced every time.
            if(GetViewWindow()==null)
                SetViewWindow(new ViewWindow(this));

            var window=new Window();
            
            window.Title=Title;

            Go1984TreeDetail.SetWindowContent(window,GetViewWindow());
            
            // Window must be set before UpdateDelegateCommands runs, so that CanCloseWindow sees
            // an open window.
            Window=window;

            if(HasBorder)
                Window.WindowStyle=WindowStyle.SingleBorderWindow;
            else
                Window.WindowStyle=WindowStyle.None;

            Window.Width=Width;
            Window.Height=Height;
            
            Window.TopMost=TopMost;
            
            Window.Left=Left;
            Window.Top=Top;
            
            // The handler is attached before Show, so closing the window by any route clears
            // Window and refreshes command state.
            Window.Closing+=OnWindowClosing;
            Window.Show();

            this.UpdateDelegateCommands(null);
            }

        private void OnWindowClosing(object sender,System.ComponentModel.ClosingEventArgs e)
        {
            // WindowAdornableContainer is not cleared here, so CameraViewControls still enumerates
            // the last container after the window closes.
            Window=null;

            this.UpdateDelegateCommands(null);
        }

        #endregion

        #region Windows

        public NodeDelegateCommand CloseWindowCommand
        { get { return(closeWindowCommandField??(closeWindowCommandField=new NodeDelegateCommand(this,true,CloseWindow,CanCloseWindow,"CloseWindowCommand"))); } }
        
        /// <summary>
        /// The command is enabled only while a window is open, so CloseWindow never runs with a
        /// null Window.
        /// </summary>
        private bool CanCloseWindow(object e)
        { return(Window!=null); }

        private void CloseWindow(object e)
        { Window.Close(); }

        public Window Window { get { return(window); } private set { window=value; } }

        private ViewWindow GetViewWindow()
        { return(viewWindow); }

        private void SetViewWindow(ViewWindow value)
        { viewWindow=value; }

        #endregion

        #region Replay

        /// <summary>
        /// Setting the property to false is always accepted, but true is accepted only when
        /// AllowReplayMode is set. Assigning the current value does nothing and raises no event.
        /// For example, with ReplayMode false and AllowReplayMode false, setting true leaves
        /// everything unchanged.
        /// </summary>
        public bool ReplayMode
		{
			get { return(viewState.ReplayMode); }
			set
				{        
				if(!value||AllowReplayMode)
					{
					if(value!=ReplayMode)
						{
						viewState.ReplayMode=value;

                        // ReplayMode is read back after the store, so this branch follows the new
                        // value.
                        if(ReplayMode)
                            {
                            GetPlaybackTimer().Start();
                            SetFrameTime(Home.CurrentTimestamp(345, 310));
                            }
                        else
                            {
                            GetPlaybackTimer().Stop();
                            LiveReplayText="Replay";
                            }

                        // If no window was ever opened, CameraViewControls is empty and no control
                        // is updated.
                        foreach(var cameraViewControl in CameraViewControls)
                            cameraViewControl.ReplayMode=ReplayMode;

                        this.UpdateDelegateCommands(null);
					
                        // Commands are refreshed before PropertyChanged and ReplayModeChanged
                        // fire, so listeners see the updated command state.
                        NotifyPropertyChanged("ReplayMode");
						OnReplayModeChanged(new ReplayModeChangedEventArgs());
						}
					}
				}
		}

        #region ReplayModeChanged

        public event ReplayModeChangedHandler ReplayModeChanged;

        private void OnReplayModeChanged(ReplayModeChangedEventArgs e)
        {
            if(ReplayModeChanged!=null)
                ReplayModeChanged(this,e);
        }

        #endregion

        public IEnumerable<CameraViewControl> CameraViewControls
        {
            get 
                {
                if(WindowAdornableContainer==null)
                    return(Enumerable.Empty<CameraViewControl>());

                // Only camera controls that have a Camera assigned are returned. The query is
                // re-evaluated on each enumeration.
                return 
                    (from adornableControl in WindowAdornableContainer.AdornableControls
                     where adornableControl.Content is CameraViewControl
                     let cameraViewControl=(CameraViewControl)adornableControl.Content
                     where cameraViewControl.Camera != null
                     select cameraViewControl); 
                }
        }

        public bool ReplayPaused
        {
            get { return(replayPaused); }
            // Only the flag is stored and announced here. The playback timer is not touched.
            set
				{
                if(value!=ReplayPaused)
                    { 
                    replayPaused=value;

                    NotifyPropertyChanged("ReplayPaused");
                    }
                }
        }

        public RemanentProperty<double> ReplaySpeedRatioRemanentProperty
        {
            // The property is created lazily on first access with a default of 4. Each change
            // calls OnReplaySpeedRatioChanged, which refreshes command state.
            get { return(replaySpeedRatioRemanent??(replaySpeedRatioRemanent=new RemanentProperty<double>(this,"ReplaySpeedRatio",4d,true,0,false,null,OnReplaySpeedRatioChanged,false))); }
        }

        private void OnReplaySpeedRatioChanged(double oldValue,double newValue)
        {
            this.UpdateDelegateCommands(null);
        }

        public double ReplaySpeedRatio
        {
            get { return(ReplaySpeedRatioRemanentProperty.Value); }
            set { ReplaySpeedRatioRemanentProperty.Value=value; }
        }

        #endregion

        #region Copying

        public NodeDelegateCommand CopyCommand
        		{ get { return(copyCommandField??(copyCommandField=new NodeDelegateCommand(this,false,CopyView,CanCopy,"CopyCommand"))); } }

		/// <summary>
		/// Copying is always allowed.
		/// </summary>
		private bool CanCopy(object e)
		{ return(true); }

		private void CopyView(object e)
		{ 
        // The view's saved state is wrapped in a ViewControl element, with a Type attribute and
        // this node's runtime type name as NodeName, and its text is placed on the system
        // clipboard.
        var viewControlElement=new XElement(
                "ViewControl",

                new XAttribute("Type",SceneNodeControl.GetVersion(ViewsNodeControl.GetGlobalInstance('Ź', 'Ī'), 912, 'ϡ')),
                new XAttribute("NodeName",GetType().Name),

                Save(false));

        System.Windows.Clipboard.SetText(viewControlElement.ToString());
        }

        #endregion
        }
    }
