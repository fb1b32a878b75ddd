/*
 * Builds request URLs for a server node, maps camera capability attributes from an XML element
 * onto camera nodes, and exposes the node's connection settings as remanent properties. Name,
 * Password and Host are held in fields of this node, while Username, Port and UseSSL are stored on
 * serverSettings. Each settings property creates its RemanentProperty lazily on first access and
 * then reads and writes through it. BuildUrl joins the scheme, Host and Port into a prefix.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
    {
        /// <summary>
        /// Returns null instead of throwing when any step fails, so callers must check for null
        /// before using the result.
        /// </summary>
        internal string BuildUrl(string relativePath)
        {
            try
            {
                // For Host "srv" and Port 8080 the prefix is whatever GetProtocolScheme returns
                // followed by "srv:8080"; no slash is inserted before relativePath.
                String UrlPrefix = String.Concat(GetProtocolScheme(), Host, ":", Port);

                // GetLastError is called a second time inside the branch, so the value appended is
                // re-read rather than the one just tested.
                if (!String.IsNullOrEmpty(GetLastError()))
                {
                    UrlPrefix = String.Concat(UrlPrefix, CameraSelectorUserControl.DecodeString(4, 6L, 2147295938), GetLastError(), '/', ServersNode.DecodeString(2002152707, typeof(ServerNode), 7));
                }

                // Escaping is applied to the whole joined string, so relativePath should be passed
                // unescaped to avoid double escaping.
                return Uri.EscapeUriString(UrlPrefix + relativePath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private bool GetDirty()
        {
            return dirty;
        }

        private void SetDirty(bool value)
        {
            dirty = value;
        }

        /// <summary>
        /// Backed by the lastStatus field, and raises NotifyPropertyChanged only when the value
        /// actually differs.
        /// </summary>
        public string LicenseID { get { return lastStatus; } set { if(LicenseID != value) { lastStatus = value; NotifyPropertyChanged("LicenseID"); } } }

        /// <summary>
        /// Reads and writes straight through to serverSettings, and raises a change notification
        /// only on a real change.
        /// </summary>
        public string Edition { get { return serverSettings.Edition; } set { if(Edition != value) { serverSettings.Edition = value; NotifyPropertyChanged("Edition"); } } }

        /// <summary>
        /// Only PTZ cameras have their capability flags and the sixteen preset values read. Each
        /// attribute must be present, or Attribute returns null and reading Value throws.
        /// </summary>
        private static void ReadCameraAttributes(XElement CameraDetail, CameraNode CameraNode)
        {
            // Every Boolean.Parse here accepts only "true" or "false" (case-insensitive,
            // surrounding whitespace allowed) and throws FormatException on any other text, which
            // stops the remaining assignments.
            if(CameraNode.IsPtz)
            {
                CameraNode.CanManualFocus = Boolean.Parse(CameraDetail.Attribute("canManualFocus").Value);
                CameraNode.CanManualIris = Boolean.Parse(CameraDetail.Attribute("canManualIris").Value);
                CameraNode.CanPan = Boolean.Parse(CameraDetail.Attribute("canPan").Value);
                CameraNode.CanTilt = Boolean.Parse(CameraDetail.Attribute("canTilt").Value);
                CameraNode.CanZoom = Boolean.Parse(CameraDetail.Attribute("canZoom").Value);
                CameraNode.CanSliderZoom = Boolean.Parse(CameraDetail.Attribute("canSliderZoom").Value);
                CameraNode.CanPreset = Boolean.Parse(CameraDetail.Attribute("canPreset").Value);
                CameraNode.CanStepMove = Boolean.Parse(CameraDetail.Attribute("canStepMove").Value);
                CameraNode.CanDiagonalMove = Boolean.Parse(CameraDetail.Attribute("canDiagonalMove").Value);
                CameraNode.CanStop = Boolean.Parse(CameraDetail.Attribute("canStop").Value);
                CameraNode.CanDisplayFocusValue = Boolean.Parse(CameraDetail.Attribute("canDisplayFocusValue").Value);
                CameraNode.CanDisplayIrisValue = Boolean.Parse(CameraDetail.Attribute("canDisplayIrisValue").Value);
                CameraNode.CanAutoFocus = Boolean.Parse(CameraDetail.Attribute("canAutoFocus").Value);
                CameraNode.CanClickPT = Boolean.Parse(CameraDetail.Attribute("canClickPT").Value);
                CameraNode.CanAreaZoom = Boolean.Parse(CameraDetail.Attribute("canAreaZoom").Value);
                // Preset attribute names come from DecodeString and ResolveString calls rather
                // than literals, and their values are copied as raw strings.
                CameraNode.Preset1 = CameraDetail.Attribute(CameraSelectorUserControl.DecodeString(3, 3L, 2147297196)).Value;
                CameraNode.Preset2 = CameraDetail.Attribute(DecodeString(2, 622501949, 3)).Value;
                CameraNode.Preset3 = CameraDetail.Attribute(global::Pairs.LocalizedStrings.ResolveString(6, 1437369431, null)).Value;
                CameraNode.Preset4 = CameraDetail.Attribute(CameraSelectorUserControl.DecodeString(8, 0L, 2147297193)).Value;
                CameraNode.Preset5 = CameraDetail.Attribute(DecodeString(2, 622501935, 7)).Value;
                CameraNode.Preset6 = CameraDetail.Attribute(CameraSelectorUserControl.DecodeString(1, 4L, 2147297210)).Value;
                CameraNode.Preset7 = CameraDetail.Attribute(DecodeString(8, 622501924, 6)).Value;
                CameraNode.Preset8 = CameraDetail.Attribute(global::Pairs.LocalizedStrings.ResolveString(3, 1437369772, null)).Value;
                CameraNode.Preset9 = CameraDetail.Attribute(CamerasNodeControl.DecryptString(3709706, null, 5)).Value;
                CameraNode.Preset10 = CameraDetail.Attribute(PlayManager.DecodeString(4, 464567130, 9L)).Value;
                CameraNode.Preset11 = CameraDetail.Attribute(CameraSelectorUserControl.DecodeString(6, 13L, 2147297163)).Value;
                CameraNode.Preset12 = CameraDetail.Attribute(CamerasNodeControl.DecryptString(3709719, null, 2)).Value;
                CameraNode.Preset13 = CameraDetail.Attribute(PlayManager.DecodeString(8, 464567129, 12L)).Value;
                CameraNode.Preset14 = CameraDetail.Attribute(CamerasNodeControl.DecryptString(3709733, null, 5)).Value;
                CameraNode.Preset15 = CameraDetail.Attribute(PlayManager.DecodeString(7, 464567107, 3L)).Value;
                CameraNode.Preset16 = CameraDetail.Attribute(CameraSelectorUserControl.DecodeString(8, 4L, 2147297160)).Value;
            }
            else
            {
                // Only CanPreset is cleared for non-PTZ cameras, so the other capability flags
                // keep whatever values they already had.
                CameraNode.CanPreset = false;
            }
        }

        /// <summary>
        /// Created on first access with String.Empty as default; OnNameChanged is wired as the
        /// change callback.
        /// </summary>
        public RemanentProperty<string> NameRemanentProperty { get { return nameValue ?? (nameValue = new RemanentProperty<string>(this, nameof(Name), String.Empty, true, 0, false, null, new Action<string, string>(OnNameChanged), true)); } }

        private void OnNameChanged(string oldValue, string newValue)
        {
            // Keeps the node's displayed Text in step with the stored Name.
            Text = newValue;
        }

        public String Name { get { return NameRemanentProperty.Value; } set { NameRemanentProperty.Value = value; } }

        /// <summary>
        /// Stored on serverSettings rather than on this node, and created there if serverSettings
        /// has none yet.
        /// </summary>
        public RemanentProperty<string> UsernameRemanentProperty { get { return serverSettings.UsernameProperty ?? (serverSettings.UsernameProperty = new RemanentProperty<string>(this, nameof(Username), String.Empty, true, 0, false, null, null, true)); } }

        public String Username { get { return UsernameRemanentProperty.Value; } set { UsernameRemanentProperty.Value = value; } }

        /// <summary>
        /// Built like the other string settings except that its sixth constructor argument is true.
        /// </summary>
        public RemanentProperty<string> PasswordRemanentProperty { get { return passwordValue ?? (passwordValue = new RemanentProperty<string>(this, nameof(Password), String.Empty, true, 0, true, null, null, true)); } }

        public String Password { get { return PasswordRemanentProperty.Value; } set { PasswordRemanentProperty.Value = value; } }

        /// <summary>
        /// Uses OnHostChanged as its callback, so a Host edit re-queries the connect command.
        /// </summary>
        public RemanentProperty<string> HostRemanentProperty { get { return hostValue ?? (hostValue = new RemanentProperty<string>(this, nameof(Host), string.Empty, true, 0, false, null, new Action<string, string>(OnHostChanged), true)); } }

        private void OnHostChanged(string oldValue, string newValue)
        {
            // Asks ConnectCommand whether it can run with a null parameter after every Host
            // change.
            ConnectCommand.CanExecute(null);
        }

        public String Host { get { return HostRemanentProperty.Value; } set { HostRemanentProperty.Value = value; } }
        /// <summary>
        /// Defaults to 80 and is kept on serverSettings; BuildUrl writes this value after the colon
        /// in the URL prefix.
        /// </summary>
        public RemanentProperty<Int32> PortRemanentProperty { get { return serverSettings.PortProperty ?? (serverSettings.PortProperty = new RemanentProperty<Int32>(this, nameof(Port), 80, true, 0, false, null, null, true)); } }
        public Int32 Port { get { return PortRemanentProperty.Value; } set { PortRemanentProperty.Value = value; } }
        /// <summary>
        /// Defaults to false and is kept on serverSettings alongside Username and Port.
        /// </summary>
        public RemanentProperty<Boolean> UseSSLRemanentProperty { get { return serverSettings.UseSSLProperty ?? (serverSettings.UseSSLProperty = new RemanentProperty<Boolean>(this, nameof(UseSSL), false, true, 0, false, null, null, true)); } }
        public Boolean UseSSL { get { return UseSSLRemanentProperty.Value; } set { UseSSLRemanentProperty.Value = value; } }
    }
}
