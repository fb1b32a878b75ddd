/*
 * Loads one recorded camera scene from the server and turns it into frames that can be shown,
 * stepped through and drawn as bars. The first access (LoadFrames, reached through the Bitmap
 * getter or the hover, highlight and select calls) sends an info request. InfoRequest_Receive
 * parses the reply into SceneImageInfo entries with cumulative timestamps, sets Count and
 * InfosReceived, and then moves to an initial frame. Moving the Position either decodes an already
 * received frame through UpdateBitmap or requests its image; ImageRequest_Receive stores the
 * stream and completes a pending move. Date, index, infos and flags live in a shared SceneState
 * object rather than in fields. UnloadFrames undoes an access and pairs Camera.SceneAccess with
 * SceneUnAccess.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using weldavia.Core;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Views.View;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using Pairs;
namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
	public sealed class Scene : NotifiableObject, IShredable
	{
		#region Members
		
		/// <summary>
		/// One shared placeholder image; the Bitmap setter compares against this exact reference to
		/// know that no frame is shown.
		/// </summary>
		public static readonly WriteableBitmap NoBitmap = new WriteableBitmap(Model.NoImage);
		
		private int count;
		private TimeSpan? duration;
		private int? currentPosition;
		private int? highlightedPosition;
		private int? playbackPosition;
        private WriteableBitmap bitmap;
        private CameraNode camera;
        private DateTime endTime;
        /// <summary>
        /// Frame the UI asked for whose image had not arrived; ImageRequest_Receive moves there
        /// once it does, and reaching it clears this.
        /// </summary>
        private int? requestedPosition;
        /// <summary>
        /// Frame index whose image is currently in bitmap, set at the end of the dispatcher
        /// callback in UpdateBitmap; UpdateBitmap uses it to skip decoding the same frame again.
        /// </summary>
        private int? selectedPosition;
        /// <summary>
        /// Set when an info request starts and cleared only by InfoRequest_Error, so LoadFrames
        /// does not send a second request while this is true.
        /// </summary>
        private bool loading;
        private Action imageInfosModified;
		private int accessCount;
		/// <summary>
		/// Backs StartTime (Date), Position (Index), the frame list and the Finished, InfosReceived
		/// and Accessed flags.
		/// </summary>
		private MonthNode.RefreshEventArgs.SceneState state;
		#endregion
		
        public Scene(CameraNode camera, DateTime startTime, DateTime endTime, int count, bool finished)
		{
            // state must exist before StartTime and Finished are set below, since those setters
            // write into it.
            state = new MonthNode.RefreshEventArgs.SceneState();
            bitmap = NoBitmap;
            state.ImageInfos = new ObservableCollection<SceneImageInfo>();
            Camera = camera;
            StartTime = startTime;
            EndTime = endTime;
            Count = count;
            Finished = finished;
		}
		
		#region Properties
		
        private static Dispatcher CurrentDispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }
		
        public CameraNode Camera
		{
            get { return camera; }
            private set { camera = value; }
		}
		
        public string StampString
        {
            get
            {
                return StartTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }
        
        public string SceneFile
        {
            get 
            { 
                DateTime a = StartTime;
                // Joins the start time in two formats with " _ " and appends a decoded suffix; the
                // dashes keep colons out of the name.
                return a.ToString("dd.MM.yyyy HH-mm-ss") + " _ " + a.ToString("dd.MM.yyyy_HH-mm-ss") + NotOOBPage.DecodeString(1578374870, 9L, 3);
            }
        }
		
        public string Time
        {
            get { return StartTime.ToString("dd.MM.yyyy_HH-mm-ss"); }
        }
		
        public DateTime StartTime
        {
            get { return state.Date; }
            private set { state.Date = value; }
        }
        
        public DateTime EndTime
        {
            get { return endTime; }
            private set { endTime = value; }
        }
        
        private ServerNode Server
        {
            get { return Camera.Server; }
        }
		
        public DateTime MonthDate
        {
            // First day of the start month at midnight, used to group the scene by month.
            get { return new DateTime(this.StartTime.Year, this.StartTime.Month, 1); }
        }
		
        public DateTime DayDate
        {
            get { return this.StartTime.Date; }
        }
        
        internal bool Finished
        {
            get { return state.Finished; }
            set { state.Finished = value; }
        }
		
        private int? RequestedPosition
        {
            get { return requestedPosition; }
            set { requestedPosition = value; }
        }
		
        private int? SelectedPosition
        {
            get { return selectedPosition; }
            set { selectedPosition = value; }
        }
		
        public string LongPositionTimestamp
        {
            get
            {
                // Empty until infos arrive or while Position is outside the list; for Position 4
                // of 120 frames the counter part reads "5 / 120", followed by a decoded suffix.
                if (!InfosReceived)
                    return string.Empty;
                if (Position >= state.ImageInfos.Count)
                    return string.Empty;
                SceneImageInfo positionImageInfo = state.ImageInfos[Position];
                return positionImageInfo.Timestamp.ToString("dd.MM.yyyy HH:mm:ss:fff") + "; " + (Position + 1) + " / " + Count + ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u0015', 1385595723, 1);
            }
        }
		
        public int Count
        {
            get { return count; }
            private set
            {
                // Raises the change only on a real change; the constructor's count of 0 therefore
                // raises nothing.
                if (value != this.Count)
                {
                    count = value;
                    this.NotifyPropertyChanged("Count");
                }
            }
        }
        
        public TimeSpan? Duration
        {
            get { return duration; }
            private set
            {
                // Nullable comparison, so going from unknown (null) to a value also raises the
                // change.
                if (value != Duration)
                {
                    duration = value;
                    this.NotifyPropertyChanged("Duration");
                }
            }
        }
		
        private int? CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                // Set from the info reply; each change raises two notifications whose names come
                // from decoded strings.
                if (value != CurrentPosition)
                {
                    currentPosition = value;
                    this.NotifyPropertyChanged(NotOOBPage.DecodeString(1578374862, 4L, 2));
                    this.NotifyPropertyChanged(NodeDelegateCommand.DecodeString(7, null, null, 1542340568));
                }
            }
        }
        
        private int? HighlightedPosition
        {
            get { return highlightedPosition; }
            set
            {
                // Set from the info reply; UpdateBitmap compares this value with the shown
                // bitmap's pixel width.
                if (value != HighlightedPosition)
                {
                    highlightedPosition = value;
                    this.NotifyPropertyChanged(ServersNode.DecodeString(2002152971, typeof(Match<,>), 3));
                    this.NotifyPropertyChanged(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u0008', 1385595712, 3));
                }
            }
        }
        
        private int? PlaybackPosition
        {
            get { return playbackPosition; }
            set
            {
                // Set from the info reply; like CurrentPosition it raises two decoded-name
                // notifications on each change.
                if (value != PlaybackPosition)
                {
                    playbackPosition = value;
                    this.NotifyPropertyChanged(NodeDelegateCommand.DecodeString(2, null, null, 1542340566));
                    this.NotifyPropertyChanged(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'ÿ', 1385595719, 4));
                }
            }
        }
        
        private bool Loading
        {
            get { return loading; }
            set { loading = value; }
        }
        
        internal bool InfosReceived
        {
            get { return state.InfosReceived; }
            private set { state.InfosReceived = value; }
        }
        
        public Action NotifyInfoReceived
        {
            get { return state.NotifyInfoReceived; }
            set { state.NotifyInfoReceived = value; }
        }
        
        public Action NotifyImageInfosModified
        {
            get { return imageInfosModified; }
            set { imageInfosModified = value; }
        }
        
        public WriteableBitmap Bitmap
		{
			get
			{
                // Reading the image also runs LoadFrames, so binding to Bitmap starts the info
                // request and the access bookkeeping.
                LoadFrames();
				return bitmap;
			}
			private set
			{
                if (value == bitmap)
					return;
                bitmap = value;
                // Putting the placeholder back forgets which frame was decoded, so the next
                // UpdateBitmap decodes again.
                if (bitmap == NoBitmap)
                    SelectedPosition = null;
                this.NotifyPropertyChanged("Bitmap");
			}
		}
        
        private int Accesscount
		{
            get { return accessCount; }
            set { accessCount = value; }
		}
		
        public bool Accessed
        {
            get { return state.Accessed; }
            private set { state.Accessed = value; }
        }
		
        /// <summary>
        /// True only after infos have arrived and no frame is still awaited.
        /// </summary>
        public bool RequestedPositionIsReceived
        {
            get 
            { 
                if (!InfosReceived)
                    return false;
                return RequestedPosition == null;
            }
        }
        
        internal int Position
        {
            get { return state.Index; }
            private set
            {
                // Changes are ignored before infos arrive, when unchanged, or outside 0 to
                // Count-1; since Count is set from the built list, value is always a valid index
                // below.
                if (!InfosReceived)
                    return;
                if (value == state.Index)
                    return;
                if (value >= Count)
                    return;
                if (value < 0)
                    return;
                if (state.ImageInfos.Count > 0)
                {
                    // Moves the Selected flag from the old frame to the new one.
                    state.ImageInfos[state.Index].Selected = false;
                    state.ImageInfos[value].Selected = true;
                }
                state.Index = value;
                if (value < state.ImageInfos.Count)
                {
                    // Reaching the awaited frame ends the wait.
                    if (state.Index == RequestedPosition)
                        RequestedPosition = null;
                }
                // A frame without a received image shows the placeholder and requests its image; a
                // received one is decoded at once.
                if (state.ImageInfos != null && state.ImageInfos[Position].State != PositionState.Received)
                {
                    Bitmap = NoBitmap;
                    RequestImage(Position);
                }
                else
                {
                    UpdateBitmap();
                }
                // Four change notifications with decoded names follow every accepted move, then
                // the optional modified callback.
                this.NotifyPropertyChanged(PlayManager.DecodeString(4, 464568069, 13L));
                this.NotifyPropertyChanged(ServerNode.DecodeString(value, 622503245, 0));
                this.NotifyPropertyChanged(CamerasNodeControl.DecryptString(3709397, null, 5));
                this.NotifyPropertyChanged(CameraSelectorUserControl.DecodeString(2, 4L, 2147295422));
                if (NotifyImageInfosModified != null)
                    NotifyImageInfosModified();
            }
        }
		
        public bool IsEndPosition
        {
            get
            {
                if (!InfosReceived)
                    return false;
                // False before infos arrive; with 10 frames the end is Position 9.
                return Position == Count - 1;
            }
        }
        
        public SceneNode SceneNode
        {
            // Each read calls Camera.AddToTree with this scene and returns its result.
            get { return this.Camera.AddToTree(this); }
        }
		#endregion
		
        /// <summary>
        /// The info request is sent whenever none is marked as loading; the rest runs only on the
        /// first access since the last UnloadFrames: the scene is counted, handed to
        /// Shredder.Current, decoded if possible and reported to the camera.
        /// </summary>
        internal void LoadFrames()
        {
            if (!Loading)
                StartRequestForInfos();
            if (Accessed)
                return;
            Accessed = true;
            Accesscount++;
            PresetViewControl.ShredItem<Shredder, IShredable>(Shredder.Current, this, 860, ';');
            UpdateBitmap();
            Camera.SceneAccess();
        }
		
        /// <summary>
        /// Does nothing unless accessed. A decoded image (SelectedPosition set) is handed to the
        /// shredder and the camera's pending requests for this scene are cancelled; the finally
        /// block still reports the release and clears Accessed if either of those throws.
        /// </summary>
        internal void UnloadFrames()
		{
            if (!Accessed)
                return;
			try
			{
                if (SelectedPosition != null)
                    NodeDelegateCommand.ShredInto<Shredder, IShredable>(Shredder.Current, this, 231, 248);
                Camera.RequestManager.Cancel(this);
			}
			finally
			{
                Camera.SceneUnAccess();
				Accessed = false;
			}
		}
        
        internal void StartRequestForInfos()
        {
            // Skipped only for a finished scene that is already loading; for an unfinished scene
            // each call sends a new request.
            if (Finished && Loading)
                return;
            Loading = true;
            var requestPath = "SceneCmd=80";
			requestPath += "&CamID=" + Camera.Text;
			requestPath += "&SceneDate=" + StartTime.ToString("dd.MM.yyyy");
			requestPath += "&SceneTime=" + StartTime.ToString("HH:mm:ss");
            // The path reads "SceneCmd=80&CamID=<camera
            // text>&SceneDate=dd.MM.yyyy&SceneTime=HH:mm:ss" filled from StartTime; the reply
            // arrives in InfoRequest_Receive.
            Camera.RequestStream(Server.BuildRequestUrl(requestPath), InfoRequest_Receive, InfoRequest_Requested, InfoRequest_Error, this, true, null);
        }
		
        private void InfoRequest_Receive(NodeRequest request, Stream stream, WebHeaderCollection responseHeader, Exception exception)
        {
            // A failed receive leaves Loading set; only InfoRequest_Error clears it.
            if (exception != null)
                return;
            string text = (string)ImageViewControl.ReadStreamAsString<Stream>(stream, '\u0094', 134);
            // The reply is split into non-empty lines; a line that splits into exactly two parts
            // is a key and value, and five recognised keys fill the image count, duration and the
            // three positions. int.Parse throws on a value that is not a number.
            string[] lines = text.Split(new string[] { ServerNodeControl.DecodeString(3, 0, 10, 1706829067) }, StringSplitOptions.RemoveEmptyEntries);
            int imageCount = 0;
            foreach (string line in lines)
            {
                string[] parts = line.Split(new string[] { ServerNode.DecodeString(10, 622503233, 8) }, StringSplitOptions.None);
                if (parts.Length != 2)
                    continue;
                if (parts[0] == ServerNodeControl.DecodeString(1, 10, 8, 1706829036))
                    imageCount = int.Parse(parts[1]);
                else if (parts[0] == ServerNodeControl.DecodeString(2, 15, 15, 1706829079))
                    Duration = new TimeSpan(0, 0, 0, (int)Math.Min((long)int.MaxValue, long.Parse(parts[1])));
                else if (parts[0] == ServersNode.DecodeString(2002152968, typeof(ViewNode.ReplayClosure), 0))
                    HighlightedPosition = int.Parse(parts[1]);
                else if (parts[0] == NodeDelegateCommand.DecodeString(1, null, null, 1542340565))
                    PlaybackPosition = int.Parse(parts[1]);
                else if (parts[0] == NotOOBPage.DecodeString(1578374857, 10L, 5))
                    CurrentPosition = int.Parse(parts[1]);
            }
            // The last line holds one offset per frame in milliseconds from the previous frame, so
            // timestamps add up: offsets 0, 40, 40 give start, start + 40 ms and start + 80 ms. A
            // reply with no lines makes this index throw.
            DateTime timestamp = StartTime;
            string[] offsets = lines[lines.Length - 1].Split(new string[] { NotOOBPage.DecodeString(1578374910, 1L, 1) }, StringSplitOptions.None);
            // More frames announced than offsets given is an error.
            if (imageCount > offsets.Length)
                throw new Exception(PlayManager.DecodeString(0, 464568115, 7L));
            // A repeated request replaces the earlier frame list instead of appending to it.
            if (state.ImageInfos.Count > 0)
                state.ImageInfos.Clear();
            for (int i = 0; i < imageCount; i++)
            {
                int offset = int.Parse(offsets[i]);
                timestamp = timestamp.AddMilliseconds(offset);
                state.ImageInfos.Add(new SceneImageInfo(this, i, timestamp, offset));
            }
            // Count is set only after the list is filled so it matches the list size;
            // InfosReceived must be true before GotoInitializePosition, which returns nothing
            // without it.
            Count = imageCount;
            InfosReceived = true;
            GotoInitializePosition();
            if (NotifyInfoReceived != null)
                NotifyInfoReceived();
        }
		
        private void InfoRequest_Requested(NodeRequest request)
        {
        }
		
		private void InfoRequest_Error(NodeRequest request)
		{
            Loading = false;
		}
		
        private void ImageRequest_Receive(NodeRequest request, Stream stream, WebHeaderCollection responseHeader, Exception exception)
        {
            // RequestImage stores the frame position as the request's UserData.
            int requestPosition = (int)request.UserData;
            if (exception != null)
            {
                // A failed download marks the frame Missing, so RequestImage will ask for it again
                // later.
                request.Node.Log(LogLevel.Error, "Importing Image Info for Position " + requestPosition, null);
                state.ImageInfos[requestPosition].State = PositionState.Missing;
                return;
            }
            // Positions outside 0 to Count-1 are dropped without storing the stream.
            if (requestPosition < 0)
                return;
            if (requestPosition >= Count)
                return;
            state.ImageInfos[requestPosition].Stream = stream;
            state.ImageInfos[requestPosition].State = PositionState.Received;
            // If this was the awaited frame, moving there finds it Received and decodes it;
            // otherwise UpdateBitmap decodes only when the current frame is the received one.
            if (requestPosition == RequestedPosition)
                Position = RequestedPosition.Value;
            UpdateBitmap();
        }
		
        private void ImageRequest_Requested(NodeRequest request)
        {
            int requestPosition = (int)request.UserData;
            // The request left the queue and is now being downloaded.
            state.ImageInfos[requestPosition].State = PositionState.Downloading;
        }
		
        private void ImageRequest_Error(NodeRequest request)
        {
            int requestPosition = (int)request.UserData;
            // An error marks the frame Missing so a later call can request it again.
            state.ImageInfos[requestPosition].State = PositionState.Missing;
        }
        
        private void RequestImage(int position)
        {
            // Only a Received frame is skipped; Queued, Downloading or Missing frames are
            // requested again.
            if (state.ImageInfos[position].State == PositionState.Received)
                return;
            // The path joins ten parts: decoded fragments, camera text, server quality, a
            // localized string, the start time in two decoded formats and the frame position last.
            object[] requestParts = new object[10];
            requestParts[0] = ServerNode.DecodeString(position, 622503349, 0);
            requestParts[1] = Camera.Text;
            requestParts[2] = ServersNode.DecodeString(2002153442, typeof(ConnectedState), 4);
            requestParts[3] = Server.Quality.ToString(CultureInfo.InvariantCulture);
            requestParts[4] = LocalizedStrings.ResolveString(7, 1437369876, null);
            requestParts[5] = StartTime.ToString(ServerNodeControl.DecodeString(7, position, 14, 1706829017));
            requestParts[6] = ServerNodeControl.DecodeString(4, position, 5, 1706829007);
            requestParts[7] = StartTime.ToString(NotOOBPage.DecodeString(1578374874, 15L, 3));
            requestParts[8] = ServerNode.DecodeString(position, 622503324, 2);
            requestParts[9] = position;
            string requestUrl = Server.BuildRequestUrl(string.Concat(requestParts));
            // Marked Queued before the request goes out; UserData is set right after so the
            // callbacks can find the frame.
            state.ImageInfos[position].State = PositionState.Queued;
            NodeRequest request = Camera.RequestStream(requestUrl, ImageRequest_Receive, ImageRequest_Requested, ImageRequest_Error, this, true, null);
            request.UserData = position;
        }
        
        /// <summary>
        /// A received frame is shown at once; otherwise the wish is recorded and the image
        /// requested, and ImageRequest_Receive completes the move. Either way the frame's timestamp
        /// is returned; null only for a position at or past Count.
        /// </summary>
        private DateTime? ShowPosition(int position)
        {
            if (position >= Count)
                return null;
            SceneImageInfo imageInfo = state.ImageInfos[position];
            if (imageInfo.State == PositionState.Received)
            {
                RequestedPosition = null;
                Position = position;
            }
            else
            {
                RequestedPosition = position;
                RequestImage(position);
            }
            return imageInfo.Timestamp;
        }
        
        /// <summary>
        /// Decodes the current frame into Bitmap; returns early before infos arrive, for an index
        /// outside the list, or when the frame is not yet received.
        /// </summary>
        private void UpdateBitmap()
        {
            if (!InfosReceived)
                return;
            if (state.ImageInfos == null)
                return;
            if (Position >= state.ImageInfos.Count)
                return;
            if (state.ImageInfos[Position].State != PositionState.Received)
                return;
            // Skips work when this frame is already shown in the right size: a width equal to
            // HighlightedPosition while full-size frames are wanted, or the thumb width while
            // thumbs are wanted.
            if (SelectedPosition != null && SelectedPosition.Value == Position)
            {
                if (Bitmap.PixelWidth == HighlightedPosition)
                {
                    if (!Camera.GetShowsRecordingThumbs())
                        return;
                }
                else if (Bitmap.PixelWidth == Camera.RecordingThumbWidth)
                {
                    if (Camera.GetShowsRecordingThumbs())
                        return;
                }
            }
            // The index is captured now, so a later Position change does not alter which frame
            // this callback decodes.
            int index = Position;
            // BitmapImage and WriteableBitmap are built on the UI dispatcher.
            CurrentDispatcher.BeginInvoke(() =>
            {
                BitmapImage image = new BitmapImage();
                Stream stream = state.ImageInfos[index].Stream;
                if (stream == null)
                    return;
                // Rewound because the stream may have been read before, by an earlier decode or by
                // SaveCurrentPositionAsync.
                stream.Seek(0, SeekOrigin.Begin);
                image.SetSource(stream);
                if (!Camera.GetShowsRecordingThumbs())
                {
                    Bitmap = new WriteableBitmap(image);
                }
                else
                {
                    WriteableBitmap fullBitmap = new WriteableBitmap(image);
                    // Frames no wider than the thumb width are kept as they are; wider ones are
                    // rendered through a ScaleTransform, for example a thumb width of 160 and a
                    // 640 pixel frame give a scale of 0.25.
                    if (fullBitmap.PixelWidth <= Camera.RecordingThumbWidth)
                    {
                        Bitmap = fullBitmap;
                    }
                    else
                    {
                        Image thumbImage = new Image();
                        thumbImage.Width = fullBitmap.PixelWidth;
                        thumbImage.Height = fullBitmap.PixelHeight;
                        thumbImage.Source = fullBitmap;
                        double scale = (double)Camera.RecordingThumbWidth / (double)fullBitmap.PixelWidth;
                        ScaleTransform st = new ScaleTransform();
                        st.ScaleX = scale;
                        st.ScaleY = scale;
                        Bitmap = new WriteableBitmap(thumbImage, st);
                    }
                }
                // Recorded last, so the skip test above sees a frame only once its bitmap is set.
                SelectedPosition = index;
            });
        }
        
        /// <summary>
        /// Draws the scene as a rectangle on a day axis: x is the start's time of day as a share of
        /// 24 h times width, y spans 10 % to 90 % of height, and the width covers the duration but
        /// at least one second. With width 1440, a 12:00 start gives left 720 and a 60 s duration
        /// ends at 721.
        /// </summary>
        public void AddDurationFigures(PathFigureCollection withDurationFigures, PathFigureCollection withoutDurationFigures, double width, double height)
        {
            PathFigure figure = new PathFigure();
            double left = StartTime.TimeOfDay.TotalDays * width;
            double top = height * 0.1;
            double bottom = height * 0.9;
            figure.StartPoint = new Point(left, top);
            double durationDays = TimeSpan.FromSeconds(1).TotalDays;
            if (Duration != null)
            {
                durationDays = Math.Max(this.Duration.Value.TotalDays, durationDays);
            }
            double right = left + durationDays * width;
            figure.Segments.Add(new LineSegment() { Point = new Point(right, top) });
            figure.Segments.Add(new LineSegment() { Point = new Point(right, bottom) });
            figure.Segments.Add(new LineSegment() { Point = new Point(left, bottom) });
            if (Duration == null)
                withoutDurationFigures.Add(figure);
            else
                withDurationFigures.Add(figure);
        }
		
        /// <summary>
        /// Collects runs of consecutive frames in the given state into rectangles in a unit square,
        /// x being position / Count. With Count 10 and frames 2 to 4 matching but 5 not, the run
        /// gives x 0.2 to 0.5. A run still open at the last frame ends at x 1 whether or not that
        /// frame matches.
        /// </summary>
        public Geometry GetProgressGeometry(PositionState positionState)
        {
            if (!InfosReceived)
                return null;
            if (state.ImageInfos.Count == 0)
                return null;
            PathFigureCollection Figures = new PathFigureCollection();
            SceneImageInfo missingInfo = null;
            foreach (SceneImageInfo imageInfo in state.ImageInfos)
            {
                if (missingInfo == null)
                {
                    if (imageInfo.State != positionState)
                        continue;
                    missingInfo = imageInfo;
                }
                if (imageInfo.State == positionState && imageInfo.Position != state.ImageInfos.Count - 1)
                    continue;
                double right = (double)imageInfo.Position / (double)Count;
                if (imageInfo.Position == state.ImageInfos.Count - 1)
                    right = 1;
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point((double)missingInfo.Position / Count, 0);
                figure.Segments.Add(new LineSegment() { Point = new Point(right, 0) });
                figure.Segments.Add(new LineSegment() { Point = new Point(right, 1) });
                figure.Segments.Add(new LineSegment() { Point = new Point((double)missingInfo.Position / Count, 1) });
                Figures.Add(figure);
                missingInfo = null;
            }
            Geometry geometry = new PathGeometry() { Figures = Figures };
            return geometry;
        }
		
        /// <summary>
        /// Marks the current frame; the width is 1 / min(Count, 200), so 50 frames give one frame's
        /// width of 0.02 while 1000 frames give 0.005 instead of 0.001.
        /// </summary>
        public Geometry GetSelectedGeometry()
        {
            if (!InfosReceived)
                return null;
            if (state.ImageInfos.Count == 0)
                return null;
			PathFigureCollection figures = new PathFigureCollection();
            double startPosition = (double)Position / (double)Count;
			double endPosition = startPosition + 1.0 / Math.Min(Count, 200);
			
			PathFigure figure = new PathFigure();
			figure.StartPoint = new Point(startPosition, 0);
			figure.Segments.Add(new LineSegment() { Point = new Point(endPosition, 0) });
			figure.Segments.Add(new LineSegment() { Point = new Point(endPosition, 1) });
			figure.Segments.Add(new LineSegment() { Point = new Point(startPosition, 1) });
			
			figures.Add(figure);

            Geometry geometry = new PathGeometry() { Figures = figures };
            return geometry;
        }
        
        /// <summary>
        /// Nearest frame on either side of the time; on a tie the earlier frame in the list wins,
        /// since OrderBy keeps order. -1 for an empty list.
        /// </summary>
        private int GetPositionForTime(DateTime forTime)
        {
            if (state.ImageInfos == null)
                return -1;
            SceneImageInfo firstAdditionalInfo = state.ImageInfos.OrderBy((SceneImageInfo imageInfo) => Math.Abs((imageInfo.Timestamp - forTime).TotalMilliseconds)).FirstOrDefault();
            if (firstAdditionalInfo == null)
                return -1;
            return firstAdditionalInfo.Position;
        }
        
        /// <summary>
        /// Like GetPositionForTime but only received frames at or before the time count, so the
        /// frame shown never lies ahead of the play time.
        /// </summary>
        private int GetReceivedPositionForTime(DateTime forTime)
        {
            if (state.ImageInfos == null)
                return -1;
            SceneImageInfo firstAdditionalInfo = (from imageInfo in state.ImageInfos
                                                  where imageInfo.State == PositionState.Received && imageInfo.Timestamp <= forTime
                                                  orderby Math.Abs((imageInfo.Timestamp - forTime).TotalMilliseconds)
                                                  select imageInfo).FirstOrDefault();
            if (firstAdditionalInfo == null)
                return -1;
            return firstAdditionalInfo.Position;
        }
        
        /// <summary>
        /// When this scene's node is selected it starts at frame 0; otherwise it shows the middle
        /// frame, for example frame 3 of 7, without moving the play time.
        /// </summary>
        public DateTime? GotoInitializePosition()
        {
            SceneNode sceneNode = App.Model.Root.SelectedNode as SceneNode;
            if (sceneNode != null && sceneNode.Scene == this)
                return GotoPosition(0, false);
            return GotoPosition(Count / 2, false);
        }
        
        /// <summary>
        /// Requests the frame nearest the time, then shows the nearest received frame not after it;
        /// returns null when none is received yet.
        /// </summary>
        public TimeSpan? GotoPosition(DateTime playTime, bool requestFuturePositions = false)
        {
            if (!InfosReceived)
                return null;
            int position = GetPositionForTime(playTime);
            if (position == -1)
                return null;
            RequestImage(position);
            position = GetReceivedPositionForTime(playTime);
            if (position == -1)
                return null;
            DateTime? foundimageForTime = GotoPosition(position, false);
            // Prefetches the frames nearest to 1, 2 and 4 seconds after the shown frame and the
            // one nearest to the shown time itself.
            if (requestFuturePositions)
            {
                DateTime positionTime = state.ImageInfos[Position].Timestamp;
                int futurePosition = GetPositionForTime(positionTime.AddSeconds(1));
                if (futurePosition != -1)
                    RequestImage(futurePosition);
                futurePosition = GetPositionForTime(positionTime.AddSeconds(2));
                if (futurePosition != -1)
                    RequestImage(futurePosition);
                futurePosition = GetPositionForTime(positionTime.AddSeconds(4));
                if (futurePosition != -1)
                    RequestImage(futurePosition);
                futurePosition = GetPositionForTime(positionTime);
                if (futurePosition != -1)
                    RequestImage(futurePosition);
            }

            // Cancel gets the shown position and a test comparing a value with each request's
            // non-null user data, which RequestImage sets to the frame position.
            Camera.RequestManager.Cancel(this, position, (int requestedPositionValue, object userData) => userData != null && requestedPositionValue > (int)userData);

            if (foundimageForTime == null)
                return null;
            // Returns how far the shown frame lies from the asked time: shown at 10:00:00.200 for
            // 10:00:00.350 gives 150 ms.
            TimeSpan foundTimeDifference = foundimageForTime.Value - playTime;
            return TimeSpan.FromMilliseconds(Math.Abs(foundTimeDifference.TotalMilliseconds));
        }
		
        public DateTime? GotoPosition(int position, bool setPlayTime)
		{
            if (!InfosReceived)
                return null;
            if (position >= Count)
                return null;
			if (position < 0)
				return null;
            // With setPlayTime the global play time moves to this frame first.
            if (setPlayTime)
                App.Model.Root.PlayManager.GotoPlayTime(state.ImageInfos[position].Timestamp);
            return ShowPosition(position);
		}
		
        public DateTime? GotoNextPosition(bool setPlayTime, bool requestFuturePositions = false)
        {
            if (!InfosReceived)
                return null;
            // Prefetches up to nine frames after the current one, never past the last frame.
            if (requestFuturePositions)
            {
                int position = Position + 1;
                while (position < Position + 10 && position < Count)
                {
                    RequestImage(position);
                    position++;
                }
            }
            // At the last frame there is no next one and null is returned.
            if (Position >= Count - 1)
                return null;
            return GotoPosition(Position + 1, setPlayTime);
		}
		
        public DateTime? GotoEndPosition(bool setPlayTime)
        {
            if (!InfosReceived)
                return null;
            // Goes to the last frame, optionally moving the play time with it.
            return GotoPosition(Count - 1, setPlayTime);
        }
        
        /// <summary>
        /// Goes to the first frame and the play time with it: playing goes on from there.
        /// </summary>
        public DateTime? GotoFirstPosition()
        {
            return GotoPosition(0, true);
        }
		
        public bool HasTime(DateTime playTime)
        {
            // True for StartTime <= playTime <= StartTime + Duration; while the duration is
            // unknown it is always false.
            if (StartTime <= playTime)
            {
                DateTime totime = playTime;
                DateTime fromtime = StartTime;
                TimeSpan? t = Duration;
                DateTime? fromTimePL;
                if (t != null)
                    fromTimePL = fromtime + t.Value;
                else
                    fromTimePL = null;
                if (fromTimePL != null)
                {
                    if (totime <= fromTimePL.Value)
                        return true;
                }
            }
            return false;
        }
        
        public DateTime GetPositionTime()
        {
            // Falls back to the start time before infos arrive or while Position is outside the
            // list.
            if (!InfosReceived)
                return StartTime;
            if (state.ImageInfos == null)
                return StartTime;
            if (this.Position >= state.ImageInfos.Count())
                return StartTime;
            return state.ImageInfos[Position].Timestamp;
        }
        
        public void CheckForStartPosition()
        {
            if (!InfosReceived)
                return;
            // Still on the middle preview frame with exactly one frame not Missing means playing
            // has not moved on, so it jumps to frame 0 and sets the play time.
            if (Position == Count / 2)
            {
                int IndexCount = state.ImageInfos.Where((SceneImageInfo imageInfo) => imageInfo.State != PositionState.Missing).Count();
                if (IndexCount == 1)
                    GotoPosition(0, true);
            }
        }
		#region Shredder
		
        public void Shred()
        {
            // Writes the field directly, so no change is raised; clearing SelectedPosition makes
            // the next UpdateBitmap decode again.
            bitmap = NoBitmap;
            SelectedPosition = null;
            foreach (var info in state.ImageInfos)
            {
                info.Shred();
            }
		}
		#endregion
        
        public async Task SaveCurrentPositionAsync(Stream savestream)
        {
            // Copies the received bytes from the start; nothing is written unless the frame is
            // received and has a stream. Before infos arrive the list is empty and this index
            // throws.
            SceneImageInfo currentPosition = state.ImageInfos[Position];
            if (currentPosition.State != PositionState.Received)
                return;
            if (currentPosition.Stream == null)
                return;
            currentPosition.Stream.Seek(0, SeekOrigin.Begin);
            await currentPosition.Stream.CopyToAsync(savestream);
            await savestream.FlushAsync();
        }
        
        /// <summary>
        /// The time of the shown frame, for file names.
        /// </summary>
        public string Stamp
        {
            // For example 14:07:09.250 gives "14-07-09-250".
            get { return GetPositionTime().ToString("HH-mm-ss-fff"); }
        }
        
        /// <summary>
        /// Still at the preview frame (the middle one) that the thumbnail showed: playing starts from the first frame.
        /// </summary>
        public bool IsStartPosition()
        {
            if (!InfosReceived)
                return false;
            // With a single frame Count / 2 is 0, which never counts as the preview.
            if (Position == 0 || Position != Count / 2)
                return false;
            return state.ImageInfos.Where((SceneImageInfo imageInfo) => imageInfo.State != PositionState.Missing).Count() == 1;
        }
        
        /// <summary>
        /// The scene becomes the played one: its infos and frames are loaded.
        /// </summary>
        internal void SelectScene()
        {
            LoadFrames();
        }
        
        internal void UnselectIfSelected()
        {
            if (Accessed)
                UnloadFrames();
        }
        
        /// <summary>
        /// Shows the scene's node, which plays it.
        /// </summary>
        internal void Play()
        {
            SceneNode sceneNode = SceneNode;
            if (sceneNode != null)
                sceneNode.Play();
        }
        
        /// <summary>
        /// The mouse is over the scene in the month: its preview frame is shown.
        /// </summary>
        internal void Hover()
        {
            LoadFrames();
            GotoInitializePosition();
        }
        
        internal void Unhover()
        {
            // Hover, highlight and select share one Accessed flag, so any release ends the access
            // for all of them.
            UnloadFrames();
        }
        
        /// <summary>
        /// The mouse is over the scene in a day's bar: its infos (and with them its duration) are loaded.
        /// </summary>
        internal void Highlight()
        {
            LoadFrames();
        }
        
        internal void Unhighlight()
        {
            UnloadFrames();
        }
        
        /// <summary>
        /// The camera's frames are shown as thumbnails again (the mouse left the preview).
        /// </summary>
        internal void SetCameraThumb()
        {
            // The setting is kept on the camera; the decode here picks the new size for this
            // scene's frame.
            Camera.SetShowsRecordingThumbs(true);
            UpdateBitmap();
        }
        
        /// <summary>
        /// The camera's frames are shown at full size while the mouse is over the preview.
        /// </summary>
        internal void SetCameraPreview()
        {
            // UpdateBitmap then renders this frame unscaled unless the shown one already has the
            // full-size width.
            Camera.SetShowsRecordingThumbs(false);
            UpdateBitmap();
        }
    }
}
