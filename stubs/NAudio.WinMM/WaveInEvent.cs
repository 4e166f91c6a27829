// Stand-in for NAudio's WaveInEvent (NAudio.WinMM), which records from the microphone through
// winmm.dll: it reads the WAV file named by the environment variable AUDIO_INPUT as if it were spoken
// into the microphone, and delivers it in 100 ms buffers at the pace of real time. The real
// NAudio.Core reads the file and converts it to the format asked for.
using System;
using System.Threading;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
    public class WaveInEvent : IDisposable
    {
        private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);
        private Thread captureThread;

        public WaveInEvent()
        {
            WaveFormat = new WaveFormat(8000, 16, 1);
        }

        public WaveFormat WaveFormat { get; set; }

        public event EventHandler<WaveInEventArgs> DataAvailable;

        public event EventHandler<StoppedEventArgs> RecordingStopped;

        public void StartRecording()
        {
            string input = Environment.GetEnvironmentVariable("AUDIO_INPUT");
            if (string.IsNullOrEmpty(input))
            {
                throw new InvalidOperationException("No microphone: AUDIO_INPUT names no WAV file to record from.");
            }
            WaveFileReader reader = new WaveFileReader(input);
            IWaveProvider microphone = reader;
            if (!reader.WaveFormat.Equals(WaveFormat))
            {
                ISampleProvider samples = reader.ToSampleProvider();
                if (samples.WaveFormat.Channels == 2 && WaveFormat.Channels == 1)
                {
                    samples = samples.ToMono();
                }
                if (samples.WaveFormat.SampleRate != WaveFormat.SampleRate)
                {
                    samples = new WdlResamplingSampleProvider(samples, WaveFormat.SampleRate);
                }
                microphone = samples.ToWaveProvider16();
            }
            stopRequested.Reset();
            captureThread = new Thread(() => Capture(reader, microphone)) { IsBackground = true };
            captureThread.Start();
        }

        private void Capture(WaveFileReader reader, IWaveProvider microphone)
        {
            using (reader)
            {
                byte[] buffer = new byte[WaveFormat.AverageBytesPerSecond / 10 / WaveFormat.BlockAlign * WaveFormat.BlockAlign];
                int read;
                while (!stopRequested.WaitOne(100) && (read = microphone.Read(buffer, 0, buffer.Length)) > 0)
                {
                    DataAvailable?.Invoke(this, new WaveInEventArgs(buffer, read));
                }
            }
        }

        /// <summary>
        /// Stops the capture and raises RecordingStopped once the last buffer has been delivered.
        /// </summary>
        public void StopRecording()
        {
            if (captureThread != null)
            {
                stopRequested.Set();
                captureThread.Join();
                captureThread = null;
                RecordingStopped?.Invoke(this, new StoppedEventArgs());
            }
        }

        public void Dispose()
        {
            StopRecording();
        }
    }
}
