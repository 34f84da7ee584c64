// Stand-in for Plugin.SimpleAudioPlayer (not served here): the phone's speaker. It keeps what is
// loaded, named by the file's ID3 title, and whether it plays; the host screen shows it.
using System.IO;
using System.Text;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        public static SimpleAudioPlayer Current { get; } = new SimpleAudioPlayer();
    }

    public class SimpleAudioPlayer
    {
        public string Titolo { get; private set; }
        public bool Loop { get; set; }
        public bool IsPlaying { get; private set; }

        public bool Load(Stream audioStream)
        {
            Stop();
            var dati = new MemoryStream();
            audioStream.CopyTo(dati);
            Titolo = LeggiTitolo(dati.ToArray());
            return true;
        }

        public void Play()
        {
            IsPlaying = Titolo != null;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        /// <summary>
        /// The TIT2 frame of an ID3v2.3 tag, else the size of the file.
        /// </summary>
        static string LeggiTitolo(byte[] mp3)
        {
            int fine = mp3.Length > 10 && Encoding.ASCII.GetString(mp3, 0, 3) == "ID3"
                ? 10 + (mp3[6] << 21 | mp3[7] << 14 | mp3[8] << 7 | mp3[9]) : 0;
            for (int i = 10; i + 11 <= fine; )
            {
                int lunghezza = mp3[i + 4] << 24 | mp3[i + 5] << 16 | mp3[i + 6] << 8 | mp3[i + 7];
                if (Encoding.ASCII.GetString(mp3, i, 4) == "TIT2")
                    return Encoding.Latin1.GetString(mp3, i + 11, lunghezza - 1);
                i += 10 + lunghezza;
            }
            return mp3.Length + " bytes";
        }
    }
}
