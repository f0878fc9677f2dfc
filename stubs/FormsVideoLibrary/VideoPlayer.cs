// Stand-in for FormsVideoLibrary (the Xamarin.Forms video player sample): a video plays for a fixed 5 s in real time, then pauses at its end.
using System;
using System.Diagnostics;
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }

    public abstract class VideoSource : Element
    {
        public static VideoSource FromUri(string uri)
        {
            return new UriVideoSource { Uri = uri };
        }
    }

    public class UriVideoSource : VideoSource
    {
        public string Uri { get; set; }

        public override string ToString() => Uri;
    }

    public partial class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null, propertyChanged: (b, o, n) => ((VideoPlayer)b).Load());
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        // Stand-in only: how long every video lasts.
        public static TimeSpan Length { get; } = TimeSpan.FromSeconds(5);

        readonly Stopwatch clock = new Stopwatch();
        bool ticking;

        public VideoSource Source { get { return (VideoSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public bool AutoPlay { get { return (bool)GetValue(AutoPlayProperty); } set { SetValue(AutoPlayProperty, value); } }
        public VideoStatus Status { get; private set; }
        public TimeSpan Duration { get; private set; }
        public TimeSpan Position { get; private set; }

        public event EventHandler UpdateStatus;

        void Load()
        {
            Position = TimeSpan.Zero;
            Duration = Source == null ? TimeSpan.Zero : Length;
            // The source is never opened, so even an unreachable URI goes straight to Playing or
            // Paused; on a device such a source would fail to play.
            Status = Source == null ? VideoStatus.NotReady : AutoPlay ? VideoStatus.Playing : VideoStatus.Paused;
            clock.Restart();
            if (Status == VideoStatus.Playing && !ticking)
            {
                ticking = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(100), Tick);
            }
        }

        bool Tick()
        {
            if (Status == VideoStatus.Playing)
            {
                Position = clock.Elapsed < Duration ? clock.Elapsed : Duration;
                if (Position >= Duration)
                {
                    Status = VideoStatus.Paused;
                }
            }
            UpdateStatus?.Invoke(this, EventArgs.Empty);
            ticking = Status == VideoStatus.Playing;
            return ticking;
        }
    }
}
