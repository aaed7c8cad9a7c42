using System;
using System.IO;
using Bible.Common;
using Bible.Common.Actions;
using NAudio.Wave;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Plays one MP3 file at a time. Open, Play, Pause and Stop raise their events at once on the
    /// caller's thread. Positions and lengths are in milliseconds. Decoding (ACM) and output
    /// (waveOut) are done by NAudio and work on Windows only.
    /// </summary>
    public class MP3Player
    {
        #region Delegates and events

        public delegate void OpenFileEventHandler(object sender, OpenFileEventArgs oea);

        public delegate void PlayFileEventHandler(object sender, PlayFileEventArgs pea);

        public delegate void StopFileEventHandler(object sender, StopFileEventArgs sea);

        public delegate void PauseFileEventHandler(object sender, PauseFileEventArgs paea);

        public event OpenFileEventHandler OpenFile;

        public event PlayFileEventHandler PlayFile;

        public event StopFileEventHandler StopFile;

        public event PauseFileEventHandler PauseFile;

        #endregion Delegates and events

        #region Variables

        /// <summary>
        /// The decoded track; null while nothing is open.
        /// </summary>
        private Mp3FileReaderBase _reader;

        /// <summary>
        /// The sound device output; null while nothing is open.
        /// </summary>
        private WaveOutEvent _output;

        private PlayerState _state = PlayerState.Stopped;

        #endregion Variables

        #region Properties

        /// <summary>
        /// When set, a track that reaches its end starts again from the beginning.
        /// </summary>
        public bool Looping { get; set; }

        /// <summary>
        /// The length of the open track, known as soon as Open returns; 0 while nothing is open.
        /// </summary>
        public ulong AudioLength { get; private set; }

        /// <summary>
        /// The play position. It equals AudioLength only once the whole track has been played.
        /// </summary>
        public ulong CurrentPosition
        {
            get
            {
                if (_reader == null)
                    return 0;
                // The output stops by itself after the last buffer has been played.
                if (_state == PlayerState.Playing && _output.PlaybackState == PlaybackState.Stopped)
                    return AudioLength;
                // The reader runs ahead of the output by its buffers, so it may reach the end
                // while the last part is still being heard.
                ulong position = (ulong)_reader.CurrentTime.TotalMilliseconds;
                return position < AudioLength || AudioLength == 0 ? position : AudioLength - 1;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens a track, given by a path relative to the program folder or a full path. An open
        /// track is stopped and closed first. A file that cannot be opened is reported through
        /// the info messenger and leaves nothing open.
        /// </summary>
        public void Open(string path)
        {
            Stop();
            Close();
            try
            {
                _reader = new Mp3FileReaderBase(Path.Combine(CommonFunctions.GetApplicationRootFolder(), path), format => new AcmMp3FrameDecompressor(format));
                _output = new WaveOutEvent();
                _output.PlaybackStopped += Output_PlaybackStopped;
                _output.Init(_reader);
            }
            catch (Exception e)
            {
                Close();
                MessengerInfoMessage.SendExceptionMessage(this, e);
                return;
            }
            AudioLength = (ulong)_reader.TotalTime.TotalMilliseconds;
            if (OpenFile != null)
                OpenFile(this, new OpenFileEventArgs(path));
        }

        /// <summary>
        /// Plays the open track from its position. Does nothing when nothing is open.
        /// </summary>
        public void Play()
        {
            if (_output == null)
                return;
            _output.Play();
            _state = PlayerState.Playing;
            if (PlayFile != null)
                PlayFile(this, new PlayFileEventArgs());
        }

        /// <summary>
        /// Pauses a playing track; on a paused track it resumes playing. Does nothing when stopped.
        /// </summary>
        public void Pause()
        {
            if (_output == null || _state == PlayerState.Stopped)
                return;
            if (_state == PlayerState.Paused)
            {
                Play();
                return;
            }
            _output.Pause();
            _state = PlayerState.Paused;
            if (PauseFile != null)
                PauseFile(this, new PauseFileEventArgs());
        }

        /// <summary>
        /// Stops the track and rewinds it. Does nothing when stopped or nothing is open.
        /// </summary>
        public void Stop()
        {
            if (_output == null || _state == PlayerState.Stopped)
                return;
            _state = PlayerState.Stopped;
            _output.Stop();
            _reader.Position = 0;
            if (StopFile != null)
                StopFile(this, new StopFileEventArgs());
        }

        /// <summary>
        /// Moves a playing or paused track to the given position. Does nothing when stopped.
        /// </summary>
        public void Seek(ulong milliseconds)
        {
            if (_reader == null || _state == PlayerState.Stopped)
                return;
            _reader.CurrentTime = TimeSpan.FromMilliseconds(Math.Min(milliseconds, AudioLength));
        }

        private void Close()
        {
            _state = PlayerState.Stopped;
            AudioLength = 0;
            if (_output != null)
            {
                _output.PlaybackStopped -= Output_PlaybackStopped;
                _output.Dispose();
                _output = null;
            }
            if (_reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }
        }

        /// <summary>
        /// Raised on the thread that opened the track when the output stops, by Stop or at the
        /// end of the track.
        /// </summary>
        private void Output_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (Looping && _state == PlayerState.Playing)
            {
                _reader.Position = 0;
                _output.Play();
            }
        }

        #endregion Methods
    }
}
