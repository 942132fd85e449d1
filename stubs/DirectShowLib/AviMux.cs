// Stand-in for DirectShow (DirectShowLib): the AVI mux and the file writer that
// ICaptureGraphBuilder2.SetOutputFileName adds. They write a RIFF AVI file: the header list, the
// 'movi' list of chunks as the samples come, and the idx1 index when asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DirectShowLib
{
    internal class FileWriter : Filter, IFileSinkFilter
    {
        private readonly string _file;

        internal FileWriter(string file)
        {
            _file = file;
            AddPin("in", PinDirection.Input);
        }

        internal Stream Create()
        {
            return new FileStream(_file, FileMode.Create, FileAccess.Write);
        }
    }

    /// <summary>
    /// Streams are numbered in the order their inputs were connected. The file is opened when
    /// the graph leaves Stopped, and completed when it stops: the headers, which go before the
    /// 'movi' list in a space kept free for them, are written last, when the counts are known.
    /// </summary>
    internal class AviMux : Filter, IConfigAviMux
    {
        private const int HeaderSpace = 2048;

        private class AviStream
        {
            internal Pin Input;
            internal object Format;
            internal int Chunks;
            internal long Bytes;
            internal int MaxChunk;
        }

        private bool _compatibilityIndex;
        private int _masterStream = -1;
        private BinaryWriter _out;
        private BinaryWriter _index;
        private List<AviStream> _streams;

        internal AviMux()
        {
            AddPin("AVI Out", PinDirection.Output);
            AddPin("Input 01", PinDirection.Input);
        }

        internal override void Connected(Pin input)
        {
            AddPin("Input " + (Pins.Count).ToString("00"), PinDirection.Input);
        }

        public int SetMasterStream(int iStream)
        {
            _masterStream = iStream;
            return HR.S_OK;
        }

        public int SetOutputCompatibilityIndex(bool fOldIndex)
        {
            _compatibilityIndex = fOldIndex;
            return HR.S_OK;
        }

        internal override void SetState(FilterState state)
        {
            lock (this)
            {
                var writer = Pins[0].Peer == null ? null : Pins[0].Peer.Owner as FileWriter;
                if (state != FilterState.Stopped && _out == null && writer != null)
                {
                    _out = new BinaryWriter(writer.Create());
                    _out.Seek(HeaderSpace + 12, SeekOrigin.Begin);
                    _index = new BinaryWriter(new MemoryStream());
                    _streams = Pins.Where(p => p.Direction == PinDirection.Input && p.Peer != null)
                        .Select(p => new AviStream { Input = p }).ToList();
                }
                else if (state == FilterState.Stopped && _out != null)
                {
                    Complete();
                }
            }
        }

        internal override void Receive(Pin input, Sample sample)
        {
            lock (this)
            {
                int n = _out == null || Graph.CaptureHeld ? -1 : _streams.FindIndex(s => s.Input == input);
                if (n < 0)
                    return;
                AviStream stream = _streams[n];
                stream.Format = sample.Format;
                stream.Chunks++;
                stream.Bytes += sample.Data.Length;
                stream.MaxChunk = Math.Max(stream.MaxChunk, sample.Data.Length);
                byte[] id = FourCC(n.ToString("00") + (sample.Format is WaveFormatEx ? "wb" : "db"));
                // Index offsets count from the 'movi' word; 0x10 marks a key frame.
                _index.Write(id);
                _index.Write(0x10);
                _index.Write((int)(_out.BaseStream.Position - HeaderSpace - 8));
                _index.Write(sample.Data.Length);
                _out.Write(id);
                _out.Write(sample.Data.Length);
                _out.Write(sample.Data);
                if (sample.Data.Length % 2 == 1)
                    _out.Write((byte)0);
            }
        }

        private void Complete()
        {
            long moviEnd = _out.BaseStream.Position;
            // With the compatibility index off, this stub writes no index at all; the library's
            // AVI Mux always writes an AVI 2.0 index and adds this idx1 index only when asked for
            // it.
            if (_compatibilityIndex)
            {
                _out.Write(FourCC("idx1"));
                _out.Write((int)_index.BaseStream.Length);
                ((MemoryStream)_index.BaseStream).WriteTo(_out.BaseStream);
            }
            long end = _out.BaseStream.Position;
            byte[] hdrl = HeaderList();
            _out.Seek(0, SeekOrigin.Begin);
            _out.Write(FourCC("RIFF"));
            _out.Write((int)(end - 8));
            _out.Write(FourCC("AVI "));
            _out.Write(hdrl);
            int junk = HeaderSpace - 12 - hdrl.Length - 8;
            _out.Write(FourCC("JUNK"));
            _out.Write(junk);
            _out.Write(new byte[junk]);
            _out.Write(FourCC("LIST"));
            _out.Write((int)(moviEnd - HeaderSpace - 8));
            _out.Write(FourCC("movi"));
            _out.Close();
            _out = null;
        }

        private byte[] HeaderList()
        {
            var streams = _streams.Where(s => s.Format != null).ToList();
            AviStream video = streams.FirstOrDefault(s => s.Format is VideoInfoHeader);
            BitmapInfoHeader bmi = video == null ? new BitmapInfoHeader() : ((VideoInfoHeader)video.Format).BmiHeader;
            long timePerFrame = video == null ? 0 : FrameTime(video);
            var parts = new List<byte[]>();
            parts.Add(Chunk("avih", Data(w =>
            {
                w.Write((int)(timePerFrame / 10));
                w.Write(0);                                         // max bytes per second
                w.Write(0);                                         // padding granularity
                w.Write(_compatibilityIndex ? 0x10 : 0);            // AVIF_HASINDEX
                w.Write(video == null ? 0 : video.Chunks);
                w.Write(0);                                         // initial frames
                w.Write(streams.Count);
                w.Write(streams.Max(s => (int?)s.MaxChunk) ?? 0);
                w.Write(bmi.Width);
                w.Write(bmi.Height);
                w.Write(new byte[16]);
            })));
            foreach (AviStream s in streams)
            {
                var wave = s.Format as WaveFormatEx;
                byte[] strh = Data(w =>
                {
                    w.Write(FourCC(wave == null ? "vids" : "auds"));
                    w.Write(wave == null ? FourCC("DIB ") : new byte[4]);
                    w.Write(new byte[12]);                          // flags, priority, language, initial frames
                    w.Write(wave == null ? (int)FrameTime(s) : wave.nBlockAlign);      // scale
                    w.Write(wave == null ? 10000000 : wave.nAvgBytesPerSec);           // rate
                    w.Write(0);                                     // start
                    w.Write(wave == null ? s.Chunks : (int)(s.Bytes / wave.nBlockAlign));
                    w.Write(s.MaxChunk);
                    w.Write(-1);                                    // quality
                    w.Write(wave == null ? 0 : (int)wave.nBlockAlign);
                    w.Write((short)0);
                    w.Write((short)0);
                    w.Write((short)(wave == null ? bmi.Width : 0));
                    w.Write((short)(wave == null ? bmi.Height : 0));
                });
                byte[] strf = Data(w =>
                {
                    if (wave == null)
                    {
                        w.Write(40);
                        w.Write(bmi.Width);
                        w.Write(bmi.Height);
                        w.Write((short)1);
                        w.Write(bmi.BitCount);
                        w.Write(0);                                 // BI_RGB
                        w.Write(s.MaxChunk);
                        w.Write(new byte[16]);
                    }
                    else
                    {
                        w.Write((short)1);                          // WAVE_FORMAT_PCM
                        w.Write(wave.nChannels);
                        w.Write(wave.nSamplesPerSec);
                        w.Write(wave.nAvgBytesPerSec);
                        w.Write(wave.nBlockAlign);
                        w.Write(wave.wBitsPerSample);
                        w.Write((short)0);
                    }
                });
                parts.Add(List("strl", Chunk("strh", strh), Chunk("strf", strf)));
            }
            return List("hdrl", parts.ToArray());
        }

        /// <summary>
        /// The time per video frame in 100 ns units: as the camera was set, or, when the master
        /// stream is audio, the audio's length spread over the frames.
        /// </summary>
        private long FrameTime(AviStream video)
        {
            AviStream master = _masterStream >= 0 && _masterStream < _streams.Count ? _streams[_masterStream] : null;
            var wave = master == null ? null : master.Format as WaveFormatEx;
            if (wave == null || video.Chunks == 0)
                return ((VideoInfoHeader)video.Format).AvgTimePerFrame;
            return master.Bytes * 10000000 / wave.nAvgBytesPerSec / video.Chunks;
        }

        private static byte[] FourCC(string code)
        {
            return Encoding.ASCII.GetBytes(code);
        }

        private static byte[] Data(Action<BinaryWriter> write)
        {
            var bytes = new MemoryStream();
            write(new BinaryWriter(bytes));
            return bytes.ToArray();
        }

        private static byte[] Chunk(string id, byte[] data)
        {
            return Data(w =>
            {
                w.Write(FourCC(id));
                w.Write(data.Length);
                w.Write(data);
            });
        }

        private static byte[] List(string type, params byte[][] items)
        {
            return Chunk("LIST", Data(w =>
            {
                w.Write(FourCC(type));
                foreach (byte[] item in items)
                    w.Write(item);
            }));
        }
    }
}
