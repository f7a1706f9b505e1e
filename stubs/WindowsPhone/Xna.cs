// Plain stand-in of the XNA audio the phone app uses: a sound is read from its WAV stream and each
// play is reported to the console phone; nothing is heard.
using System;
using System.IO;
using WindowsPhone;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>
        /// Empty in this stub; in XNA this call updates the status of framework components such as
        /// audio.
        /// </summary>
        public static void Update()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        private readonly string name;

        private SoundEffect(string name)
        {
            this.name = name;
        }

        public static SoundEffect FromStream(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            byte[] bytes = data.ToArray();
            // Only the RIFF and WAVE tags are checked here, while XNA also parses the format
            // chunk.
            if (bytes.Length < 12 || bytes[0] != 'R' || bytes[1] != 'I' || bytes[2] != 'F' || bytes[3] != 'F' || bytes[8] != 'W' || bytes[9] != 'A' || bytes[10] != 'V' || bytes[11] != 'E')
            {
                throw new ArgumentException("Ensure that the specified stream contains valid PCM mono or stereo wave data.");
            }
            var file = stream as FileStream;
            return new SoundEffect(file == null ? "sound" : Path.GetFileName(file.Name));
        }

        public bool Play()
        {
            PhoneHost.Report("sound played: " + name);
            return true;
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(this);
        }
    }

    public class SoundEffectInstance
    {
        private readonly SoundEffect effect;

        internal SoundEffectInstance(SoundEffect effect)
        {
            this.effect = effect;
        }

        public void Play()
        {
            effect.Play();
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    // Ad service stand-in: shows no ads.
    public class AdControl : System.Windows.Controls.Control
    {
    }
}
