// Stand-in for the audio device: a played effect is printed, nothing is heard.
using System;

namespace BrataRen.Framework.Services.Audio
{
    public class AudioService
    {
        public void PlayEffect(string name, float volume, float pitch, bool loop)
        {
            Console.WriteLine("[Audio] " + name);
        }
    }
}
