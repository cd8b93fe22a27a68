// Stand-ins for NAudio's WaveIn and WaveOut, the sound card. NAudio's own classes call Windows'
// winmm, which is not here; the rest of NAudio.Wave comes from the NAudio.Core package. WaveIn
// records silence at the real-time rate of its format; WaveOut drains its provider at the
// real-time rate and plays it nowhere.
using System;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveIn : IDisposable
    {
        private const int bufferMilliseconds = 100;
        private Timer timer;

        public WaveFormat WaveFormat { get; set; } = new WaveFormat(8000, 16, 1);

        public event EventHandler<WaveInEventArgs> DataAvailable;

        public void StartRecording()
        {
            StopRecording();
            timer = new Timer(_ =>
            {
                byte[] buffer = new byte[WaveFormat.AverageBytesPerSecond * bufferMilliseconds / 1000];
                DataAvailable?.Invoke(this, new WaveInEventArgs(buffer, buffer.Length));
            }, null, bufferMilliseconds, bufferMilliseconds);
        }

        public void StopRecording()
        {
            timer?.Dispose();
            timer = null;
        }

        public void Dispose()
        {
            StopRecording();
        }
    }

    public class WaveOut : IDisposable
    {
        private const int bufferMilliseconds = 100;
        private IWaveProvider provider;
        private Thread thread;

        public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

        public void Init(IWaveProvider waveProvider)
        {
            provider = waveProvider;
        }

        public void Play()
        {
            PlaybackState = PlaybackState.Playing;
            thread = new Thread(Drain) { IsBackground = true };
            thread.Start();
        }

        public void Pause()
        {
            PlaybackState = PlaybackState.Paused;
        }

        public void Resume()
        {
            PlaybackState = PlaybackState.Playing;
        }

        public void Dispose()
        {
            PlaybackState = PlaybackState.Stopped;
        }

        private void Drain()
        {
            byte[] buffer = new byte[provider.WaveFormat.AverageBytesPerSecond * bufferMilliseconds / 1000];
            while (PlaybackState != PlaybackState.Stopped)
            {
                if (PlaybackState == PlaybackState.Playing && provider.Read(buffer, 0, buffer.Length) == 0)
                {
                    PlaybackState = PlaybackState.Stopped;
                    break;
                }
                Thread.Sleep(bufferMilliseconds);
            }
        }
    }
}
